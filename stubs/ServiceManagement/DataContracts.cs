// Stand-in data contracts of the management REST API, with the XML names that the API documents.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.Samples.WindowsAzure.ServiceManagement
{
    [DataContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class HostedService
    {
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public Uri Url { get; set; }

        [DataMember(Order = 2)]
        public string ServiceName { get; set; }

        [DataMember(Order = 3, EmitDefaultValue = false)]
        public HostedServiceProperties HostedServiceProperties { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public DeploymentList Deployments { get; set; }
    }

    [CollectionDataContract(Name = "HostedServices", ItemName = "HostedService", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class HostedServiceList : List<HostedService>
    {
    }

    [DataContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class HostedServiceProperties
    {
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string Location { get; set; }

        [DataMember(Order = 3)]
        public string Label { get; set; }
    }

    /// <summary>
    /// Only seven elements of a deployment are kept here. The library's class also reads others,
    /// such as the role instances and the upgrade status, and this stub's serializer skips them in
    /// a response.
    /// </summary>
    [DataContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class Deployment
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public string DeploymentSlot { get; set; }

        [DataMember(Order = 3)]
        public string PrivateID { get; set; }

        [DataMember(Order = 4)]
        public string Status { get; set; }

        [DataMember(Order = 5)]
        public string Label { get; set; }

        [DataMember(Order = 6, EmitDefaultValue = false)]
        public Uri Url { get; set; }

        [DataMember(Order = 7)]
        public string Configuration { get; set; }
    }

    [CollectionDataContract(Name = "Deployments", ItemName = "Deployment", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class DeploymentList : List<Deployment>
    {
    }

    [DataContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class Location
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }
    }

    [CollectionDataContract(Name = "Locations", ItemName = "Location", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class LocationList : List<Location>
    {
    }

    [DataContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class OperatingSystem
    {
        [DataMember(Order = 1)]
        public string Version { get; set; }

        [DataMember(Order = 2)]
        public string Label { get; set; }

        [DataMember(Order = 3)]
        public bool IsDefault { get; set; }

        [DataMember(Order = 4)]
        public bool IsActive { get; set; }
    }

    [CollectionDataContract(Name = "OperatingSystems", ItemName = "OperatingSystem", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class OperatingSystemList : List<OperatingSystem>
    {
    }

    /// <summary>
    /// An asynchronous request's state: InProgress, Succeeded or Failed.
    /// </summary>
    [DataContract(Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class Operation
    {
        [DataMember(Name = "ID", Order = 1)]
        public string OperationTrackingId { get; set; }

        [DataMember(Order = 2)]
        public string Status { get; set; }

        [DataMember(Order = 3)]
        public int HttpStatusCode { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public ServiceManagementError Error { get; set; }
    }

    [DataContract(Name = "CreateHostedService", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class CreateHostedServiceInput
    {
        [DataMember(Order = 1)]
        public string ServiceName { get; set; }

        [DataMember(Order = 2)]
        public string Label { get; set; }

        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Order = 4, EmitDefaultValue = false)]
        public string Location { get; set; }
    }

    [DataContract(Name = "CreateDeployment", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class CreateDeploymentInput
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public Uri PackageUrl { get; set; }

        [DataMember(Order = 3)]
        public string Label { get; set; }

        [DataMember(Order = 4)]
        public string Configuration { get; set; }

        [DataMember(Order = 5)]
        public bool StartDeployment { get; set; }
    }

    [DataContract(Name = "UpdateDeploymentStatus", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class UpdateDeploymentStatusInput
    {
        [DataMember(Order = 1)]
        public string Status { get; set; }
    }

    [DataContract(Name = "CertificateFile", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class CertificateFile
    {
        [DataMember(Order = 1)]
        public string Data { get; set; }

        [DataMember(Order = 2)]
        public string CertificateFormat { get; set; }

        [DataMember(Order = 3)]
        public string Password { get; set; }
    }

    [DataContract(Name = "Error", Namespace = ServiceManagementHelper.ServiceManagementNS)]
    public class ServiceManagementError
    {
        [DataMember(Order = 1)]
        public string Code { get; set; }

        [DataMember(Order = 2)]
        public string Message { get; set; }
    }
}
