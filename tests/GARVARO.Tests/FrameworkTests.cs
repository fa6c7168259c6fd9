/*
 * Runs the management side end to end. It builds service packages and checks their contents, sets
 * up queues, packages and hosted services per location and then deploys to them, and runs a
 * scenario until its reports arrive. It also polls operation status, round-trips queue messages
 * through XML, and waits on a child process. xUnit makes a new instance for each test, so the
 * constructor's Stage.Ready call runs before every one of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using GARVARO.Framework;
using GARVARO.Management;
using Microsoft.Samples.WindowsAzure.ServiceManagement;
using Xunit;

namespace GARVARO.Tests
{
    public class FrameworkTests
    {
        private static readonly string[] Locations = { "East Asia", "Southeast Asia" };

        public FrameworkTests()
        {
            Stage.Ready();
        }

        [Fact]
        public void PackagesAreBuiltPerVMSize()
        {
            Program.BuildPackages();

            string package = Path.Combine(ManagementContext.ExecutionAssemblyLocation + "\\" + ManagementContext.PackageFileFolder, "PiCalculatorSmall.cspkg");
            string folder = Path.Combine(Path.GetTempPath(), Stage.UniqueName("package"));
            // The extracted inner package's path is returned and then unzipped in turn, to reach
            // its service definition and worker assembly.
            string inner = PackageUpdater.UnzipFileToFolder(package, folder, "SDPackage_");
            string csdef = File.ReadAllText(PackageUpdater.UnzipFileToFolder(inner, folder, "ServiceDefinition.build.csdef"));
            Assert.Contains("vmsize=\"Small\"", csdef);
            Assert.NotEqual(string.Empty, PackageUpdater.UnzipFileToFolder(inner, folder, "GARVARO.Workers.PiCalculator.dll"));
            // An archive that does not exist yields an empty string, not an exception.
            Assert.Equal(string.Empty, PackageUpdater.UnzipFileToFolder(package + ".missing", folder, "SDPackage_"));
            // The output folder name holds spaces, so creating the package must cope with such a
            // path.
            string spaced = Path.Combine(folder + " with spaces", "PiCalculator.cspkg");
            CloudServiceManager.CreateServicePackage("ServiceDefinition.csdef", "GARVARO.Workers.PiCalculator", ManagementContext.PiCalculatorBinariesLocation,
                "GARVARO.Workers.PiCalculator.dll", spaced);
            Assert.NotEqual(string.Empty, PackageUpdater.UnzipFileToFolder(spaced, folder, "SDPackage_GARVARO.Workers.PiCalculator"));

            // This is the standard SHA-1 test vector for "abc", so the hash comes back as
            // uppercase hex with no separators.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", PackageUpdater.CalculateSHA1("abc", Encoding.UTF8));
        }

        [Fact]
        public void TopologyIsSetUpThenDeployedPerLocation()
        {
            Program.BuildPackages();
            var setup = new SetupCloudTopologyAction();
            setup.Locations.AddRange(Locations.Select(name => new Location { Name = name }));
            var deploy = new DeployCalculationServicesAction { VmSize = VMSizes.Medium, DeploymentSlot = DeploymentSlots.Staging, NoInstances = 3 };

            // The service names are expected to be "garvaro" followed by the location in lower
            // case without spaces; for example, "East Asia" gives "garvaroeastasia".
            string[] services = { "garvaroeastasia", "garvarosoutheastasia" };
            string[] queues = { "registration", "notification", "report", services[0], services[1] };
            // The queues are deleted first so that the emptiness checks after setup cannot see
            // messages left by earlier runs.
            foreach (string queue in queues)
                CloudServiceManager.DeleteQueue(queue);

            using (Stage.Poller())
            {
                setup.Execute();
                foreach (string queue in queues)
                    Assert.Empty(CloudServiceManager.GetQueueMessages<WorkerTaskReportMessage>(queue));
                var packages = CloudServiceManager.GetBlobs(ManagementContext.PackageContainerName).Select(b => b.Uri.Segments.Last());
                // One package is expected for each VMSizes member. Both sides are sorted because
                // the blob listing need not follow the enum's order.
                Assert.Equal(Enum.GetNames(typeof(VMSizes)).Select(size => "PiCalculator" + size + ".cspkg").OrderBy(n => n), packages.OrderBy(n => n));
                foreach (string service in services)
                {
                    // Pairing by index ties services[0] to "East Asia" and services[1] to
                    // "Southeast Asia". A location not found in the array gives -1 and fails the
                    // check.
                    Assert.Equal(Array.IndexOf(services, service), Array.IndexOf(Locations, CloudServiceManager.GetHostedServiceWithDetails(service).HostedServiceProperties.Location));
                    // The latest certificate operation for each service must have been accepted
                    // with HTTP 202.
                    Assert.Equal(HttpStatusCode.Accepted, ManagementContext.Operations.Last(o => o.OperationDescription == "Add certificate to " + service).HttpStatusCode);
                    deploy.HostedServices.Add(CloudServiceManager.GetHostedService(service));
                }

                deploy.Execute();
            }

            foreach (var service in deploy.HostedServices)
            {
                // Exactly one deployment per service is expected. Its Label and Configuration come
                // back base64 encoded, so both are decoded before they are checked.
                var deployment = Assert.Single(CloudServiceManager.GetHostedServiceWithDetails(service.ServiceName).Deployments);
                // The slot is reported in lower case, even though the action was given
                // DeploymentSlots.Staging.
                Assert.Equal("staging", deployment.DeploymentSlot);
                Assert.Equal("PiCalculatorMedium.cspkg", ServiceManagementHelper.DecodeFromBase64String(deployment.Label));
                string configuration = ServiceManagementHelper.DecodeFromBase64String(deployment.Configuration);
                Assert.Contains("<Instances count=\"3\" />", configuration);
                Assert.Contains("<Setting name=\"HostedServiceTag\" value=\"" + service.ServiceName + "\" />", configuration);
            }
        }

        [Fact]
        public async Task TheScenarioReturnsOnceEachRepeatOfItsTaskHasReported()
        {
            Stage.Worker();
            // Details listed by another test in the last thirty seconds would not hold the new service.
            ManagementContext.HostedServicesLastRefresh = DateTime.MinValue;
            using (Stage.Poller())
            {
                // North Europe's service queue is the one that the tests' worker reads. A repeat of three million
                // digits takes longer than the run's two seconds between looks at the reports, so a run that
                // stopped waiting early is seen with fewer of them.
                var run = Task.Run(() => Program.RunScenario(VMSizes.Small, DeploymentSlots.Production, 1, 3, 2, new List<string> { "North Europe" }));
                // WhenAny with a three-minute delay acts as a timeout: if the delay finishes
                // first, Assert.Same fails. The following await then rethrows any exception from
                // RunScenario.
                Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromMinutes(3))));
                await run;
            }

            var reports = CloudServiceManager.GetQueueMessages<WorkerTaskReportMessage>(ManagementContext.ReportQueueName);
            // Two reports are expected, one per repeat. Each must share the first report's task id
            // and name the output container; the blobs are named with the task id and the repeat
            // index, giving _0 and _1.
            Assert.Equal(2, reports.Count);
            string taskId = reports[0].TaskId;
            Assert.All(reports, r => Assert.Equal(new object[] { taskId, 3000000L, ManagementContext.StorageAccountName, ManagementContext.OutputContainerName },
                new object[] { r.TaskId, r.OutputSize, r.StorageAccountName, r.BlobContainerName }));
            var blobs = CloudServiceManager.GetBlobs(ManagementContext.OutputContainerName).Select(b => b.Uri.Segments.Last()).ToList();
            Assert.Contains(taskId + "_0", blobs);
            Assert.Contains(taskId + "_1", blobs);
        }

        [Fact]
        public void TheStatusPollerMarksEndedOperationsCompleted()
        {
            // Listing locations records an operation, and the test takes the latest one as the
            // operation to poll.
            CloudServiceManager.GetLocations();
            var operation = ManagementContext.Operations.Last();
            OperationContext updated = null;
            ManagementContext.OperationUpdated += context => updated = context;
            Assert.False(operation.Completed);

            // A poll must mark the operation completed with status Succeeded and raise
            // OperationUpdated with that same context object.
            Program.PollOperations();

            Assert.True(operation.Completed);
            Assert.Equal("Succeeded", operation.Status);
            Assert.Same(operation, updated);

            // Operations are added on one thread while the poller reads the list on another.
            var adding = Task.Run(() =>
            {
                for (var i = 0; i < 20000; i++)
                    ManagementContext.AddOperationContext(new OperationContext("Added beside the poller"));
            });
            // Polling repeats until the adding task ends, or until thirty seconds pass, whichever
            // comes first.
            for (var started = DateTime.Now; !adding.IsCompleted && DateTime.Now - started < TimeSpan.FromSeconds(30); )
                Program.PollOperations();
            // Wait(0) does not block. It gives false if the time ran out first, and throws
            // AggregateException if the adding task faulted.
            Assert.True(adding.Wait(0));
        }

        [Fact]
        public void MessagesRoundTripAsXml()
        {
            var task = new CalculatePiTaskMessage { TaskId = "t", NoMillionDigits = 2, RepeatCount = 3, RepeatInterval = 4, StorageBlobEndPointUrl = "http://b/" };
            var copy = MessageSerializer.DeserializeMessage<CalculatePiTaskMessage>(MessageSerializer.Serialize(task));
            Assert.Equal(new object[] { "t", 2, 3, 4, "http://b/" }, new object[] { copy.TaskId, copy.NoMillionDigits, copy.RepeatCount, copy.RepeatInterval, copy.StorageBlobEndPointUrl });
            Assert.Equal(8, MessageSerializer.DeserializeMessage<WorkerRegistrationMessage>(MessageSerializer.Serialize(new WorkerRegistrationMessage { ProcessorCount = 8 })).ProcessorCount);
            Assert.Equal("Failure", MessageSerializer.DeserializeMessage<WorkerNotificationMessage>(MessageSerializer.Serialize(new WorkerNotificationMessage { Type = "Failure" })).Type);
            Assert.Equal(42, MessageSerializer.DeserializeMessage<WorkerTaskReportMessage>(MessageSerializer.Serialize(new WorkerTaskReportMessage { OutputSize = 42 })).OutputSize);
            // XML written for a report and read as a task message must fail with
            // InvalidOperationException or a subclass, rather than yield a task with default
            // fields.
            Assert.ThrowsAny<InvalidOperationException>(() => MessageSerializer.DeserializeMessage<CalculatePiTaskMessage>(MessageSerializer.Serialize(new WorkerTaskReportMessage())));
        }

        [Fact]
        public void ASilentProcessIsWaitedFor()
        {
            string file = Path.Combine(Path.GetTempPath(), Stage.UniqueName("process"));
            // The shell sleeps a second before creating the file. The File.Exists check right
            // after the call therefore passes only if RunSilentProcess waited for the process to
            // exit.
            ProcessStarter.RunSilentProcess("/bin/sh", "-c \"sleep 1; touch " + file + "\"");
            Assert.True(File.Exists(file));
        }
    }
}
