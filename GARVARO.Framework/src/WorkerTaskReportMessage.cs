namespace GARVARO.Framework
{
    /// <summary>
    /// Sent on the report queue when one run of a task is done; durations in milliseconds, the
    /// output size in bytes.
    /// </summary>
    public class WorkerTaskReportMessage
    {
        public string TaskId;
        public long TaskDuration;
        public long OutputTransferDuration;
        public long OutputSize;
        public string DeploymentId;
        public string StorageAccountName;
        public string StorageAccessKey;
        public string StorageBlobEndPointUrl;
        public string BlobContainerName;
    }
}
