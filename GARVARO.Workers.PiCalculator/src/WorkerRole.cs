namespace GARVARO.Workers.PiCalculator
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Microsoft.WindowsAzure;
    using Microsoft.WindowsAzure.ServiceRuntime;
    using Microsoft.WindowsAzure.StorageClient;
    using GARVARO.Framework;

    /// <summary>
    /// Worker role that registers itself at startup, then pulls pi-calculation jobs from the queue
    /// named by the HostedServiceTag setting and reports back through the notification and report
    /// queues.
    /// </summary>
    public class WorkerRole : RoleEntryPoint
    {
        public override void Run()
        {

            Trace.WriteLine("Starting to run", "Notifications");

            while (true)
            {
                try
                {


                    // Retrieve the storage account from the connection string.
                    CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("CloudStorageAccount");

                    // Create the queue client.
                    CloudQueueClient queueStorage = storageAccount.CreateCloudQueueClient();

                    // Retrieve a reference to a queue.
                    CloudQueue workerQueue = queueStorage.GetQueueReference(RoleEnvironment.GetConfigurationSettingValue("HostedServiceTag"));

                    Trace.WriteLine("Queue" + RoleEnvironment.GetConfigurationSettingValue("HostedServiceTag") + " referenced","Notifications");

                    if (!workerQueue.Exists())
                    {

                        // WorkerQueue has not been created yet. Wait.
                        Thread.Sleep(10);

                        continue;
                    }

                    // Retrieve a message from the queue.
                    CloudQueueMessage queueMessage = workerQueue.GetMessage();

                    CalculatePiTaskMessage workerTaskMessage = null;

                    Trace.WriteLine("Got message from queue", "Notifications");

                    // An empty queue means a 5 second wait before polling again. A processed
                    // message adds another 5 second wait at the end of the loop.
                    if (queueMessage == null)
                    {
                        Trace.WriteLine("Sleeping 5000ms", "Notifications");

                        // There are no messages in the queue. Wait.
                        Thread.Sleep(5000);

                        continue;
                    }
                    try
                    {
                        // Deserialize the queue message into a CalculatePiTaskMessage instance.
                        workerTaskMessage = MessageSerializer.DeserializeMessage<CalculatePiTaskMessage>(queueMessage.AsString);
                        Trace.WriteLine("Message deserialized", "Notifications");

                        // Delete the queue message.
                        workerQueue.DeleteMessage(queueMessage);
                        Trace.WriteLine("Message deleted","Notifications");

                        // Execute the worker task contained in the message.
                        ExecuteTask(workerTaskMessage);
                        Trace.WriteLine("Task executed", "Notifications");
                    }
                    catch (Exception e)
                    {
                        // The failure is reported against the task, or as "unknown" when the message
                        // could not be read, and the queue message is deleted.
                        this.ReportFailure(workerTaskMessage == null ? "unknown" : workerTaskMessage.TaskId, e.Message);
                        try
                        {
                            workerQueue.DeleteMessage(queueMessage);
                        }
                        catch (StorageClientException ex)
                        {
                            // Message was already deleted. Gobble.
                            if (ex.ExtendedErrorInformation.ErrorCode == "MessageNotFound")
                            {
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    // No task id is known at this level, so the failure goes out as "unknown". The
                    // rethrow leaves Run, which ends this role instance's processing loop.
                    this.ReportFailure("unknown",e.Message);
                    throw e;
                }


                // Wait before retrieving the next queue message.
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Runs the job RepeatCount times. Each run times the calculation, writes and uploads a
        /// separate output file, and reports its own completion. A RepeatCount of zero or less runs
        /// nothing.
        /// </summary>
        private void ExecuteTask(CalculatePiTaskMessage workerTaskMessage)
        {
            Trace.WriteLine("Execution loop " + workerTaskMessage.RepeatCount,"Notifications");
            for (var i = 0; i < workerTaskMessage.RepeatCount; i++)
            {
                this.ReportTaskProgress(workerTaskMessage.TaskId, "Executing calculation task with repeatindex " + i + " for " + workerTaskMessage.NoMillionDigits.ToString() + " " +
                                                                  " digits (" + workerTaskMessage.RepeatCount.ToString() + "-" +
                                                                  workerTaskMessage.RepeatInterval.ToString() + ")");
                // Start stopwatch
                // Benchmarking: Time the execution of the task
                var sw = Stopwatch.StartNew();
                Trace.WriteLine("Going to calculate " + workerTaskMessage.NoMillionDigits.ToString() + " for task id " + workerTaskMessage.TaskId,"Notifications");
                // With several repeats each run gets its own file name. For example, task "abc"
                // with RepeatCount 3 gives "abc_0", "abc_1" and "abc_2". A single run keeps the
                // bare task id.
                var addendum = workerTaskMessage.RepeatCount > 1 ? "_" + i.ToString() : "";
                var outputFile = this.Calculate(workerTaskMessage.NoMillionDigits, workerTaskMessage.TaskId + addendum);
                Trace.WriteLine("Calculation ready","Notifications");

                // Stop timer
                var clock = sw.ElapsedMilliseconds;
                sw.Stop();

                // Out of benchmark again
                Trace.WriteLine("Generating output file " + outputFile,"Notifications");
                // The uploaded file is "<id>.outf", separate from the calculator's "<id>.out".
                // GetFileNameWithoutExtension later strips ".outf", so the blob is named by the
                // task id plus any repeat suffix.
                this.GenerateOutput(workerTaskMessage.NoMillionDigits, outputFile + "f");

                // Get the size of the output file
                FileInfo fileInfo = new FileInfo(outputFile + "f");
                long fileSize = fileInfo.Length;

                Trace.WriteLine("Storing output to " + outputFile + "f", "Notifications");
                var outputTransferDuration = this.StoreOutputPayload(workerTaskMessage, outputFile + "f");
                Trace.WriteLine("Output payload stored from " + outputFile, "Notifications");

                this.ReportTaskCompletion(workerTaskMessage, clock, outputTransferDuration, fileSize);
                Trace.WriteLine("Completion reported", "Notifications");
                // RepeatInterval is in seconds, for example 30 gives 30000 ms. The wait also
                // follows the last run, before control returns to the queue loop.
                Thread.Sleep(workerTaskMessage.RepeatInterval * 1000);
            }
        }
        private void ReportTaskExecution(CalculatePiTaskMessage workerTaskMessage)
        {
            // Send message back to WebRole

            // Retrieve the storage account from the connection string.
            CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("CloudStorageAccount");

            // Create the queue client.
            CloudQueueClient queueStorage = storageAccount.CreateCloudQueueClient();

            // Retrieve a reference to a queue.
            CloudQueue notificationQueue = queueStorage.GetQueueReference(ManagementContext.NotificationQueueName);
            WorkerNotificationMessage notifyMessage = new WorkerNotificationMessage() { DeploymentId = RoleEnvironment.DeploymentId, TaskId = workerTaskMessage.TaskId, Message = "Executing task " + workerTaskMessage.TaskId, Type = "Normal" };

            // Requeue the message.
            CloudQueueMessage requeueMessage = new CloudQueueMessage(MessageSerializer.Serialize(notifyMessage));

            notificationQueue.AddMessage(requeueMessage);
        }

        private void ReportTaskProgress(string taskId, string message)
        {
            // Send message back to WebRole

            // Retrieve the storage account from the connection string.
            CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("CloudStorageAccount");

            // Create the queue client.
            CloudQueueClient queueStorage = storageAccount.CreateCloudQueueClient();

            // Retrieve a reference to a queue.
            CloudQueue notificationQueue = queueStorage.GetQueueReference(ManagementContext.NotificationQueueName);
            WorkerNotificationMessage notifyMessage = new WorkerNotificationMessage() { DeploymentId = RoleEnvironment.DeploymentId, TaskId = taskId, Message = message, Type = "Notification" };

            // Requeue the message.
            CloudQueueMessage requeueMessage = new CloudQueueMessage(MessageSerializer.Serialize(notifyMessage));

            notificationQueue.AddMessage(requeueMessage);
        }
        /// <summary>
        /// The job's storage account name, key and endpoint are passed on so the receiver can reach
        /// the uploaded blob in the same container.
        /// </summary>
        private void ReportTaskCompletion(CalculatePiTaskMessage workerTaskMessage, long taskDuration, long outputTransferDuration, long outputFileSize)
        {
            // Send message back to WebRole

            // Retrieve the storage account from the connection string.
            CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("CloudStorageAccount");

            // Create the queue client.
            CloudQueueClient queueStorage = storageAccount.CreateCloudQueueClient();

            // Retrieve a reference to a queue.
            CloudQueue reportQueue = queueStorage.GetQueueReference(ManagementContext.ReportQueueName);

            WorkerTaskReportMessage reportMessage = new WorkerTaskReportMessage()
            {
                TaskId = workerTaskMessage.TaskId,
                TaskDuration = taskDuration,
                OutputTransferDuration = outputTransferDuration,
                OutputSize = outputFileSize,
                DeploymentId = RoleEnvironment.DeploymentId,
                StorageAccountName = workerTaskMessage.StorageAccountName,
                StorageAccessKey = workerTaskMessage.StorageAccessKey,
                StorageBlobEndPointUrl = workerTaskMessage.StorageBlobEndPointUrl,
                BlobContainerName = workerTaskMessage.OutputContainerName
            };


            // Requeue the message.
            CloudQueueMessage requeueMessage = new CloudQueueMessage(MessageSerializer.Serialize(reportMessage));

            reportQueue.AddMessage(requeueMessage);

        }
        private void ReportFailure(string taskId, string errorMessage)
        {
            // Send message back to Web Role to make the task fail

            // Retrieve the storage account from the connection string.
            CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("CloudStorageAccount");

            // Create the queue client.
            CloudQueueClient queueStorage = storageAccount.CreateCloudQueueClient();

            // Retrieve a reference to a queue.
            CloudQueue notificationQueue = queueStorage.GetQueueReference(ManagementContext.NotificationQueueName);
            WorkerNotificationMessage notifyMessage = new WorkerNotificationMessage() { DeploymentId = RoleEnvironment.DeploymentId, TaskId = taskId, Message = errorMessage, Type = "Failure" };

            // Requeue the message.
            CloudQueueMessage requeueMessage = new CloudQueueMessage(MessageSerializer.Serialize(notifyMessage));

            notificationQueue.AddMessage(requeueMessage);
        }
        /// <summary>
        /// Uploads the output file to the job's own storage account and returns the elapsed
        /// milliseconds. Zero is returned only when an error is raised outside the upload itself.
        /// </summary>
        private long StoreOutputPayload(CalculatePiTaskMessage workerTaskMessage, string outputFilePath)
        {
            try
            {
                var sw = Stopwatch.StartNew();

                // Upload output blob
                var blobClient = new CloudBlobClient(workerTaskMessage.StorageBlobEndPointUrl, new StorageCredentialsAccountAndKey(workerTaskMessage.StorageAccountName, workerTaskMessage.StorageAccessKey));

                // Does it exist?
                CloudBlobContainer container = blobClient.GetContainerReference(workerTaskMessage.OutputContainerName);
                container.CreateIfNotExist();

                // Upload blob
                CloudBlob outputBlob = container.GetBlobReference(Path.GetFileNameWithoutExtension(outputFilePath));
                Trace.WriteLine("Output blob referenced", "Notifications");
                // The stopwatch has been running since StartNew, and Start has no effect on a
                // running stopwatch. The measured time therefore also includes creating the client
                // and the container.
                sw.Start();
                try
                {
                    outputBlob.UploadFile(outputFilePath);
                }
                catch(Exception e)
                {
                    Trace.WriteLine("Error uploading blob. Message:" + e.Message, "Errors");
                    // A failed upload is reported against the task, but the duration is still
                    // returned and completion is still reported by the caller.
                    this.ReportFailure(workerTaskMessage.TaskId, e.Message);
                }
                sw.Stop();
                return sw.ElapsedMilliseconds;
            }
            catch(Exception e)
            {
                // Errors outside the upload are reported against the task, as upload errors are, and
                // written to a file in local storage. Each such error overwrites the previous message.
                this.ReportFailure(workerTaskMessage.TaskId, e.Message);
                var tpiOut = RoleEnvironment.GetLocalResource("TPIOutputStorage");
                string storageMessageOutputFile = tpiOut.RootPath + "errormessage.txt";
                File.WriteAllText(storageMessageOutputFile, e.Message);

            }
            return 0;
        }
        /// <summary>
        /// Writes precision million random bytes, then reads them back and compares them. A
        /// mismatch ends the check early without an error.
        /// </summary>
        private void GenerateOutput(int precision, string outputFile)
        {
            // The size follows the message value directly. The cap of 10 in Calculate does not
            // apply here, so for example 12 gives 12,000,000 bytes.
            byte[] b = new byte[precision * 1000000];
            new Random().NextBytes(b);
            using (FileStream fs = new FileStream(outputFile, FileMode.Create))
            {
                for (int i = 0; i < b.Length; i++)
                {
                    fs.WriteByte(b[i]);
                }
                fs.Seek(0, SeekOrigin.Begin);
                for (int i = 0; i < fs.Length; i++)
                {
                    if (b[i] != fs.ReadByte())
                        return;
                }
            }
        }
        /// <summary>
        /// Runs tpi.exe from the role root synchronously and returns the path of its ".out" file in
        /// local storage.
        /// </summary>
        private string Calculate(int noMillionDigits, string taskId)
        {
            Trace.WriteLine("In calculate method", "Notifications");

            // Get storage resource for PiEngine execution
            var roleRoot = System.Environment.GetEnvironmentVariable("RoleRoot");
            var tpiOut = RoleEnvironment.GetLocalResource("TPIOutputStorage");

            var tpiExe = Path.Combine(roleRoot, "tpi.exe");

            // The task id becomes the output file name, so it must not contain separators or quotes
            if (taskId == null || taskId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Task id is not a valid file name.", "taskId");

            // Define output file in the local storage root folder
            string outputFile = tpiOut.RootPath + taskId + ".out";

            // if file exists, remove it
            if (File.Exists(outputFile))
                File.Delete(outputFile);

            Trace.WriteLine("Passed the wait loop", "Notifications");
            // Limit maximum to 10MB
            if (noMillionDigits > 10)
                noMillionDigits = 10;

            // Initialize process
            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.FileName = tpiExe;
            startInfo.Arguments = "-o \"" + outputFile + "\" " + noMillionDigits.ToString() + "M";
            startInfo.CreateNoWindow = false;
            startInfo.ErrorDialog = false;
            // UseShellExecute must be false for the output and error streams to be redirected.
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            string outputMessage = string.Empty;
            string errorMessages = string.Empty;

            Trace.WriteLine("Going to execute TPI", "Notifications");
            using (Process process = Process.Start(startInfo))
            {
                StreamReader sr_output = process.StandardOutput;
                StreamReader sr_error = process.StandardError;

                // Both streams are read while the calculator runs, so that it never waits on a full pipe.
                var errorRead = sr_error.ReadToEndAsync();
                outputMessage = sr_output.ReadToEnd();
                errorMessages = errorRead.Result;

                process.WaitForExit();
            }
            Trace.WriteLine("TPI Executed","Notifications");

            Trace.WriteLine("Outputfile: " + outputFile, "Notifications");
            return outputFile;
        }
        public override bool OnStart()
        {
            // The publisher must be set before any FromConfigurationSetting call. OnStart runs
            // before Run, so every later lookup of "CloudStorageAccount" depends on this.
            CloudStorageAccount.SetConfigurationSettingPublisher((configName, configSetter) =>
            {
                configSetter(RoleEnvironment.GetConfigurationSettingValue(configName));
            });
            Trace.WriteLine("Started", "Notifications");

            // Retrieve the storage account from the connection string.
            CloudStorageAccount storageAccount = CloudStorageAccount.FromConfigurationSetting("CloudStorageAccount");

            // Create the queue client.
            CloudQueueClient queueStorage = storageAccount.CreateCloudQueueClient();

            // Retrieve a reference to a queue.
            CloudQueue registrationQueue = queueStorage.GetQueueReference(ManagementContext.RegistrationQueueName);
            Trace.WriteLine("Queue instantiated", "Notifications");

            // Send notice back to WebRole
            WorkerRegistrationMessage message = new WorkerRegistrationMessage()
            {
                DeploymentId = RoleEnvironment.DeploymentId,
                RoleId = RoleEnvironment.CurrentRoleInstance.Id,
                MachineName = System.Environment.MachineName,
                OsVersion = System.Environment.OSVersion.VersionString,
                ProcessorCount = System.Environment.ProcessorCount,
            };

            // Place the message in the request queue.
            registrationQueue.AddMessage(new CloudQueueMessage(MessageSerializer.Serialize(message)));
            Trace.WriteLine("Registration message send", "Notifications");
            return base.OnStart();
        }
    }
}
