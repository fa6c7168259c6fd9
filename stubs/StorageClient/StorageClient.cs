// Stand-in for the old storage client library (Microsoft.WindowsAzure.StorageClient), which NuGet
// no longer serves. It keeps the members that GARVARO calls and hands the work on to the served
// WindowsAzure.Storage library.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.StorageClient;

namespace Microsoft.WindowsAzure
{
    public class StorageCredentialsAccountAndKey
    {
        internal readonly Storage.Auth.StorageCredentials Inner;

        public StorageCredentialsAccountAndKey(string accountName, string key)
        {
            Inner = new Storage.Auth.StorageCredentials(accountName, key);
        }
    }

    public class CloudStorageAccount
    {
        private static Action<string, Action<string>> publisher;
        private readonly Storage.CloudStorageAccount inner;

        private CloudStorageAccount(Storage.CloudStorageAccount inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// The publisher is asked for a setting's value by name, and answers through the setter.
        /// </summary>
        public static void SetConfigurationSettingPublisher(Action<string, Action<string>> configurationSettingPublisher)
        {
            publisher = configurationSettingPublisher;
        }

        /// <summary>
        /// When no publisher has been set, this stub fails with a NullReferenceException. The old
        /// library throws InvalidOperationException, asking for SetConfigurationSettingPublisher to
        /// be called first.
        /// </summary>
        public static CloudStorageAccount FromConfigurationSetting(string settingName)
        {
            string connectionString = null;
            publisher(settingName, value => connectionString = value);
            return new CloudStorageAccount(Storage.CloudStorageAccount.Parse(connectionString));
        }

        public CloudQueueClient CreateCloudQueueClient()
        {
            return new CloudQueueClient(inner.CreateCloudQueueClient());
        }
    }
}

namespace Microsoft.WindowsAzure.StorageClient
{
    public class StorageExtendedErrorInformation
    {
        public string ErrorCode { get; internal set; }
    }

    /// <summary>
    /// Only an error code is carried. It is taken from the response's extended error information
    /// when there is one, and from the request result otherwise. The old library's exception also
    /// held a status code, an error code enum, and the extended message and details.
    /// </summary>
    public class StorageClientException : Exception
    {
        public StorageClientException(Storage.StorageException inner) : base(inner.Message, inner)
        {
            var information = inner.RequestInformation;
            ExtendedErrorInformation = new StorageExtendedErrorInformation
            {
                ErrorCode = information.ExtendedErrorInformation?.ErrorCode ?? information.ErrorCode
            };
        }

        public StorageExtendedErrorInformation ExtendedErrorInformation { get; private set; }

        /// <summary>
        /// Runs one service call, turning the served library's StorageException into this one.
        /// </summary>
        internal static T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Storage.StorageException e)
            {
                throw new StorageClientException(e);
            }
        }

        internal static void Call(Action call)
        {
            Call(() => { call(); return true; });
        }

