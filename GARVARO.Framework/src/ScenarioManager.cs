using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Samples.WindowsAzure.ServiceManagement;

namespace GARVARO.Framework
{
    /// <summary>
    /// Creates, secures and deploys the hosted services that the scenario's actions ask for.
    /// </summary>
    public static class ScenarioManager
    {
        /// <summary>
        /// Creates the hosted service for a location, labelled by its name, and returns that name:
        /// "garvaro" followed by the location's letters and digits in lower case, so that it is also
        /// a valid name for the service's task queue.
        /// </summary>
        public static string CreateHostedServiceByRegionName(string regionName)
        {
            string serviceName = "garvaro" + Regex.Replace(regionName.ToLower(), "[^a-z0-9]", "");
            CloudServiceManager.CreateHostedService(new CreateHostedServiceInput
            {
                ServiceName = serviceName,
                Label = serviceName,
                Location = regionName
            });
            return serviceName;
        }

        public static void AddCertificateToService(string serviceName)
        {
            CloudServiceManager.AddCertificateToService(new CertificateFile
            {
                CertificateFormat = "pfx",
                Password = ManagementContext.CertificatePrivateKeyPassword
            }, serviceName);
        }

        /// <summary>
        /// Deploys the uploaded package of the given size into the slot, with the worker's service
        /// configuration set to the instance count and to the service's own task queue. Returns the
        /// deployment's tracking id.
        /// </summary>
        public static string DeployPiCalculatorPackage(HostedService hostedService, string deploymentSlot, string vmSize, int instances)
        {
            string packageName = ManagementContext.PackageFileName.Replace(".cspkg", vmSize + ".cspkg");
            XDocument configuration = XDocument.Load(ManagementContext.WorkerConfigFile);
            XNamespace ns = configuration.Root.Name.Namespace;
            configuration.Descendants(ns + "Instances").Single().SetAttributeValue("count", instances);
            configuration.Descendants(ns + "Setting").Single(setting => (string)setting.Attribute("name") == "HostedServiceTag")
                .SetAttributeValue("value", hostedService.ServiceName);

            var input = new CreateDeploymentInput
            {
                Name = hostedService.ServiceName + deploymentSlot,
                PackageUrl = new Uri(ManagementContext.BlobEndpointUri + ManagementContext.PackageContainerName.ToLower() + "/" + packageName),
                Label = packageName,
                Configuration = configuration.ToString(),
                StartDeployment = true
            };
            return CloudServiceManager.CreateDeployment(input, hostedService.ServiceName, deploymentSlot);
        }
    }
}
