/*
 * Holds process-wide settings and state as static members: storage account details, certificate
 * data, package locations, quotas, the active scenario and the list of tracked operations. A
 * reader-writer lock guards the operation list. Readers bracket their access with LockOperations
 * and UnLockOperations, and AddOperationContext takes the write lock. UpdateOperationContext finds
 * an entry under a read lock and then copies the new values into it. OperationAdded and
 * OperationUpdated let other code react to these changes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.Samples.WindowsAzure.ServiceManagement;
using GARVARO.Data;

namespace GARVARO.Framework
{
    /// <summary>
    /// Stores management context for both ui and executing thread
    /// </summary>
    public static class ManagementContext
    {
        public static string QueueEndpointUri
        {
            get { return "http://" + ManagementContext.StorageAccountName + ".queue.core.windows.net/"; }
        }

        public static string BlobEndpointUri
        {
            get { return "http://" + ManagementContext.StorageAccountName + ".blob.core.windows.net/"; }
        }

        public static string TableEndpointUri
        {
            get { return "http://" + ManagementContext.StorageAccountName + ".table.core.windows.net/"; }
        }

        /// <summary>
        /// Locks the operation list
        /// </summary>
        public static void LockOperations()
        {
            // Takes a read lock on the list, which AddOperationContext waits on, so every lock must
            // be followed by an unlock on the same thread. Readers don't wait on each other.
            OperationsLock.EnterReadLock();
            // The flag only records that a reader holds the list; the lock does the actual
            // guarding.
            LockOperationList = true;
        }

        /// <summary>
        /// Unlocks the operation list
        /// </summary>
        public static void UnLockOperations()
        {
            LockOperationList = false;
            OperationsLock.ExitReadLock();
        }

        public static bool Online
        {
            get
            {
                try
                {
                    // Any exception from the DNS lookup, not only a network failure, makes this
                    // report false, and each read does a fresh lookup.
                    IPHostEntry hostEntry = Dns.GetHostEntry("www.microsoft.com");
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        // Event for when a new operation is added
        public delegate void OperationAddedHandler(OperationContext operationContext);
        public static event OperationAddedHandler OperationAdded;

        public static void AddOperationContext(OperationContext operationContext)
        {
            // Waits until the list is unlocked.
            OperationsLock.EnterWriteLock();
            Operations.Add(operationContext);
            OperationsLock.ExitWriteLock();
            // The event fires after the write lock is released, so handlers can take the read lock
            // themselves.
            if (OperationAdded != null)
                OperationAdded(operationContext);
        }

        // Event for when an operation is updated
        public delegate void OperationUpdatedHandler(OperationContext operationContext);
        public static event OperationUpdatedHandler OperationUpdated;

        public static void UpdateOperationContext(OperationContext operationContext)
        {
            OperationContext operationResponse;

            OperationsLock.EnterReadLock();
            try
            {
                // First throws InvalidOperationException when no entry has this OperationId,
                // before any field is copied; the finally block still releases the lock.
                operationResponse = Operations.Where(o => o.OperationId == operationContext.OperationId).First();
            }
            finally
            {
                OperationsLock.ExitReadLock();
            }
            // Values are copied into the stored entry rather than replacing it, so references to
            // that entry held elsewhere see the new values; OperationId keeps its value.
            operationResponse.OperationDescription = operationContext.OperationDescription;
            operationResponse.CommunicationExceptionMessage = operationContext.CommunicationExceptionMessage;
            operationResponse.Completed = operationContext.Completed;
            operationResponse.ErrorMessage = operationContext.ErrorMessage;
            operationResponse.HttpStatusCode = operationContext.HttpStatusCode;
            operationResponse.Status = operationContext.Status;
            operationResponse.StatusDescription = operationContext.StatusDescription;
            operationResponse.TrackingId = operationContext.TrackingId;
            // Handlers get the stored entry, not the object passed in.
            if (OperationUpdated != null)
                OperationUpdated(operationResponse);
        }

        public static string SubscriptionId;

        /// <summary>
        /// Outside this class it should be read only between LockOperations and UnLockOperations,
        /// and added to only through AddOperationContext.
        /// </summary>
        public static List<OperationContext> Operations = new List<OperationContext>();
        public static bool LockOperationList = false;
        private static readonly ReaderWriterLockSlim OperationsLock = new ReaderWriterLockSlim();

        public static int AccountQuotaHostedServices;
        public static int AccountQuotaCores;
        public static int AccountQuotaStorage;

        public static string CertificateThumbprint;
        public static X509Certificate2 certificate;

        public static string StorageAccountName;
        public static string AccessKey;
        public static string WorkerConfig;
        public static string WorkerConfigFile;
        public static string CertificatePrivateKeyPassword;

        public static string CurrentActionDescription;

        public static string PackageContainerName;
        public static string PackageBlobName;
        public static string PackageFileName;
        public static string PackageFileFolder;
        public static string OutputContainerName;
        public static string ExecutionAssemblyLocation;
        public static string PiCalculatorBinariesLocation;

        public static LocationList Locations;
        public static HostedServiceList HostedServices;
        public static DateTime HostedServicesLastRefresh;

        public static Scenario ActiveScenario;

        /// <summary>
        /// Fixed queue names; SetupCloudTopologyAction creates the registration, report and
        /// notification queues.
        /// </summary>
        public const string RegistrationQueueName = "registration";
        public const string TaskQueueName = "task";
        public const string ReportQueueName = "report";
        public const string NotificationQueueName = "notification";
    }
}
