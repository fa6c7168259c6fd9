// Plain stand-in for the cloud's management service, which commands other machines and is not
// rebuilt. It answers the management REST API's calls that GARVARO makes on loopback, keeping hosted
// services, deployments, certificates and operations in memory. Start: ManagementService.exe <port>
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Samples.WindowsAzure.ServiceManagement;

namespace ManagementService
{
    public static class Program
    {
        private static readonly Dictionary<string, HostedService> services = new Dictionary<string, HostedService>();
        private static readonly Dictionary<string, List<string>> certificateThumbprints = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, Operation> operations = new Dictionary<string, Operation>();

        /// <summary>
        /// An answer that is not a success: its status and the error body.
        /// </summary>
        private class ErrorAnswer : Exception
        {
            public readonly HttpStatusCode Status;
            public readonly ServiceManagementError Error;

            public ErrorAnswer(HttpStatusCode status, string code, string message) : base(message)
            {
                Status = status;
                Error = new ServiceManagementError { Code = code, Message = message };
            }
        }

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("Management stand-in listening on " + listener.Prefixes.First());
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string requestId = Guid.NewGuid().ToString("N");
            response.Headers[ServiceManagementHelper.RequestIdHeaderName] = requestId;
            // Every request gets an operation that has already ended as Succeeded, or as Failed
            // below, so a status poll against this stub never sees InProgress, which the real
            // management service reports while an asynchronous operation runs.
            var operation = new Operation { OperationTrackingId = requestId, Status = "Succeeded" };
            object body = null;
            try
            {
                // Only the header's presence is checked, not its value, and no client certificate
                // is asked for, while the real service rejects unsupported versions and
                // unauthenticated calls; the subscription id segment is also skipped unchecked.
                if (request.Headers[ServiceManagementHelper.VersionHeaderName] == null)
                    throw new ErrorAnswer(HttpStatusCode.BadRequest, "MissingOrIncorrectVersionHeader", "The versioning header is not specified or was specified incorrectly.");
                var status = HttpStatusCode.OK;
                body = Route(request, request.Url.AbsolutePath.Trim('/').Split('/').Skip(1).ToArray(), ref status);
                response.StatusCode = (int)status;
            }
            catch (ErrorAnswer error)
            {
                response.StatusCode = (int)error.Status;
                operation.Status = "Failed";
                operation.Error = error.Error;
                body = error.Error;
            }
            operation.HttpStatusCode = response.StatusCode;
            operations[requestId] = operation;
            Console.WriteLine("{0} {1} {2}", request.HttpMethod, request.Url.PathAndQuery, response.StatusCode);
            if (body != null)
            {
                response.ContentType = "application/xml; charset=utf-8";
                new DataContractSerializer(body.GetType()).WriteObject(response.OutputStream, body);
            }
        }

