/*
 * Local HTTP bridge for other tools on this PC. GET /state answers with the window's public client
 * state as JSON, and POST /ingest hands the raw market order JSON in the body to the window, which
 * forwards it to the site. It listens on localhost only and serves requests in a background loop
 * until Stop.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace DravoMex;

public class LocalBridgeServer
{
    /// <summary>
    /// Port of the listener on http://localhost.
    /// </summary>
    public const int Port = 38472;

    private readonly MainWindow owner;
    private readonly HttpListener listener = new();

    public LocalBridgeServer(MainWindow owner)
    {
        this.owner = owner;
        listener.Prefixes.Add($"http://localhost:{Port}/");
    }

    /// <summary>
    /// A failure to start, such as a taken port, is swallowed so the app still runs without the
    /// bridge.
    /// </summary>
    public void Start()
    {
        try
        {
            listener.Start();
            _ = Task.Run(ServeLoopAsync);
        }
        catch { }
    }

    public void Stop()
    {
        try { listener.Close(); } catch { }
    }

    /// <summary>
    /// Ends when Stop closes the listener and GetContextAsync throws; an error inside one request
    /// only ends that request.
    /// </summary>
    private async Task ServeLoopAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch { break; }
            _ = Task.Run(async () =>
            {
                try { await HandleAsync(ctx); }
                catch { }
                finally { ctx.Response.Close(); }
            });
        }
    }

    /// <summary>
    /// Routes one request: GET /state, POST /ingest (200 when the forward succeeds, 502 when it
    /// fails), anything else 404.
    /// </summary>
    private async Task HandleAsync(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var path = req.Url?.AbsolutePath.TrimEnd('/');
        if (req.HttpMethod == "GET" && path == "/state")
        {
            var json = JsonSerializer.Serialize(owner.GetClientState());
            var bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.ContentType = "application/json";
            await ctx.Response.OutputStream.WriteAsync(bytes);
        }
        else if (req.HttpMethod == "POST" && path == "/ingest")
        {
            using var reader = new StreamReader(req.InputStream, Encoding.UTF8);
            var body = await reader.ReadToEndAsync();
            ctx.Response.StatusCode = await owner.ForwardExternalIngestAsync(body) ? 200 : 502;
        }
        else
        {
            ctx.Response.StatusCode = 404;
        }
    }
}
