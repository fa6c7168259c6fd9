/*
 * Prepares the cloud side before any deployment. It creates the shared queues and uploads one
 * service package per VM size to blob storage. It then creates a hosted service and a matching
 * queue for each location in Locations, and finally adds a certificate to each new service. All
 * settings come from ManagementContext, so the storage account, access key and package fields
 * there must be set before Execute runs.
 */
using System.Collections.Generic;
using System.ServiceModel;
using GARVARO.Framework;
using Microsoft.Samples.WindowsAzure.ServiceManagement;
using System.IO;
using System;

namespace GARVARO.Framework
{
    public class SetupCloudTopologyAction : IAction
    {
        public LocationList Locations;

        public SetupCloudTopologyAction()
        {
            // Empty by default; with no locations, Execute still creates the queues and uploads
            // the packages but creates no hosted services.
            this.Locations = new LocationList();
        }

        public void Execute()
        {
            // Only the registration, notification and report queues are created here, not the task
            // queue.
            CloudServiceManager.SetupQueue(ManagementContext.RegistrationQueueName);
            CloudServiceManager.SetupQueue(ManagementContext.NotificationQueueName);
            CloudServiceManager.SetupQueue(ManagementContext.ReportQueueName);

            // Upload all package sizes to Blob Storage
            string packageFileNameExtraSmall = ManagementContext.PackageFileName.Replace(".cspkg", "ExtraSmall.cspkg");
            string packageFileNameSmall = ManagementContext.PackageFileName.Replace(".cspkg", "Small.cspkg");
            string packageFileNameMedium = ManagementContext.PackageFileName.Replace(".cspkg", "Medium.cspkg");
            string packageFileNameLarge = ManagementContext.PackageFileName.Replace(".cspkg", "Large.cspkg");
            string packageFileNameExtraLarge = ManagementContext.PackageFileName.Replace(".cspkg", "ExtraLarge.cspkg");
            // Joined with a backslash; the five files must already exist in this folder under the
            // derived names.
            string packageFileFolder = ManagementContext.ExecutionAssemblyLocation + "\\" + ManagementContext.PackageFileFolder;

            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName, ManagementContext.AccessKey, Path.Combine(packageFileFolder, packageFileNameExtraSmall), ManagementContext.PackageContainerName, packageFileNameExtraSmall, true);
            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName, ManagementContext.AccessKey, Path.Combine(packageFileFolder, packageFileNameSmall), ManagementContext.PackageContainerName, packageFileNameSmall, true);
            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName, ManagementContext.AccessKey, Path.Combine(packageFileFolder, packageFileNameMedium), ManagementContext.PackageContainerName, packageFileNameMedium, true);
            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName, ManagementContext.AccessKey, Path.Combine(packageFileFolder, packageFileNameLarge), ManagementContext.PackageContainerName, packageFileNameLarge, true);
            CloudServiceManager.UploadPackageToBlobFromFile(new Uri(ManagementContext.BlobEndpointUri), ManagementContext.StorageAccountName, ManagementContext.AccessKey, Path.Combine(packageFileFolder, packageFileNameExtraLarge), ManagementContext.PackageContainerName, packageFileNameExtraLarge, true);            

            List<string> hostedServiceNames = new List<string>();
            foreach (Location location in this.Locations)
            {
                // The returned service name is reused as the name of that location's queue.
                string hostedServiceName = ScenarioManager.CreateHostedServiceByRegionName(location.Name);
                hostedServiceNames.Add(hostedServiceName);

                // Setup the queue on each deployment location
                CloudServiceManager.SetupQueue(hostedServiceName);
            }

            // Add certificates to each hosted service
            foreach (string hostedServiceName in hostedServiceNames)
            {
                // Certificates are added in a second pass, only after every location's service and
                // queue have been created.
                ScenarioManager.AddCertificateToService(hostedServiceName);
            }
        }
    }
}
