/*
 * Exercises the queue and blob helpers of CloudServiceManager against the storage account that
 * Stage configures. The queue test separates a queue that does not exist, which gives null, from
 * an empty one, which gives an empty list, and checks that reading messages leaves them in the
 * queue. The blob test checks that an upload is recorded as a completed operation, and that a
 * missing source file is recorded as a failed one without adding a blob.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using GARVARO.Framework;
using Xunit;

namespace GARVARO.Tests
{
    public class StorageTests
    {
        public StorageTests()
        {
            Stage.Ready();
        }

        [Fact]
        public void QueueMessagesArePeekedTypedAndStayInTheQueue()
        {
            string queue = Stage.UniqueName("queue");
            // The queue has not been created yet, so the result is null rather than an empty list.
            Assert.Null(CloudServiceManager.GetQueueMessages<WorkerNotificationMessage>(queue));

            CloudServiceManager.SetupQueue(queue);
            Assert.Empty(CloudServiceManager.GetQueueMessages<WorkerNotificationMessage>(queue));

            CloudServiceManager.SendQueueMessage(queue, MessageSerializer.Serialize(new WorkerNotificationMessage { TaskId = "a", Type = "Normal" }));
            CloudServiceManager.SendQueueMessage(queue, MessageSerializer.Serialize(new WorkerNotificationMessage { TaskId = "b", Type = "Failure" }));
            // The result of this first read is discarded; the second read still returns both
            // messages in send order, which shows that reading does not remove them.
            CloudServiceManager.GetQueueMessages<WorkerNotificationMessage>(queue);
            var messages = CloudServiceManager.GetQueueMessages<WorkerNotificationMessage>(queue);
            Assert.Equal(new[] { "a/Normal", "b/Failure" }, messages.Select(m => m.TaskId + "/" + m.Type));

            CloudServiceManager.DeleteQueue(queue);
            Assert.Null(CloudServiceManager.GetQueueMessages<WorkerNotificationMessage>(queue));
        }

        [Fact]
        public void AnUploadedFileIsListedWithItsLengthAndAMissingOneIsRecorded()
        {
            string container = Stage.UniqueName("container");
            string file = Path.GetTempFileName();
            // Seven ASCII characters, written by WriteAllText as UTF-8 without a BOM, make a
            // 7-byte file, which is the blob length checked below.
            File.WriteAllText(file, "3.14159");

            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName,
                ManagementContext.AccessKey, file, container, "pi.txt", true);
            // The upload is the last recorded operation, and it is marked completed with
            // HttpStatusCode.Accepted.
            var upload = ManagementContext.Operations.Last();
            Assert.True(upload.Completed);
            Assert.Equal(HttpStatusCode.Accepted, upload.HttpStatusCode);
            var blob = Assert.Single(CloudServiceManager.GetBlobs(container));
            Assert.EndsWith("/" + container + "/pi.txt", blob.Uri.AbsoluteUri);
            Assert.Equal(7, blob.Properties.Length);

            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName,
                ManagementContext.AccessKey, file + ".missing", container, "missing.txt", false);
            // A source file that does not exist is recorded as an operation that did not complete,
            // with the exception message naming the path, and the container still holds only the
            // first blob.
            var failed = ManagementContext.Operations.Last();
            Assert.False(failed.Completed);
            Assert.Contains("missing", failed.CommunicationExceptionMessage);
            Assert.Single(CloudServiceManager.GetBlobs(container));
        }
    }
}
