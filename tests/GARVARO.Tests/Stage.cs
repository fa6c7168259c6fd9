using System;
using System.Threading;
using GARVARO.Framework;
using GARVARO.Management;

namespace GARVARO.Tests
{
    /// <summary>
    /// Sets ManagementContext up once, as the management start does, from this assembly's config.
    /// </summary>
    public static class Stage
    {
        static Stage()
        {
            Program.Configure();
        }

        public static void Ready()
        {
        }

        public static string UniqueName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Runs the management start's status poller beside the caller until disposed.
        /// </summary>
        public static IDisposable Poller()
        {
            var stop = new CancellationTokenSource();
            var thread = new Thread(() =>
            {
                while (!stop.IsCancellationRequested)
                {
                    Program.PollOperations();
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            thread.Start();
            return stop;
        }
    }
}
