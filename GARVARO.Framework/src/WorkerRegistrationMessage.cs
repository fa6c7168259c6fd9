namespace GARVARO.Framework
{
    /// <summary>
    /// Sent by a worker instance on the registration queue when it starts.
    /// </summary>
    public class WorkerRegistrationMessage
    {
        public string DeploymentId;
        public string RoleId;
        public string MachineName;
        public string OsVersion;
        public int ProcessorCount;
    }
}
