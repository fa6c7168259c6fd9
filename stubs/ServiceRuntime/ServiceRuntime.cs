// Stand-in for the cloud role host's runtime library (Microsoft.WindowsAzure.ServiceRuntime), with the
// members that WorkerRole uses. The stand-in role host (stubs/RoleHost) fills in the environment.
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    /// <summary>
    /// A role's code: the host calls OnStart, then Run while OnStart returned true.
    /// </summary>
    public abstract class RoleEntryPoint
    {
        public virtual bool OnStart()
        {
            return true;
        }

        public virtual void Run()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public static class RoleEnvironment
    {
        internal static Dictionary<string, string> Settings = new Dictionary<string, string>();
        internal static Dictionary<string, LocalResource> LocalResources = new Dictionary<string, LocalResource>();

        public static string DeploymentId { get; internal set; }

        public static RoleInstance CurrentRoleInstance { get; internal set; }

        /// <summary>
        /// A setting of the role's service configuration; KeyNotFoundException when it has none.
        /// </summary>
        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            return Settings[configurationSettingName];
        }

        public static LocalResource GetLocalResource(string localResourceName)
        {
            return LocalResources[localResourceName];
        }
    }

    public class RoleInstance
    {
        public string Id { get; internal set; }
    }

    public class LocalResource
    {
        /// <summary>
        /// The local storage folder, ending with a separator.
        /// </summary>
        public string RootPath { get; internal set; }
    }
}