        /// <summary>
        /// Answers a request by the path's segments after the subscription id.
        /// </summary>
        private static object Route(HttpListenerRequest request, string[] path, ref HttpStatusCode status)
        {
            string method = request.HttpMethod;
            // Names and ids left out: services/hostedservices/{service}/deployments/{deployment}
            // routes as services/hostedservices/deployments, operations/{id} as operations.
            string route = path[0] == "services" ? string.Join("/", path.Where((segment, i) => i != 2 && i != 4)) : path[0];
            switch (method + " " + route)
            {
                case "GET locations":
                    return new LocationList().Fill(Setting("Locations").Select(name => new Location { Name = name }));
                case "GET operatingsystems":
                    return new OperatingSystemList().Fill(Setting("OperatingSystems").Select(os => os.Split('|')).Select(os => new Microsoft.Samples.WindowsAzure.ServiceManagement.OperatingSystem
                    {
                        Version = os[0], Label = os[1], IsDefault = bool.Parse(os[2]), IsActive = bool.Parse(os[3])
                    }));
                case "GET operations":
                    Operation operation;
                    if (!operations.TryGetValue(path[1], out operation))
                        throw new ErrorAnswer(HttpStatusCode.NotFound, "ResourceNotFound", "The operation " + path[1] + " was not found.");
                    return operation;
                case "GET services/hostedservices":
                    if (path.Length == 2)
                        return new HostedServiceList().Fill(services.Values.Select(s => Copy(s, false)));
                    return Copy(Service(path[2]), string.Equals(request.QueryString["embed-detail"], "true", StringComparison.OrdinalIgnoreCase));
                case "POST services/hostedservices":
                    var input = Read<CreateHostedServiceInput>(request);
                    if (services.ContainsKey(input.ServiceName))
                        throw new ErrorAnswer(HttpStatusCode.Conflict, "ConflictError", "The hosted service name " + input.ServiceName + " is already taken.");
                    services[input.ServiceName] = new HostedService
                    {
                        ServiceName = input.ServiceName,
                        Url = new Uri(request.Url, request.Url.AbsolutePath + "/" + input.ServiceName),
                        HostedServiceProperties = new HostedServiceProperties { Label = input.Label, Description = input.Description, Location = input.Location },
                        Deployments = new DeploymentList()
                    };
                    certificateThumbprints[input.ServiceName] = new List<string>();
                    status = HttpStatusCode.Created;
                    return null;
                case "DELETE services/hostedservices":
                    if (Service(path[2]).Deployments.Count > 0)
                        throw new ErrorAnswer(HttpStatusCode.Conflict, "ConflictError", "The hosted service " + path[2] + " still has deployments.");
                    services.Remove(path[2]);
                    return null;
                case "POST services/hostedservices/deploymentslots":
                    var deploymentInput = Read<CreateDeploymentInput>(request);
                    var deployments = Service(path[2]).Deployments;
                    if (deployments.Any(d => string.Equals(d.DeploymentSlot, path[4], StringComparison.OrdinalIgnoreCase)))
                        throw new ErrorAnswer(HttpStatusCode.Conflict, "ConflictError", "The " + path[4] + " slot of " + path[2] + " is taken.");
                    // The deployment is Running or Suspended at once, and the package at
                    // PackageUrl is never fetched, so a missing or bad package passes here though
                    // the real service fails the deployment.
                    deployments.Add(new Deployment
                    {
                        Name = deploymentInput.Name,
                        DeploymentSlot = path[4],
                        PrivateID = Guid.NewGuid().ToString("N"),
                        Status = deploymentInput.StartDeployment ? "Running" : "Suspended",
                        Label = deploymentInput.Label,
                        Configuration = deploymentInput.Configuration
                    });
                    Console.WriteLine("Deployed {0} into the {1} slot of {2}", deploymentInput.PackageUrl, path[4], path[2]);
                    status = HttpStatusCode.Accepted;
                    return null;
                case "POST services/hostedservices/deployments":
                    Deployment(path).Status = Read<UpdateDeploymentStatusInput>(request).Status;
                    status = HttpStatusCode.Accepted;
                    return null;
                case "DELETE services/hostedservices/deployments":
                    Service(path[2]).Deployments.Remove(Deployment(path));
                    status = HttpStatusCode.Accepted;
                    return null;
                case "POST services/hostedservices/certificates":
                    var certificate = Read<CertificateFile>(request);
                    Service(path[2]);
                    try
                    {
                        // Only the thumbprint is kept; the certificate itself is not stored with
                        // the service as the real service does.
                        certificateThumbprints[path[2]].Add(new X509Certificate2(Convert.FromBase64String(certificate.Data), certificate.Password).Thumbprint);
                    }
                    catch (Exception e)
                    {
                        throw new ErrorAnswer(HttpStatusCode.BadRequest, "BadRequest", "The certificate could not be read: " + e.Message);
                    }
                    status = HttpStatusCode.Accepted;
                    return null;
            }
            throw new ErrorAnswer(HttpStatusCode.NotFound, "ResourceNotFound", "No resource at " + request.Url.AbsolutePath + ".");
        }

        private static HostedService Service(string serviceName)
        {
            HostedService service;
            if (!services.TryGetValue(serviceName, out service))
                throw new ErrorAnswer(HttpStatusCode.NotFound, "ResourceNotFound", "The hosted service " + serviceName + " does not exist.");
            return service;
        }

        private static Deployment Deployment(string[] path)
        {
            var deployment = Service(path[2]).Deployments.FirstOrDefault(d => d.Name == path[4]);
            if (deployment == null)
                throw new ErrorAnswer(HttpStatusCode.NotFound, "ResourceNotFound", "The deployment " + path[4] + " does not exist.");
            return deployment;
        }

        /// <summary>
        /// A hosted service as answered: deployments only with embed-detail.
        /// </summary>
        private static HostedService Copy(HostedService service, bool embedDetail)
        {
            return new HostedService
            {
                ServiceName = service.ServiceName,
                Url = service.Url,
                HostedServiceProperties = service.HostedServiceProperties,
                Deployments = embedDetail ? service.Deployments : null
            };
        }

        private static T Read<T>(HttpListenerRequest request)
        {
            return (T)new DataContractSerializer(typeof(T)).ReadObject(request.InputStream);
        }

        private static IEnumerable<string> Setting(string name)
        {
            return ConfigurationManager.AppSettings[name].Split(';');
        }

        private static TList Fill<TList, T>(this TList list, IEnumerable<T> items) where TList : List<T>
        {
            list.AddRange(items);
            return list;
        }
    }
}
