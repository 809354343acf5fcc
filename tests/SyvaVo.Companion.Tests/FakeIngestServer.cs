/*
 * Plays the site's ingest endpoint on 127.0.0.1 for the sniffer tests: records the Authorization
 * header and body of every request, and answers each with the status and body it is given.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DravoMex.Tests;

internal sealed class FakeIngestServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly int status;
    private readonly string answer;

    public FakeIngestServer(int status = 200, string answer = "{}")
    {
        this.status = status;
        this.answer = answer;
        // Binding a TcpListener to port 0 lets the OS pick a free loopback port; it is read and
        // released so HttpListener can claim that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public string Url { get; }

    public ConcurrentQueue<(string Path, string? Authorization, string Body)> Requests { get; } = new();

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            // Dispose closes the listener, so the pending GetContextAsync throws and the loop
            // returns.
            try { ctx = await listener.GetContextAsync(); }
            catch { return; }
            // Requests are handled one at a time, each read fully and answered before the next is
            // awaited.
            using var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8);
            // Authorization is null when the header is absent; the request is recorded before the
            // response is sent, so tests can poll for it.
            Requests.Enqueue((ctx.Request.Url!.AbsolutePath, ctx.Request.Headers["Authorization"], await reader.ReadToEndAsync()));
            ctx.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(answer);
            await ctx.Response.OutputStream.WriteAsync(bytes);
            ctx.Response.Close();
        }
    }

    /// <summary>
    /// A disposed server leaves a URL that nothing answers on.
    /// </summary>
    public void Dispose() => listener.Close();
}
