/*
 * Keeps one running copy through a named mutex. A later launch sends its arguments, or RESTORE
 * when it has none, over a named pipe and exits; the first copy serves that pipe in a loop and
 * passes each message to MainWindow.HandleIpcMessage on the UI thread. The first copy also creates
 * the main window, shown or hidden to the tray depending on the arguments.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DravoMex;

public class App : System.Windows.Application
{
    private const string MutexName = "Global\\SyvaVoCompanion_Mutex_2026";
    private const string PipeName = "SyvaVoCompanion_IPC_Pipe";

    private Mutex? singleInstanceMutex;
    private CancellationTokenSource? pipeCts;

    /// <summary>
    /// Entry point: creates the application and runs it; OnStartup reads the launch arguments.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        new App().Run();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        bool isFirstInstance;
        try
        {
            // isFirstInstance is true only when this call created the mutex; if creating it
            // throws, the launch is treated as a later copy and only forwards its arguments.
            singleInstanceMutex = new Mutex(true, MutexName, out isFirstInstance);
        }
        catch
        {
            isFirstInstance = false;
        }

        string argsStr = e.Args.Length > 0 ? string.Join(" ", e.Args) : "";

        if (!isFirstInstance)
        {
            try
            {
                // Forward message to active instance via Named Pipe
                using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    // Waits at most 1.5 s for the first copy's pipe; a timeout or missing server
                    // is ignored and this copy still shuts down.
                    client.Connect(1500);
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(string.IsNullOrEmpty(argsStr) ? "RESTORE" : argsStr);
                    client.Write(bytes, 0, bytes.Length);
                    client.Flush();
                }
            }
            catch { /* ignore client connection errors */ }

            Shutdown(0);
            return;
        }

        base.OnStartup(e);

        // Start Named Pipe server thread
        StartPipeServer();

        var window = new MainWindow(argsStr);
        MainWindow = window;

        // Background/startup configuration
        if (argsStr.Contains("--background") || argsStr.Contains("--minimized"))
        {
            // Reached when --background or --minimized appears anywhere, since the check is a
            // substring match on the joined argument string.
            window.HideToTray();
        }
        else
        {
            window.Show();
        }
    }

    /// <summary>
    /// Each loop iteration makes a fresh pipe that allows one server instance, accepts one client
    /// and does one read of up to 1024 bytes, so a longer message is cut at that read.
    /// </summary>
    private void StartPipeServer()
    {
        pipeCts = new CancellationTokenSource();
        Task.Run(async () =>
        {
            while (!pipeCts.IsCancellationRequested)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await server.WaitForConnectionAsync(pipeCts.Token);
                        byte[] buffer = new byte[1024];
                        int bytesRead = await server.ReadAsync(buffer, 0, buffer.Length, pipeCts.Token);
                        if (bytesRead > 0)
                        {
                            string msg = System.Text.Encoding.UTF8.GetString(buffer, 0, bytesRead).Trim();
                            // Invoke runs the handler on the UI thread, and the loop waits for it
                            // before accepting the next client.
                            Dispatcher.Invoke(() =>
                            {
                                if (MainWindow is MainWindow mw)
                                {
                                    mw.HandleIpcMessage(msg);
                                }
                            });
                        }
                    }
                }
                catch (OperationCanceledException) { break; }
                catch { /* keep serving */ }
            }
        }, pipeCts.Token);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Cancelling ends the pipe loop through OperationCanceledException; releasing the mutex
        // lets a new launch become the first copy, and any error from ReleaseMutex is swallowed.
        pipeCts?.Cancel();
        if (singleInstanceMutex != null)
        {
            try { singleInstanceMutex.ReleaseMutex(); } catch { }
            singleInstanceMutex.Dispose();
        }
        base.OnExit(e);
    }
}

public class LanguageItem
{
    public string Code { get; set; } = "EN";
    public string Name { get; set; } = "English";
    public string Flag { get; set; } = "🇬🇧";
    
    /// <summary>
    /// Gives the flag, a space and the code, e.g. "🇬🇧 EN" for the defaults.
    /// </summary>
    public override string ToString() => $"{Flag} {Code}";
}
