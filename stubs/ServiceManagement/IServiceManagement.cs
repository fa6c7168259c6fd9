// Stand-in for the client library of the cloud's management REST API, written from GARVARO's calls:
// the WCF REST contract with the API's paths, and the message inspector that adds the API version.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace Microsoft.Samples.WindowsAzure.ServiceManagement
{
    /// <summary>
    /// Each call is declared here as one synchronous operation. The library's contract instead
    /// declares Begin and End pairs marked with AsyncPattern.
    /// </summary>
    [ServiceContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public interface IServiceManagement
    {
        [OperationContract]
        [WebGet(UriTemplate = "{subscriptionId}/services/hostedservices")]
        HostedServiceList ListHostedServices(string subscriptionId);

        [OperationContract]
        [WebGet(UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}")]
        HostedService GetHostedService(string subscriptionId, string serviceName);

        [OperationContract]
        [WebGet(UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}?embed-detail={embedDetail}")]
        HostedService GetHostedServiceWithDetails(string subscriptionId, string serviceName, bool embedDetail);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "{subscriptionId}/services/hostedservices")]
        void CreateHostedService(CreateHostedServiceInput input, string subscriptionId);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}")]
        void DeleteHostedService(string subscriptionId, string serviceName);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}/deploymentslots/{deploymentSlot}")]
        void CreateOrUpdateDeployment(string subscriptionId, string serviceName, string deploymentSlot, CreateDeploymentInput input);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}/deployments/{deploymentName}/?comp=status")]
        void UpdateDeploymentStatus(string subscriptionId, string serviceName, string deploymentName, UpdateDeploymentStatusInput input);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}/deployments/{deploymentName}")]
        void DeleteDeployment(string subscriptionId, string serviceName, string deploymentName);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "{subscriptionId}/services/hostedservices/{serviceName}/certificates")]
        void AddCertificates(string subscriptionId, string serviceName, CertificateFile input);

        [OperationContract]
        [WebGet(UriTemplate = "{subscriptionId}/locations")]
        LocationList ListLocations(string subscriptionId);

        [OperationContract]
        [WebGet(UriTemplate = "{subscriptionId}/operatingsystems")]
        OperatingSystemList ListOperatingSystems(string subscriptionId);

        [OperationContract]
        [WebGet(UriTemplate = "{subscriptionId}/operations/{operationTrackingId}")]
        Operation GetOperationStatus(string subscriptionId, string operationTrackingId);
    }

    /// <summary>
    /// Adds the API version header to every request, and sends DELETE without a body.
    /// </summary>
    public class ClientOutputMessageInspector : IClientMessageInspector, IEndpointBehavior
    {
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            object value;
            var property = request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out value)
                ? (HttpRequestMessageProperty)value : new HttpRequestMessageProperty();
            property.Headers.Add(ServiceManagementHelper.VersionHeaderName, ServiceManagementHelper.VersionHeaderContent);
            property.SuppressEntityBody = property.Method == "DELETE";
            request.Properties[HttpRequestMessageProperty.Name] = property;
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
