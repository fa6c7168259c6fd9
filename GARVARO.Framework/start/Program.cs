using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using GARVARO.Framework;
using Microsoft.Samples.WindowsAzure.ServiceManagement;

namespace GARVARO.Management
{
    /// <summary>
    /// The management start: sets ManagementContext up from App.config, shows the operations and
    /// keeps their status current, and runs the pi calculation scenario.
    /// Start: GARVARO.Management.exe size slot instances millionDigits repeats location [location ...]
    /// </summary>
    public static class Program
    {
        private const string RoleName = "GARVARO.Workers.PiCalculator";

        public static void Main(string[] args)
        {
            Configure();
            ManagementContext.OperationAdded += operation => Print("Added", operation);
            ManagementContext.OperationUpdated += operation => Print("Updated", operation);
            new Thread(() =>
            {
                while (true)
                {
                    PollOperations();
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();

            RunScenario((VMSizes)Enum.Parse(typeof(VMSizes), args[0], true), (DeploymentSlots)Enum.Parse(typeof(DeploymentSlots), args[1], true),
                int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]), args.Skip(5).ToList());
        }

        /// <summary>
        /// Reads ManagementContext's settings from the application configuration and loads the
        /// management certificate from the user's store.
        /// </summary>
        public static void Configure()
        {
            var settings = ConfigurationManager.AppSettings;
            ManagementContext.ExecutionAssemblyLocation = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            ManagementContext.SubscriptionId = settings["SubscriptionId"];
            ManagementContext.CertificateThumbprint = settings["CertificateThumbprint"];
            ManagementContext.CertificatePrivateKeyPassword = settings["CertificatePrivateKeyPassword"];
            ManagementContext.StorageAccountName = settings["StorageAccountName"];
            ManagementContext.AccessKey = settings["AccessKey"];
            ManagementContext.PackageContainerName = settings["PackageContainerName"];
            ManagementContext.PackageFileName = settings["PackageFileName"];
            ManagementContext.PackageFileFolder = settings["PackageFileFolder"];
            ManagementContext.OutputContainerName = settings["OutputContainerName"];
            ManagementContext.WorkerConfigFile = Path.Combine(ManagementContext.ExecutionAssemblyLocation, settings["WorkerConfigFile"]);
            ManagementContext.PiCalculatorBinariesLocation = Path.GetFullPath(Path.Combine(ManagementContext.ExecutionAssemblyLocation, settings["PiCalculatorBinariesLocation"]));
            ManagementContext.certificate = CloudServiceManager.GetCertificate(ManagementContext.CertificateThumbprint);
        }

        /// <summary>
        /// One pass of the status poller: each operation with a tracking id that isn't completed is
        /// asked for, and marked completed once the service says it has ended.
        /// </summary>
        public static void PollOperations()
        {
            ManagementContext.LockOperations();
            var pending = ManagementContext.Operations.Where(operation => operation.TrackingId != null && !operation.Completed).ToList();
            ManagementContext.UnLockOperations();

            foreach (var operation in pending)
            {
                var status = CloudServiceManager.GetOperationStatus(operation.TrackingId);
                if (status == null || status.Status == "InProgress")
                    continue;
                operation.Completed = true;
                operation.Status = status.Status;
                ManagementContext.UpdateOperationContext(operation);
            }
        }

        /// <summary>
        /// Builds the package of each VM size that is missing: the worker's package from cspack,
        /// then a copy of it per size with UpdateVMSize, in the folder that SetupCloudTopologyAction
        /// uploads them from.
        /// </summary>
        public static void BuildPackages()
        {
            string package = Path.Combine(ManagementContext.ExecutionAssemblyLocation, ManagementContext.PackageFileName);
            string folder = ManagementContext.ExecutionAssemblyLocation + "\\" + ManagementContext.PackageFileFolder;
            Directory.CreateDirectory(folder);
            foreach (VMSizes size in Enum.GetValues(typeof(VMSizes)))
            {
                string sizePackage = Path.Combine(folder, ManagementContext.PackageFileName.Replace(".cspkg", size + ".cspkg"));
                if (File.Exists(sizePackage))
                    continue;
                if (!File.Exists(package))
                    CloudServiceManager.CreateServicePackage("ServiceDefinition.csdef", RoleName, ManagementContext.PiCalculatorBinariesLocation, RoleName + ".dll", package);
                File.Copy(package, sizePackage);
                PackageUpdater.UpdateVMSize(size.ToString(), sizePackage);
            }
        }

        /// <summary>
        /// Sets up one hosted service per location, deploys the package of the given size to each,
        /// queues one pi task per service, and prints the tasks' reports and output blobs once every
        /// run of every task has reported.
        /// </summary>
        public static void RunScenario(VMSizes size, DeploymentSlots slot, int instances, int millionDigits, int repeats, List<string> locations)
        {
            BuildPackages();
            // Reports of an earlier run would crowd the peeked report queue.
            CloudServiceManager.DeleteQueue(ManagementContext.ReportQueueName);

            var setup = new SetupCloudTopologyAction();
            setup.Locations.AddRange(locations.Select(name => new Location { Name = name }));
            setup.Execute();

            var deploy = new DeployCalculationServicesAction { VmSize = size, DeploymentSlot = slot, NoInstances = instances };
            deploy.HostedServices.AddRange(CloudServiceManager.GetHostedServicesWithDetails()
                .Where(service => locations.Contains(service.HostedServiceProperties.Location)));
            deploy.Execute();

            var taskIds = new List<string>();
            foreach (var service in deploy.HostedServices)
            {
                var task = new CalculatePiTaskMessage
                {
                    TaskId = Guid.NewGuid().ToString("N"),
                    NoMillionDigits = millionDigits,
                    RepeatCount = repeats,
                    StorageAccountName = ManagementContext.StorageAccountName,
                    StorageAccessKey = ManagementContext.AccessKey,
                    StorageBlobEndPointUrl = ManagementContext.BlobEndpointUri,
                    OutputContainerName = ManagementContext.OutputContainerName
                };
                CloudServiceManager.SendQueueMessage(service.ServiceName, MessageSerializer.Serialize(task));
                taskIds.Add(task.TaskId);
                Console.WriteLine("Queued task {0} on {1}", task.TaskId, service.ServiceName);
            }

            List<WorkerTaskReportMessage> reports;
            while ((reports = (CloudServiceManager.GetQueueMessages<WorkerTaskReportMessage>(ManagementContext.ReportQueueName) ?? new List<WorkerTaskReportMessage>())
                .Where(report => taskIds.Contains(report.TaskId)).ToList()).Count < taskIds.Count * repeats)
            {
                Thread.Sleep(2000);
            }

            foreach (var report in reports)
                Console.WriteLine("Report: task {0} by {1}: {2} ms, output {3} bytes sent in {4} ms to {5}",
                    report.TaskId, report.DeploymentId, report.TaskDuration, report.OutputSize, report.OutputTransferDuration, report.BlobContainerName);
            foreach (var blob in CloudServiceManager.GetBlobs(ManagementContext.OutputContainerName))
                Console.WriteLine("Output blob: {0} ({1} bytes)", blob.Uri, blob.Properties.Length);
        }

        private static void Print(string change, OperationContext operation)
        {
            Console.WriteLine("{0}: {1} [{2} {3}] {4}{5}{6}", change, operation.OperationDescription, (int?)operation.HttpStatusCode,
                operation.Status ?? operation.StatusDescription, operation.TrackingId, operation.ErrorMessage, operation.CommunicationExceptionMessage);
        }
    }
}
