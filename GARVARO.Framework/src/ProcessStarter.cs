using System.Diagnostics;

namespace GARVARO.Framework
{
    /// <summary>
    /// Starts a process and waits until it is finished
    /// </summary>
    public static class ProcessStarter
    {
        /// <summary>
        /// Starts a process and waits until it exits
        /// </summary>
        /// <param name="executableFile">Path of the executable file</param>
        /// <param name="arguments">Command line arguments</param>
        public static void RunSilentProcess(string executableFile, string arguments)
        {
            // UseShellExecute is true, so the output streams are not redirected and the window
            // stays visible.
            using (Process process = Process.Start(new ProcessStartInfo()
                {   FileName = executableFile,
                    Arguments = arguments,
                    CreateNoWindow = false,
                    ErrorDialog = false,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Normal,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false
                }))
            {
                // Blocks the calling thread until the process exits, with no timeout.
                process.WaitForExit();
            }
        }
    }
}