        /// <summary>
        /// Runs a delete. Under Mono a DELETE that the service carried out is now and then reported
        /// as a transport error and sent again, and the second try finds nothing: the first did it.
        /// </summary>
        internal static void Delete(Action<Storage.OperationContext> delete)
        {
            // Unlike the old library, a 404 is swallowed here only when the context shows more
            // than one request was sent. A 404 on the first and only try is still thrown as a
            // StorageClientException.
            var context = new Storage.OperationContext();
            try
            {
                Call(() => delete(context));
            }
            catch (StorageClientException e) when (context.RequestResults.Count > 1
                && ((Storage.StorageException)e.InnerException).RequestInformation.HttpStatusCode == 404)
            {
            }
        }
    }

    public class CloudQueueClient
    {
        private readonly Storage.Queue.CloudQueueClient inner;

        internal CloudQueueClient(Storage.Queue.CloudQueueClient inner)
        {
            this.inner = inner;
        }

        public CloudQueueClient(string baseAddress, StorageCredentialsAccountAndKey credentials)
            : this(new Uri(baseAddress), credentials)
        {
        }

        public CloudQueueClient(Uri baseAddress, StorageCredentialsAccountAndKey credentials)
            : this(new Storage.Queue.CloudQueueClient(baseAddress, credentials.Inner))
        {
        }

        public CloudQueue GetQueueReference(string queueName)
        {
            return new CloudQueue(inner.GetQueueReference(queueName));
        }
    }

    public class CloudQueue
    {
        private readonly Storage.Queue.CloudQueue inner;

        internal CloudQueue(Storage.Queue.CloudQueue inner)
        {
            this.inner = inner;
        }

        public bool Exists()
        {
            return StorageClientException.Call(() => inner.Exists());
        }

        public void Create()
        {
            StorageClientException.Call(() => inner.Create());
        }

        public void Delete()
        {
            StorageClientException.Delete(context => inner.Delete(null, context));
        }

        public void AddMessage(CloudQueueMessage message)
        {
            StorageClientException.Call(() => inner.AddMessage(message.Inner));
        }

        /// <summary>
        /// Reads up to numberOfMessages without taking them off the queue.
        /// </summary>
        public IEnumerable<CloudQueueMessage> PeekMessages(int numberOfMessages)
        {
            return StorageClientException.Call(() => inner.PeekMessages(numberOfMessages)
                .Select(m => new CloudQueueMessage(m)).ToList());
        }

        /// <summary>
        /// Takes the next message for a while; null when the queue is empty.
        /// </summary>
        public CloudQueueMessage GetMessage()
        {
            var message = StorageClientException.Call(() => inner.GetMessage());
            return message == null ? null : new CloudQueueMessage(message);
        }

        public void DeleteMessage(CloudQueueMessage message)
        {
            StorageClientException.Delete(context => inner.DeleteMessage(message.Inner, null, context));
        }
    }

    public class CloudQueueMessage
    {
        internal readonly Storage.Queue.CloudQueueMessage Inner;

        internal CloudQueueMessage(Storage.Queue.CloudQueueMessage inner)
        {
            Inner = inner;
        }

        public CloudQueueMessage(string content) : this(new Storage.Queue.CloudQueueMessage(content))
        {
        }

        public string AsString
        {
            get { return Inner.AsString; }
        }
    }

    public class CloudBlobClient
    {
        private readonly Storage.Blob.CloudBlobClient inner;

        public CloudBlobClient(string baseAddress, StorageCredentialsAccountAndKey credentials)
            : this(new Uri(baseAddress), credentials)
        {
        }

        public CloudBlobClient(Uri baseAddress, StorageCredentialsAccountAndKey credentials)
        {
            inner = new Storage.Blob.CloudBlobClient(baseAddress, credentials.Inner);
        }

        public CloudBlobContainer GetContainerReference(string containerAddress)
        {
            return new CloudBlobContainer(inner.GetContainerReference(containerAddress));
        }
    }

    public interface IListBlobItem
    {
        Uri Uri { get; }
    }

    public class CloudBlobContainer
    {
        private readonly Storage.Blob.CloudBlobContainer inner;

        internal CloudBlobContainer(Storage.Blob.CloudBlobContainer inner)
        {
            this.inner = inner;
        }

        public bool CreateIfNotExist()
        {
            return StorageClientException.Call(() => inner.CreateIfNotExists());
        }

        public CloudBlob GetBlobReference(string blobAddress)
        {
            return new CloudBlob(inner.GetBlockBlobReference(blobAddress));
        }

        /// <summary>
        /// Lists the container's top level; a folder there is listed as null.
        /// </summary>
        public IEnumerable<IListBlobItem> ListBlobs()
        {
            return StorageClientException.Call(() => inner.ListBlobs()
                .Select(item => item is Storage.Blob.CloudBlockBlob blob ? new CloudBlob(blob) : null).ToList());
        }
    }

    public class BlobProperties
    {
        private readonly Storage.Blob.BlobProperties inner;

        internal BlobProperties(Storage.Blob.BlobProperties inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// The blob's size in bytes, as last listed or fetched; 0 on a reference never fetched.
        /// </summary>
        public long Length
        {
            get { return Math.Max(0, inner.Length); }
        }
    }

    public class CloudBlob : IListBlobItem
    {
        private readonly Storage.Blob.CloudBlockBlob inner;

        internal CloudBlob(Storage.Blob.CloudBlockBlob inner)
        {
            this.inner = inner;
        }

        public Uri Uri
        {
            get { return inner.Uri; }
        }

        public BlobProperties Properties
        {
            get { return new BlobProperties(inner.Properties); }
        }

        public void UploadFile(string fileName)
        {
            StorageClientException.Call(() => inner.UploadFromFile(fileName));
        }
    }
}
