/*
 * Exercises CloudServiceManager's hosted service, deployment, location and OS calls, checking both
 * what each call returns and the operation records it leaves in ManagementContext.Operations.
 * Every test class constructor calls Stage.Ready, so Stage's static constructor configures the
 * shared ManagementContext once before any test runs. Each test makes services with unique names,
 * so tests that share that static context do not see each other's services. Several tests reset
 * HostedServicesLastRefresh so that the cached list of services with details is reloaded instead
 * of reused.
 */
using System;
using System.Linq;
using System.Net;
using GARVARO.Framework;
using Microsoft.Samples.WindowsAzure.ServiceManagement;
using Xunit;

namespace GARVARO.Tests
{
    /// <summary>
    /// The management calls of CloudServiceManager against the management stand-in.
    /// </summary>
    public class ManagementTests
    {
        public ManagementTests()
        {
            // Ready has an empty body; calling it only makes sure Stage's static constructor has
            // run before this test touches ManagementContext.
            Stage.Ready();
        }

        /// <summary>
        /// Gives every created service a fresh unique name, while the caller chooses the label, so
        /// that tests can look services up by label without clashing with one another.
        /// </summary>
        private static string CreateService(string label)
        {
            string name = Stage.UniqueName("garvarotest");
            CloudServiceManager.CreateHostedService(new CreateHostedServiceInput { ServiceName = name, Label = label, Location = "East Asia" });
            return name;
        }

        [Fact]
        public void HostedServicesAreCreatedListedByLabelAndDeleted()
        {
            string label = Stage.UniqueName("label");
            string older = CreateService(label);
            string name = CreateService(label);

            // Both creates use the same label, so the operation matching that label's suffix is
            // searched from the end; Last returns the record of the second create.
            var created = ManagementContext.Operations.Last(o => o.OperationDescription.EndsWith("labeled " + label));
            Assert.Equal(HttpStatusCode.Created, created.HttpStatusCode);
            Assert.NotNull(created.TrackingId);
            Assert.Equal("Created", created.StatusDescription);

            Assert.Contains(CloudServiceManager.GetHostedServices(), s => s.ServiceName == name);
            // With two services under one label, the test expects the first one no longer to be
            // found by name, and expects only one service to be listed for the label further down.
            Assert.Null(CloudServiceManager.GetHostedService(older));
            Assert.Equal(name, CloudServiceManager.GetHostedService(name).ServiceName);
            Assert.Equal(label, CloudServiceManager.GetHostedServiceWithDetails(name).HostedServiceProperties.Label);
            Assert.Equal(name, Assert.Single(CloudServiceManager.GetHostedServicesByLabel(label)).ServiceName);

            CloudServiceManager.DeleteHostedService(name);
            Assert.Null(CloudServiceManager.GetHostedService(name));
        }

        [Fact]
        public void DetailsOfAllServicesAreKeptForThirtySeconds()
        {
            string first = CreateService(Stage.UniqueName("label"));
            // Setting the last refresh time to MinValue makes the cached details stale, so the
            // next call reloads them and picks up the service just created.
            ManagementContext.HostedServicesLastRefresh = DateTime.MinValue;
            var details = CloudServiceManager.GetHostedServicesWithDetails();
            Assert.Contains(details, s => s.ServiceName == first && s.Deployments != null);

            string second = CreateService(Stage.UniqueName("label"));
            // The call right after the reload returns the very same list instance, so the service
            // created in between is not in it until the cache expires.
            Assert.Same(details, CloudServiceManager.GetHostedServicesWithDetails());
            Assert.DoesNotContain(details, s => s.ServiceName == second);
        }

        [Fact]
        public void AMissingServiceIsRecordedWithTheServicesErrorAndGivesNull()
        {
            // A missing service gives null rather than an exception; the failed request is still
            // recorded as the last operation, with 404 and the service's own error text.
            Assert.Null(CloudServiceManager.GetHostedService("garvaronosuchservice"));

            var error = ManagementContext.Operations.Last();
            Assert.Equal(HttpStatusCode.NotFound, error.HttpStatusCode);
            Assert.Equal("The hosted service garvaronosuchservice does not exist.", error.ErrorMessage);
            Assert.Null(CloudServiceManager.GetHostedServiceWithDetails("garvaronosuchservice"));
        }

        [Fact]
        public void LocationsAndOperatingSystemsAreListed()
        {
            Assert.Contains(CloudServiceManager.GetLocations(), l => l.Name == "West Europe");

            // The OS versions come back as one CRLF-separated text that starts with the operation
            // id and has one "OS name: " line per version; two are expected here.
            string versions = new CloudServiceManager().RetrieveOsVersions();
            Assert.StartsWith("Operation ID: ", versions);
            Assert.Equal(2, versions.Split(new[] { "\r\n" }, StringSplitOptions.None).Count(line => line.StartsWith("OS name: ")));
            Assert.Contains("OS name: 2.0 OS label: Windows Server 2008 R2 IsActive: True IsDefault: True", versions);

            string thumbprint = ManagementContext.CertificateThumbprint;
            // Without a certificate thumbprint the call returns null. The thumbprint is restored
            // in the finally block because ManagementContext is static, and later tests would
            // otherwise run without it.
            ManagementContext.CertificateThumbprint = null;
            try
            {
                Assert.Null(new CloudServiceManager().RetrieveOsVersions());
            }
            finally
            {
                ManagementContext.CertificateThumbprint = thumbprint;
            }
        }

        [Fact]
        public void DeploymentsAreTrackedAndDeletedWithTheirServiceByLabel()
        {
            string label = Stage.UniqueName("label");
            string name = CreateService(label);
            // CreateDeployment returns a request id, which GetOperationStatus then resolves to the
            // status of that operation.
            string created = CloudServiceManager.CreateDeployment(new CreateDeploymentInput
            {
                Name = name + "production", Label = "package", Configuration = "<ServiceConfiguration/>",
                PackageUrl = new Uri("http://devstoreaccount1.blob.core.windows.net/packages/p.cspkg")
            }, name, "production");
            Assert.Equal("Succeeded", CloudServiceManager.GetOperationStatus(created).Status);

            string suspended = CloudServiceManager.UpdateDeploymentStatus(name + "production", name, new UpdateDeploymentStatusInput { Status = "Running" });
            Assert.Equal("Succeeded", CloudServiceManager.GetOperationStatus(suspended).Status);
            // The cache is reset again so that GetDeployments reflects the status that was just
            // updated instead of the list loaded earlier.
            ManagementContext.HostedServicesLastRefresh = DateTime.MinValue;
            var deployment = Assert.Single(CloudServiceManager.GetDeployments(), d => d.Name == name + "production");
            Assert.Equal("Running", deployment.Status);
            // The deployment's configuration is returned base64-encoded; decoding it gives back
            // the XML that was passed in.
            Assert.Equal("<ServiceConfiguration/>", ServiceManagementHelper.DecodeFromBase64String(deployment.Configuration));

            // While the delete by label runs, a background thread calls Program.PollOperations
            // every 100 ms, and a completed "Stop deployment" record is expected once it returns.
            using (Stage.Poller())
            {
                CloudServiceManager.DeleteHostedServiceByLabel(label);
            }
            Assert.Null(CloudServiceManager.GetHostedService(name));
            Assert.Contains(ManagementContext.Operations, o => o.OperationDescription == "Stop deployment " + name + "production" && o.Completed);
        }
    }
}
