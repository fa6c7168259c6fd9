/*
 * Wraps the Windows Azure Service Management REST API and Azure blob and queue storage in helpers
 * that read account names, keys, the subscription id and the management certificate from the
 * shared ManagementContext. Each management call opens its own channel and runs inside an
 * OperationContextScope, so WebOperationContext.Current describes that call's response. The call
 * also records an OperationContext in ManagementContext that holds the response status or the
 * error. A CommunicationException becomes a logged context through HandleCommunicationError, and
 * most methods swallow TimeoutException, so callers usually get null or nothing rather than an
 * exception. The higher-level operations chain these calls: creating a hosted service first
 * removes any service with the same label, which suspends and deletes its deployments and waits on
 * the shared operation list before deleting the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using Microsoft.Samples.WindowsAzure.ServiceManagement;
using System.ServiceModel;
using System.ServiceModel.Web;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace GARVARO.Framework
{
    /// <summary>
    /// Holds no state of its own apart from ManagementContext. Every member except
    /// RetrieveOsVersions is static, and each call builds its own channel or storage client, so
    /// nothing is reused between calls.
    /// </summary>
    public class CloudServiceManager
    {
        /// <summary>
        /// Return the IServiceManagement Service Channel for the given subscription using the certificate specified by endpointConfigurationName
        /// </summary>
        /// <param name="endpointConfigurationName">Config Section of the endpoint we are connecting to</param>
        /// <param name="cert">Client certificate used to authenticate the requests</param>
        /// <returns>IServiceManagement Service Channel</returns>
        public static IServiceManagement CreateServiceManagementChannel(string endpointConfigurationName, X509Certificate2 cert)
        {
            // The factory takes the binding and address from the named endpoint section in
            // configuration. The ClientOutputMessageInspector behavior applies to every request
            // sent on this channel, and the certificate is presented as the client credential.
            IServiceManagement channel = new WebChannelFactory<IServiceManagement>(endpointConfigurationName)
            {
                Endpoint =
                {
                    Behaviors = 
                    {
                        new ClientOutputMessageInspector()
                    }
                },
                Credentials =
                {
                    ClientCertificate =
                    {
                        Certificate = cert
                    }
                }
            }.CreateChannel();

            // The factory itself is not kept. Callers cast the returned channel to IContextChannel
            // so they can scope calls on it.
            return channel;
        }

        /// <summary>
        /// Lists one container's blobs with the account from ManagementContext. Any exception gives
        /// null, so null means the listing failed while an empty list means an empty container.
        /// </summary>
        public static List<CloudBlob> GetBlobs(string containerName)
        {
            CloudBlobClient client = new CloudBlobClient(ManagementContext.BlobEndpointUri, new StorageCredentialsAccountAndKey(
                    ManagementContext.StorageAccountName,
                    ManagementContext.AccessKey));
            
            try
            {
                // Lowercased because Azure container names must be lowercase, so "Packages" and
                // "packages" reach the same container.
                CloudBlobContainer container = client.GetContainerReference(containerName.ToLower());
                var blobs = container.ListBlobs();
                var cloudBlobs = new List<CloudBlob>();

                foreach (var i in blobs)
                {
                    // The as cast yields null for listing entries that are not CloudBlob, such as
                    // directory entries, so the returned list can hold null items.
                    cloudBlobs.Add(i as CloudBlob);
                }

                return cloudBlobs;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reads up to 32 messages without removing them and deserializes each body into T through
        /// MessageSerializer. It returns null when the queue is missing or when any step throws,
        /// and an empty list for an empty queue.
        /// </summary>
        public static List<T> GetQueueMessages<T>(string queueName)
        {
            CloudQueueClient client = new CloudQueueClient(ManagementContext.QueueEndpointUri, new StorageCredentialsAccountAndKey(
                    ManagementContext.StorageAccountName,
                    ManagementContext.AccessKey));

            try
            {
                CloudQueue queue = client.GetQueueReference(queueName.ToLower());
                if (queue.Exists())
                {
                    // Peeking leaves the messages in place and visible, so repeated calls return
                    // the same messages. 32 is the most a single peek may request.
                    var messages = queue.PeekMessages(32);
                    var results = new List<T>();

                    foreach (var i in messages)
                    {
                        // AsString reads the body as text, which matches SendQueueMessage storing
                        // a string built by the serializer.
                        results.Add(MessageSerializer.DeserializeMessage<T>(i.AsString));
                    }

                    return results;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Looks the thumbprint up in the current user's personal store. validOnly is false, so
        /// expired or untrusted certificates still match. Exactly one match is required: no match
        /// or several matches give null, as does a null or empty thumbprint.
        /// </summary>
        public static X509Certificate2 GetCertificate(string certThumbprint)
        {
            if (string.IsNullOrEmpty(certThumbprint))
                return null;

            X509Store certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            certStore.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection certs = certStore.Certificates.Find(X509FindType.FindByThumbprint,
                certThumbprint, false);

            if (certs.Count == 1)
            {
                return certs[0];
            }

            return null;
        }

        /// <summary>
        /// Builds one human-readable string with the subscription's supported operating systems
        /// plus the request id, the status and any error text. It returns null when the management
        /// certificate is not in the store. Unlike the static methods, it adds no context to
        /// ManagementContext.
        /// </summary>
        public string RetrieveOsVersions()
        {
            OperatingSystemList osList = null;
            string Results = string.Empty;

            // The certificate is loaded from the store by thumbprint on each call, rather than
            // taken from ManagementContext.certificate as the static methods do.
            X509Certificate2 certificate = GetCertificate(ManagementContext.CertificateThumbprint);
            if (certificate != null)
            {
                // Create a new channel for making requests.
                var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", certificate);
                try
                {
                    string operationTrackingId = null;
                    HttpStatusCode? responseCode = null;
                    string responseDescription = null;
                    // Scope all following code that uses the same channel.
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        try
                        {
                            // Retrieve the list of supported images from Windows Azure.
                            osList = channel.ListOperatingSystems(ManagementContext.SubscriptionId);

                            // If the request returned a valid context, record the 
                            // request id.
                            if (WebOperationContext.Current.IncomingResponse != null)
                            {
                                // x-ms-request-id is the request id that the management service
                                // returns with each response.
                                operationTrackingId = WebOperationContext.Current.IncomingResponse.Headers["x-ms-request-id"];
                                responseCode = WebOperationContext.Current.IncomingResponse.StatusCode;
                                responseDescription = WebOperationContext.Current.IncomingResponse.StatusDescription;
                                // The parts are appended with no separator, so a successful call
                                // yields text like "Operation ID: abcHTTP Status Code:
                                // OKStatusDescription: OK" before the line break and the OS lines.
                                Results += string.Format("Operation ID: {0}", operationTrackingId);
                            }
                        }
                        catch (CommunicationException e)
                        {
                            ServiceManagementError detail;
                            HttpStatusCode httpStatus;
                            string requestId;
                            // detail is null when no service error body can be read from the
                            // exception. In that case only the exception message is reported.
                            ServiceManagementHelper.TryGetExceptionDetails(e, out detail, out httpStatus, out requestId);

                            // If the detail wasn't found (null), just display the original message.
                            if (detail == null)
                            {
                                Results += string.Format(e.Message);
                            }
                            // If the detail was returned by the server, print out more details.
                            else
                            {
                                Results += string.Format("HTTP Status Code: {0}", httpStatus);
                                Results += string.Format("Error Message: {0}", detail.Message);
                                Results += string.Format("Operation Id: {0}", requestId);
                            }
                        }
                        finally
                        {
                            // responseCode is set only after a call that got a response. On the
                            // error path nothing is added here, and any status comes from the
                            // catch block.
                            if (responseCode != null)
                            {
                                Results += string.Format("HTTP Status Code: {0}", responseCode);
                                Results += string.Format("StatusDescription: {0}", responseDescription);
                            }
                        }
                    }
                }
                catch (TimeoutException)
                {
                    // Only timeouts are caught at this level. Any other exception leaves the
                    // method.
                    Results += string.Format("There was an error processing this command.");
                }
                

                // On any failure path osList is still null, so the report ends with the retry note
                // instead of OS lines.
                if (osList == null)
                {
                    Results += "OS list is null. Please try again.";
                }
                else
                {
                    Results += "\r\n";
                    // Each operating system becomes one line with its version, label and the
                    // IsActive and IsDefault flags. The label is printed as the service returned
                    // it.
                    Results += string.Join("\r\n", osList.Select(os => 
                        string.Format("OS name: {0} OS label: {1} IsActive: {2} IsDefault: {3}", 
                                        os.Version, os.Label, os.IsActive, os.IsDefault)).ToArray());
                }
            }
            else
            {
                return null;
            }

            return Results;
        }

        /// <summary>
        /// Lists the subscription's hosted services without deployment details. A
        /// CommunicationException is logged through HandleCommunicationError, and both that and a
        /// timeout leave the result null.
        /// </summary>
        public static HostedServiceList GetHostedServices()
        {
            var context = new OperationContext("List hosted services");
            // The context is passed to ManagementContext before the call is made. Response data is
            // attached below only when the call returns a response.
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            HostedServiceList services = null;
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        services = channel.ListHostedServices(ManagementContext.SubscriptionId);

                        // Checked because IncomingResponse can be null. In that case the context
                        // keeps no response data.
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }

            return services;
        }

        /// <summary>
        /// Fetches one hosted service's properties without deployments. Unlike
        /// GetHostedServiceWithDetails it does not decode the label, so Label stays as the service
        /// returned it.
        /// </summary>
        public static HostedService GetHostedService(string serviceName)
        {
            var context = new OperationContext("Get hosted service named " + serviceName);
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            HostedService service = null;
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        service = channel.GetHostedService(ManagementContext.SubscriptionId, serviceName);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            return service;
        }

        /// <summary>
        /// Returns every hosted service whose decoded label equals serviceLabel exactly, an ordinal
        /// and case-sensitive match. Null means the list could not be fetched or was empty; an
        /// empty list means no label matched.
        /// </summary>
        public static HostedServiceList GetHostedServicesByLabel(string serviceLabel)
        {
            var context = new OperationContext("Get hosted service list");
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            HostedServiceList services = null;
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        services = channel.ListHostedServices(ManagementContext.SubscriptionId);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }

            // An empty service list is turned into null here too, so callers cannot tell "none
            // exist" from "listing failed".
            if (services == null || services.Count == 0) return null;

            var returnList = new HostedServiceList();
            foreach (var service in services)
            {
                // Costs one extra request per service, because labels are compared only after
                // GetHostedServiceWithDetails decodes them. The matched entries also carry
                // deployments, which DeleteHostedServiceByLabel relies on. With 5 services this is
                // 1 list request plus 5 detail requests.
                var serv = GetHostedServiceWithDetails(service.ServiceName);
                if (serv != null && serv.HostedServiceProperties.Label == serviceLabel)
                {
                    returnList.Add(serv);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Creates the queue if it is missing. Storage client exceptions are not caught and reach
        /// the caller.
        /// </summary>
        public static void SetupQueue(string queueName)
        {
            var cinstance = new CloudQueueClient(ManagementContext.QueueEndpointUri,
                new StorageCredentialsAccountAndKey(ManagementContext.StorageAccountName, ManagementContext.AccessKey));
            // Queue names are lowercased as Azure requires, so SetupQueue("Jobs") and
            // SendQueueMessage("jobs", ...) use the same queue.
            var cq = cinstance.GetQueueReference(queueName.ToLower());
            if (!cq.Exists())
            {
                cq.Create();
            }
        }

        /// <summary>
        /// Deletes the queue only when it exists, so deleting a missing queue does nothing.
        /// Exceptions are not caught.
        /// </summary>
        public static void DeleteQueue(string queueName)
        {
            var cinstance = new CloudQueueClient(ManagementContext.QueueEndpointUri,
                new StorageCredentialsAccountAndKey(ManagementContext.StorageAccountName, ManagementContext.AccessKey));
            var cq = cinstance.GetQueueReference(queueName.ToLower());
            if (cq.Exists())
            {
                cq.Delete();
            }
        }

        /// <summary>
        /// Creates the queue on first send, so sending does not depend on SetupQueue having run.
        /// The content goes in as a string message, and GetQueueMessages reads it back with
        /// AsString.
        /// </summary>
        public static void SendQueueMessage(string queueName, string serializedMessageContent)
        {
            var cinstance = new CloudQueueClient(ManagementContext.QueueEndpointUri,
                new StorageCredentialsAccountAndKey(ManagementContext.StorageAccountName, ManagementContext.AccessKey));
            var cq = cinstance.GetQueueReference(queueName.ToLower());
            if (!cq.Exists())
            {
                cq.Create();
            }

            var message = new CloudQueueMessage(serializedMessageContent);
            cq.AddMessage(message);
        }

        /// <summary>
        /// Returns all hosted services with their deployments, cached in ManagementContext for 30
        /// seconds. GetHostedServices is still called on every invocation, even when the cached
        /// list is returned.
        /// </summary>
        public static HostedServiceList GetHostedServicesWithDetails()
        {
            HostedServiceList hostedServices = GetHostedServices();
            var returnList = new HostedServiceList();

            // Example: a refresh 10 seconds ago gives 10 > 30, which is false, so the cached
            // ManagementContext.HostedServices is returned. At 31 seconds the details are fetched
            // again.
            if (DateTime.Now.Subtract(ManagementContext.HostedServicesLastRefresh).TotalSeconds > 30)
            {
                // A list that could not be fetched counts as empty.
                foreach (HostedService hostedService in hostedServices ?? new HostedServiceList())
                {
                    HostedService s = GetHostedServiceWithDetails(hostedService.ServiceName);
                    // A service whose details could not be fetched is left out.
                    if (s != null)
                        returnList.Add(s);
                    // The refresh time is set inside the loop, so it moves only when at least one
                    // service was listed. With no services the empty list is still cached below,
                    // but the next call fetches again.
                    ManagementContext.HostedServicesLastRefresh = DateTime.Now;
                }
                ManagementContext.HostedServices = returnList;
            }
            else
            {
                returnList = ManagementContext.HostedServices;
            }
            return returnList;
        }

        /// <summary>
        /// Flattens the deployments of every hosted service into one list. It goes through the
        /// 30-second cache of GetHostedServicesWithDetails, so it makes no detail requests while
        /// that cache is fresh.
        /// </summary>
        public static DeploymentList GetDeployments()
        {
            HostedServiceList hostedServices = GetHostedServicesWithDetails();
            DeploymentList deployments = new DeploymentList();

            foreach (HostedService hostedService in hostedServices)
            {
                foreach (Deployment deployment in hostedService.Deployments)
                {
                    deployments.Add(deployment);
                }
            }
            return deployments;

        }

        /// <summary>
        /// Fetches one service with embedded details, so its Deployments are filled, and decodes
        /// its label. It returns null on a communication error or a timeout.
        /// </summary>
        public static HostedService GetHostedServiceWithDetails(string serviceName)
        {
            var context = new OperationContext("Get hosted service details for " + serviceName);
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            HostedService service = null;
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        service = channel.GetHostedServiceWithDetails(ManagementContext.SubscriptionId, serviceName, true);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            // The service returns labels Base64-encoded, so the label is decoded here, and callers
            // such as GetHostedServicesByLabel compare plain text. A failed call gives null.
            if (service != null)
                service.HostedServiceProperties.Label = ServiceManagementHelper.DecodeFromBase64String(service.HostedServiceProperties.Label);
            return service;
        }

        /// <summary>
        /// Deletes one hosted service by name, without first suspending or deleting its deployments
        /// the way DeleteHostedServiceByLabel does.
        /// </summary>
        public static void DeleteHostedService(string serviceName)
        {
            var context = new OperationContext("Delete hosted service " + serviceName);
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            var service = GetHostedService(serviceName);

            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    // Set inside the scope so that if this call fails, HandleCommunicationError
                    // logs the error under this description.
                    ManagementContext.CurrentActionDescription = "Delete hosted service " + serviceName;
                    try
                    {
                        channel.DeleteHostedService(ManagementContext.SubscriptionId, serviceName);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
        }

        /// <summary>
        /// Removes every hosted service that carries the label. Each service's deployments are
        /// suspended and deleted first, then the service itself. A null result from the label
        /// search returns at once. One channel is shared by all services, with each call in its own
        /// OperationContextScope.
        /// </summary>
        public static void DeleteHostedServiceByLabel(string serviceLabel)
        {
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            var services = GetHostedServicesByLabel(serviceLabel);
            if (services == null)
                return;

            foreach (var service in services)
            {
                try
                {
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        try
                        {
                            var blockingOperationIds = DeleteDeployments(service);

                            var blocking = true;
                            // Waits for every deletion returned by DeleteDeployments. The loop
                            // repeats while any tracked id has an entry in
                            // ManagementContext.Operations whose Completed is false, and ids with
                            // no entry never block. The loop sends no request and has no delay, so
                            // it ends only when that shared list reports completion.
                            while (blocking)
                            {
                                blocking = false;
                                foreach (var trackingId in blockingOperationIds)
                                {
                                    var results = ManagementContext.Operations.Where(response => response.TrackingId == trackingId);
                                    if (results.Count() > 0)
                                    {
                                        // Single assumes at most one entry per tracking id. Two
                                        // entries with the same id throw
                                        // InvalidOperationException, which the catch blocks here
                                        // do not handle.
                                        if (!results.Single().Completed)
                                            blocking = true;
                                    }
                                }
                            }

                            var context = new OperationContext("Delete hosted service " + service.ServiceName);
                            ManagementContext.AddOperationContext(context);
                            channel.DeleteHostedService(ManagementContext.SubscriptionId, service.ServiceName);
                            if (WebOperationContext.Current.IncomingResponse != null)
                            {
                                context.AddWebOperationContext(WebOperationContext.Current);
                            }
                        }
                        catch (CommunicationException ce)
                        {
                            HandleCommunicationError(ce);
                        }
                    }
                }
                catch (TimeoutException)
                {
                }
            }
        }

        /// <summary>
        /// Suspends each deployment, waits until that suspension is marked completed in
        /// ManagementContext.Operations, then deletes the deployment. It returns the tracking ids
        /// of deletions that got a response, for the caller to wait on. A null or empty deployment
        /// list gives an empty list.
        /// </summary>
        public static List<string> DeleteDeployments(HostedService hostedService)
        {
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            var returnOperations = new List<string>();
            if (hostedService.Deployments == null || hostedService.Deployments.Count == 0)
                return returnOperations;

            foreach (Deployment deployment in hostedService.Deployments)
            {
                // Can't just delete, have to stop it first
                UpdateDeploymentStatusInput input = new UpdateDeploymentStatusInput() { Status = "suspended" };
                // Returns null when the status change failed or got no response.
                var blockingOperationId = UpdateDeploymentStatus(deployment.Name, hostedService.ServiceName, input);

                var blocking = true;
                // Same wait as in DeleteHostedServiceByLabel, but for one id. If no entry matches,
                // the loop ends after one pass and the delete goes ahead.
                while (blocking)
                {
                    blocking = false;
                    var results = ManagementContext.Operations.Where(response => response.TrackingId == blockingOperationId);
                    if (results.Count() > 0)
                    {
                        if (!results.Single().Completed)
                            blocking = true;
                    }
                }

                using (new OperationContextScope((IContextChannel)channel))
                {
                    var context = new OperationContext("Delete deployment " + deployment.Name + " on service " + hostedService.ServiceName);
                    ManagementContext.AddOperationContext(context);
                    try
                    {
                        channel.DeleteDeployment(ManagementContext.SubscriptionId, hostedService.ServiceName, deployment.Name);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                            // TrackingId comes from the response attached just above, so an id is
                            // added only when a response was received.
                            returnOperations.Add(context.TrackingId);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }

            return returnOperations;
        }

        /// <summary>
        /// Sends a status change for one deployment, such as Status "suspended", and returns the
        /// context's tracking id. It returns null when the call failed or returned no response.
        /// Timeouts are not caught and reach the caller, and the description reads "Stop" whatever
        /// status is sent.
        /// </summary>
        public static string UpdateDeploymentStatus(string deploymentName, string serviceName, UpdateDeploymentStatusInput input)
        {
            var context = new OperationContext("Stop deployment " + deploymentName);
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            string trackingId = null;
            using (new OperationContextScope((IContextChannel)channel))
            {
                try
                {
                    channel.UpdateDeploymentStatus(ManagementContext.SubscriptionId, serviceName, deploymentName, input);
                    if (WebOperationContext.Current.IncomingResponse != null)
                    {
                        context.AddWebOperationContext(WebOperationContext.Current);
                        trackingId = context.TrackingId;
                    }
                }
                catch (CommunicationException ce)
                {
                    HandleCommunicationError(ce);
                }
            }
            return trackingId;
        }

        /// <summary>
        /// Lists the locations available to the subscription. It returns null on a communication
        /// error or a timeout.
        /// </summary>
        public static LocationList GetLocations()
        {
            var context = new OperationContext("List locations");
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            LocationList locations = null;
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        locations = channel.ListLocations(ManagementContext.SubscriptionId);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            return locations;
        }

        /// <summary>
        /// Queries one asynchronous operation by id. Unlike the other calls it records no context
        /// and catches only TimeoutException, which gives null. A CommunicationException reaches
        /// the caller.
        /// </summary>
        public static Operation GetOperationStatus(string operationId)
        {
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            Operation status = null;
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    status = channel.GetOperationStatus(ManagementContext.SubscriptionId, operationId);
                }
            }
            catch (TimeoutException)
            {
            }
            return status;
        }

        /// <summary>
        /// Replaces any hosted service that has the same label, then creates the new service. The
        /// label is Base64-encoded in place on input, so the caller's object holds the encoded
        /// label afterwards.
        /// </summary>
        public static void CreateHostedService(CreateHostedServiceInput input)
        {
            // Make sure the old one is dead before starting a new one
            DeleteHostedServiceByLabel(input.Label);

            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            var context = new OperationContext(
                "Create hosted service in " + input.Location + " labeled " + input.Label);
            ManagementContext.AddOperationContext(context);

            // Encoding comes after the delete and after the description, because both need the
            // plain label: the label search compares decoded text, and the context reads "labeled"
            // followed by the readable label.
            input.Label = ServiceManagementHelper.EncodeToBase64String(input.Label);

            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        channel.CreateHostedService(input, ManagementContext.SubscriptionId);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
        }

        /// <summary>
        /// Uploads a local file as a blob, creating the container if needed, using the account
        /// given in the arguments rather than ManagementContext. The context is filled in here: on
        /// success it gets Completed, "Succeeded" and Accepted; on any exception it gets the
        /// message and Completed false. On a skip it is left as created.
        /// </summary>
        public static void UploadPackageToBlobFromFile(Uri blobEndpoint, string accountName, string accountKey, string filePath,
            string containerName, string blobName, bool skipIfExists)
        {
            var context = new OperationContext("Upload package to " + accountName + " under " + containerName + "/" + blobName);
            ManagementContext.AddOperationContext(context);
            var client = new CloudBlobClient(blobEndpoint, new StorageCredentialsAccountAndKey(accountName, accountKey));
            try
            {
                CloudBlobContainer container = client.GetContainerReference(containerName.ToLower());
                container.CreateIfNotExist();
                CloudBlob blob = container.GetBlobReference(blobName);

                // Skips only when skipIfExists is set and the blob's properties report a nonzero
                // length. A zero-length blob is uploaded again.
                if (blob.Properties.Length > 0 && skipIfExists)
                    return;

                blob.UploadFile(filePath);
                context.Completed = true;
                context.StatusDescription = "Succeeded";
                context.HttpStatusCode = HttpStatusCode.Accepted;
            }
            catch (Exception ce)
            {
                context.CommunicationExceptionMessage = ce.Message;
                context.Completed = false;
            }
        }

        /// <summary>
        /// Runs cspack.exe to build a service package for one role. Example: role "Web", folder
        /// "bin", DLL "Web.dll" and output "pkg.cspkg" give the arguments "&lt;Dependencies
        /// path&gt;\def.csdef" "/role:Web;bin;Web.dll" "/out:pkg.cspkg".
        /// </summary>
        public static void CreateServicePackage(string serviceDefinitionFilePath, string roleName, string roleBinariesFolder,
            string roleEntryPointDll, string outputLocation)
        {
            // The Dependencies folder is taken from ManagementContext.ExecutionAssemblyLocation,
            // while cspack.exe below is looked up beside the executing assembly. Path.Combine
            // returns serviceDefinitionFilePath unchanged when that path is rooted.
            string depDir = ManagementContext.ExecutionAssemblyLocation + "\\Dependencies\\";
            // The role argument is built as name, binaries folder and entry point DLL joined by ";",
            // and each argument is quoted, so paths may hold spaces. Only the service definition path
            // is resolved under the Dependencies folder.
            string parms = "\"" + Path.Combine(depDir, serviceDefinitionFilePath) + "\" \"/role:" + roleName + ";" + roleBinariesFolder +
                ";" + roleEntryPointDll + "\" \"/out:" + outputLocation + "\"";
            // The tool runs through ProcessStarter. This method does not check an exit code or
            // whether the output file was written.
            ProcessStarter.RunSilentProcess(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cspack.exe"), parms);
        }

        /// <summary>
        /// Uploads the management certificate itself to the named service, exported as PFX with its
        /// private key password. input.Data is overwritten with the Base64 of that export,
        /// replacing whatever the caller set. Export throws if the private key cannot be exported,
        /// and that happens before any context is recorded.
        /// </summary>
        public static void AddCertificateToService(CertificateFile input, string serviceName)
        {
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            byte[] data = ManagementContext.certificate.Export(X509ContentType.Pfx, ManagementContext.CertificatePrivateKeyPassword);
            input.Data = Convert.ToBase64String(data);

            var context = new OperationContext("Add certificate to " + serviceName);
            ManagementContext.AddOperationContext(context);

            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        channel.AddCertificates(ManagementContext.SubscriptionId, serviceName, input);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
        }

        /// <summary>
        /// Creates or updates the deployment in the given slot and returns its tracking id for
        /// waiting, or null. Label and Configuration are Base64-encoded in place on input, so the
        /// caller's object is left encoded. The description is built first, so it shows the plain
        /// label.
        /// </summary>
        public static string CreateDeployment(CreateDeploymentInput input, string serviceName, string deploymentSlot)
        {
            var context = new OperationContext("Create " + deploymentSlot + " deployment for " + input.Label);
            ManagementContext.AddOperationContext(context);
            var channel = CreateServiceManagementChannel("WindowsAzureEndPoint", ManagementContext.certificate);
            input.Label = ServiceManagementHelper.EncodeToBase64String(input.Label);
            input.Configuration = ServiceManagementHelper.EncodeToBase64String(input.Configuration);
            string trackingId = null;

            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    try
                    {
                        channel.CreateOrUpdateDeployment(ManagementContext.SubscriptionId, serviceName, deploymentSlot, input);
                        if (WebOperationContext.Current.IncomingResponse != null)
                        {
                            context.AddWebOperationContext(WebOperationContext.Current);
                            trackingId = context.TrackingId;
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        HandleCommunicationError(ce);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            return trackingId;
        }

        /// <summary>
        /// Records a failed call as a new OperationContext, separate from the one the caller added.
        /// It holds either the raw exception message or the service's HTTP status and error
        /// message. Its description is ManagementContext.CurrentActionDescription, which in this
        /// class only DeleteHostedService sets, so other failures carry the last description set.
        /// </summary>
        private static void HandleCommunicationError(CommunicationException ce)
        {
            var context = new OperationContext(ManagementContext.CurrentActionDescription);
            ServiceManagementError detail;
            HttpStatusCode httpStatus;
            string requestId;
            // detail is null when no service error can be read from the exception. In that case
            // only the message is kept, and the status code is left unset.
            ServiceManagementHelper.TryGetExceptionDetails(ce, out detail, out httpStatus, out requestId);

            // If the detail wasn't found (null), just display the original message.
            if (detail == null)
            {
                context.CommunicationExceptionMessage = string.Format(ce.Message);
            }
            else
            {
                context.HttpStatusCode = httpStatus;
                context.ErrorMessage = detail.Message;
            }
            ManagementContext.AddOperationContext(context);
        }
    }
}
