namespace GARVARO.Framework
{
    /// <summary>
    /// Progress or failure of a worker's task, on the notification queue. Type is "Normal",
    /// "Notification" or "Failure".
    /// </summary>
    public class WorkerNotificationMessage
    {
        public string DeploymentId;
        public string TaskId;
        public string Message;
        public string Type;
    }
}
