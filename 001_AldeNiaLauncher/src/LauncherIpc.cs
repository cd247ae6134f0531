/*
 * Passes command-line arguments from a second launcher process to a running one over a named pipe
 * whose name includes the current user name. TrySend joins the arguments with newlines and writes
 * them as UTF-8. StartServer runs a background loop that accepts one client at a time, reads until
 * the client closes, and splits the text back into an array for the callback.
 */
using System.Text;
using System.IO.Pipes;

namespace AldeNia.Launcher;

/// <summary>Routes command-line arguments between launcher instances.</summary>
internal static class LauncherIpc
{
    public static bool TrySend(string[] args)
    {
        try
        {
            using NamedPipeClientStream pipe = new(".", PipeName, PipeDirection.Out);
            // Waits at most 2 seconds for a server; a timeout or any write error makes the method
            // return false.
            pipe.Connect(2000);
            byte[] bytes = Encoding.UTF8.GetBytes(string.Join('\n', args));
            pipe.Write(bytes);
            pipe.Flush();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void StartServer(Action<string[]> onArgs)
    {
        _ = Task.Run(async () =>
        {
            while (true)
            {
                try
                {
                    using NamedPipeServerStream pipe = new(PipeName,
                        PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    await pipe.WaitForConnectionAsync().ConfigureAwait(false);
                    using StreamReader reader = new(pipe, Encoding.UTF8);
                    string payload = await reader.ReadToEndAsync().ConfigureAwait(false);
                    // An empty payload becomes an empty array, and an argument that itself
                    // contains '\n' arrives as two entries.
                    onArgs(payload.Length == 0
                        ? []
                        : payload.Split('\n'));
                }
                catch (Exception)
                {
                    // Errors, including ones thrown by onArgs, pause the loop for a second before
                    // a fresh pipe is created.
                    await Task.Delay(1000).ConfigureAwait(false);
                }
            }
        });
    }

    private static string PipeName => "AldeNiaLauncher.Ipc." + Environment.UserName;
}
