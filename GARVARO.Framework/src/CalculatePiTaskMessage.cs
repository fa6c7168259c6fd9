namespace GARVARO.Framework
{
    /// <summary>
    /// A pi calculation job on a hosted service's queue. The output goes to the job's own storage
    /// account and container; RepeatInterval is in seconds.
    /// </summary>
    public class CalculatePiTaskMessage
    {
        public string TaskId;
        public int NoMillionDigits;
        public int RepeatCount;
        public int RepeatInterval;
        public string StorageAccountName;
        public string StorageAccessKey;
        public string StorageBlobEndPointUrl;
        public string OutputContainerName;
    }
}
