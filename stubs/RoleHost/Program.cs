// Stand-in for the cloud's role host, which can't be had here: it does the host's part for the pi
// calculator worker and no more. Start: RoleHost.exe <ServiceConfiguration.cscfg>; the service
// definition (ServiceDefinition.csdef) is read from the same folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using GARVARO.Workers.PiCalculator;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace RoleHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            Prepare(args[0]);
            // As the host does, a role whose Run ends is started again.
            while (true)
            {
                try
                {
                    var role = new WorkerRole();
                    if (role.OnStart())
                        role.Run();
                }
                catch (Exception e)
                {
                    Console.WriteLine("The role stopped: " + e.Message);
                }
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Loads the role's settings from the service configuration, makes its local storage folders
        /// and points RoleRoot at the folder that holds tpi.exe.
        /// </summary>
        public static void Prepare(string serviceConfigurationFile)
        {
            XDocument configuration = XDocument.Load(serviceConfigurationFile);
            XNamespace cscfg = configuration.Root.Name.Namespace;
            RoleEnvironment.Settings = configuration.Descendants(cscfg + "Setting")
                .ToDictionary(setting => (string)setting.Attribute("name"), setting => (string)setting.Attribute("value"));

            XDocument definition = XDocument.Load(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(serviceConfigurationFile)), "ServiceDefinition.csdef"));
            XNamespace csdef = definition.Root.Name.Namespace;
            string localStorage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalStorage");
            RoleEnvironment.LocalResources = definition.Descendants(csdef + "LocalStorage").ToDictionary(
                resource => (string)resource.Attribute("name"),
                resource => new LocalResource
                {
                    RootPath = Directory.CreateDirectory(Path.Combine(localStorage, (string)resource.Attribute("name"))).FullName + Path.DirectorySeparatorChar
                });

            RoleEnvironment.DeploymentId = Guid.NewGuid().ToString("N");
            RoleEnvironment.CurrentRoleInstance = new RoleInstance { Id = configuration.Descendants(cscfg + "Role").First().Attribute("name").Value + "_IN_0" };
            Environment.SetEnvironmentVariable("RoleRoot", AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
