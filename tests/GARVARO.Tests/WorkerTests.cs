/*
 * Tests the pi calculator worker role: OnStart must send one registration message, and Run must
 * process a mixed queue of messages through the single background worker that Stage.Worker starts.
 * For the Run test, RoleRoot points at a wrapper script named tpi.exe that floods both output
 * streams before running the real calculator. Results are read back from the report and
 * notification queues, the TPIOutputStorage local resource and the "output" blob container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARVARO.Framework;
using GARVARO.Workers.PiCalculator;
using Microsoft.WindowsAzure.ServiceRuntime;
using Xunit;

namespace GARVARO.Tests
{
    /// <summary>
    /// The pi calculator worker, prepared by the stand-in role host, against Azurite.
    /// </summary>
    public class WorkerTests
    {
        public WorkerTests()
        {
            Stage.Ready();
        }

        /// <summary>
        /// Each queue is deleted and then created again, so earlier messages are gone while reads
        /// still return a list rather than the null given for a missing queue.
        /// </summary>
        private static void EmptyQueues(params string[] queues)
        {
            foreach (string queue in queues)
            {
                CloudServiceManager.DeleteQueue(queue);
                CloudServiceManager.SetupQueue(queue);
            }
        }

        /// <summary>
        /// Every task gets a unique id and asks for one million digits, which is the OutputSize of
        /// 1000000 that every report is expected to carry.
        /// </summary>
        private static CalculatePiTaskMessage Task(int repeats, string key)
        {
            return new CalculatePiTaskMessage
            {
                TaskId = Stage.UniqueName("task"), NoMillionDigits = 1, RepeatCount = repeats, StorageAccountName = ManagementContext.StorageAccountName,
                StorageAccessKey = key, StorageBlobEndPointUrl = ManagementContext.BlobEndpointUri, OutputContainerName = "output"
            };
        }

        [Fact]
        public void OnStartRegistersTheInstance()
        {
            EmptyQueues("registration");

            // OnStart returns true and leaves exactly one registration message, whose role id is
            // expected to end in _IN_0.
            Assert.True(new WorkerRole().OnStart());

            var registration = Assert.Single(CloudServiceManager.GetQueueMessages<WorkerRegistrationMessage>("registration"));
            Assert.Equal(RoleEnvironment.DeploymentId, registration.DeploymentId);
            Assert.Equal("GARVARO.Workers.PiCalculator_IN_0", registration.RoleId);
            Assert.Equal(Environment.MachineName, registration.MachineName);
            Assert.Equal(Environment.OSVersion.VersionString, registration.OsVersion);
            Assert.Equal(Environment.ProcessorCount, registration.ProcessorCount);
        }

        [Fact]
        public void RunCalculatesEachRepeatOfATaskAndReportsIt()
        {
            string queue = RoleEnvironment.GetConfigurationSettingValue("HostedServiceTag");
            // Stage.Worker starts the background worker only on its first call, so this test
            // shares it with any other caller; the output queues are emptied afterwards, so
            // earlier results are not counted.
            Stage.Worker();
            EmptyQueues("registration", "notification", "report");
            var task = Task(2, ManagementContext.AccessKey);
            var wrongKey = Task(1, Convert.ToBase64String(new byte[64]));
            var badTaskId = Task(1, ManagementContext.AccessKey);
            badTaskId.TaskId = "not/a/file/name";
            // A calculator that writes more progress than a pipe holds, on both of its streams.
            string roleRoot = Environment.GetEnvironmentVariable("RoleRoot");
            string noisyRoot = Directory.CreateDirectory(Path.Combine(roleRoot, "noisy")).FullName;
            File.WriteAllText(Path.Combine(noisyRoot, "tpi.exe"), "#!/bin/sh\nyes progress | head -c 200000\nyes progress | head -c 200000 >&2\nexec \"" +
                Path.Combine(roleRoot, "tpi.exe") + "\" \"$@\"\n");
            // The wrapper runs through /bin/sh and has to be made executable first; it writes
            // 200000 bytes to stdout and 200000 to stderr, then hands its arguments on to the real
            // tpi.exe.
            ProcessStarter.RunSilentProcess("/bin/chmod", "+x " + Path.Combine(noisyRoot, "tpi.exe"));
            List<WorkerTaskReportMessage> reports = null;
            // The worker looks for tpi.exe under RoleRoot, so while this points at the noisy
            // directory it runs the wrapper; the finally block restores the real root even if the
            // wait fails.
            Environment.SetEnvironmentVariable("RoleRoot", noisyRoot);
            try
            {
                CloudServiceManager.SendQueueMessage(queue, MessageSerializer.Serialize(new WorkerNotificationMessage { TaskId = "not a task" }));
                // Taken off the queue before it fails, so deleting it again finds no message: Run goes on.
                CloudServiceManager.SendQueueMessage(queue, MessageSerializer.Serialize(badTaskId));
                CloudServiceManager.SendQueueMessage(queue, MessageSerializer.Serialize(task));
                CloudServiceManager.SendQueueMessage(queue, MessageSerializer.Serialize(wrongKey));

                // Polls the report queue once a second, for at most 150 tries, until it holds
                // three reports: two for the task's repeats and one for the wrong key; reports
                // keeps the last list that was read.
                for (var wait = 0; wait < 150 && (reports = CloudServiceManager.GetQueueMessages<WorkerTaskReportMessage>("report")).Count < 3; wait++)
                    Thread.Sleep(1000);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RoleRoot", roleRoot);
            }

            // Reports follow the send order, and the non-task message and the bad task id produce
            // none.
            Assert.Equal(new[] { task.TaskId, task.TaskId, wrongKey.TaskId }, reports.Select(r => r.TaskId));
            Assert.All(reports, r => Assert.Equal(1000000, r.OutputSize));
            Assert.Equal(RoleEnvironment.DeploymentId, reports[0].DeploymentId);
            // The task queue is empty afterwards, so every message was removed, including those
            // that failed.
            Assert.Empty(CloudServiceManager.GetQueueMessages<CalculatePiTaskMessage>(queue));

            string storage = RoleEnvironment.GetLocalResource("TPIOutputStorage").RootPath;
            // Local output files are named after the task id plus a zero-based repeat index, so _1
            // is the second of the two repeats.
            Assert.StartsWith("3.14159", File.ReadAllText(storage + task.TaskId + "_1.out"));
            var blobs = CloudServiceManager.GetBlobs("output").Select(b => b.Uri.Segments.Last()).ToList();
            Assert.Contains(task.TaskId + "_0", blobs);
            Assert.Contains(task.TaskId + "_1", blobs);
            // The task with the wrong key leaves no blob in the output container.
            Assert.DoesNotContain(wrongKey.TaskId, blobs);

            var notifications = CloudServiceManager.GetQueueMessages<WorkerNotificationMessage>("notification");
            // The task sends one Notification for each repeat, which makes two.
            Assert.Equal(2, notifications.Count(n => n.TaskId == task.TaskId && n.Type == "Notification"));
            // Every worker sends to the one notification queue: only this role's failures count here. A message
            // that is not a task fails as "unknown".
            var failures = notifications.Where(n => n.Type == "Failure" && n.DeploymentId == RoleEnvironment.DeploymentId).ToList();
            Assert.Equal(new[] { "unknown", badTaskId.TaskId, wrongKey.TaskId }, failures.Select(n => n.TaskId));
            // The wrong key already fails when the container is made, outside the upload itself.
            Assert.Contains("403", failures[2].Message);
            // The third report belongs to the task with the wrong key, and its transfer duration
            // stays 0.
            Assert.Equal(0, reports[2].OutputTransferDuration);
            // The failure text is also written to errormessage.txt in the local output storage.
            Assert.Contains("403", File.ReadAllText(storage + "errormessage.txt"));
        }
    }
}
