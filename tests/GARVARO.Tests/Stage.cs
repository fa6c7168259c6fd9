using System;
using System.IO;
using System.Threading;
using GARVARO.Framework;
using GARVARO.Management;
using GARVARO.Workers.PiCalculator;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace GARVARO.Tests
{
    /// <summary>
    /// Sets ManagementContext up once, as the management start does, from this assembly's config, and
    /// prepares the worker's environment with the stand-in role host from the tests' own configuration.
    /// </summary>
    public static class Stage
    {
        private static bool workerStarted;

        static Stage()
        {
            Program.Configure();
            RoleHost.Program.Prepare(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceConfiguration.Tests.cscfg"));
        }

        public static void Ready()
        {
        }

        public static string UniqueName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// The tests' one worker: on the first call its queue is emptied and the role is started, then it
        /// runs beside the tests to the end of the process, so that no second role polls that queue.
        /// </summary>
        public static void Worker()
        {
            if (workerStarted)
                return;
            string queue = RoleEnvironment.GetConfigurationSettingValue("HostedServiceTag");
            CloudServiceManager.DeleteQueue(queue);
            // As before a deployment, the queues that the worker writes to are there before it starts.
            foreach (string name in new[] { queue, ManagementContext.RegistrationQueueName, ManagementContext.NotificationQueueName, ManagementContext.ReportQueueName })
                CloudServiceManager.SetupQueue(name);

            var role = new WorkerRole();
            role.OnStart();
            workerStarted = true;
            new Thread(() =>
            {
                try
                {
                    role.Run();
                }
                catch
                {
                }
            }) { IsBackground = true }.Start();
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
