// Stand-in helpers of the management REST API's client library, written from GARVARO's calls.
using System;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace Microsoft.Samples.WindowsAzure.ServiceManagement
{
    public static class ServiceManagementHelper
    {
        public const string ServiceManagementNS = "http://schemas.microsoft.com/windowsazure";
        public const string VersionHeaderName = "x-ms-version";
        public const string VersionHeaderContent = "2010-10-28";
        public const string RequestIdHeaderName = "x-ms-request-id";

        /// <summary>
        /// Reads the HTTP status, the request id and the error body of a failed call from the first
        /// web response found in the exception or its inner exceptions. True when the body held an
        /// error.
        /// </summary>
        public static bool TryGetExceptionDetails(CommunicationException exception, out ServiceManagementError errorDetails,
            out HttpStatusCode httpStatusCode, out string operationId)
        {
            errorDetails = null;
            httpStatusCode = 0;
            operationId = null;
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                var response = (e as WebException)?.Response as HttpWebResponse;
                if (response == null)
                    continue;

                httpStatusCode = response.StatusCode;
                operationId = response.Headers[RequestIdHeaderName];
                try
                {
                    using (var body = response.GetResponseStream())
                    {
                        errorDetails = (ServiceManagementError)new DataContractSerializer(typeof(ServiceManagementError)).ReadObject(body);
                    }
                }
                catch (SerializationException)
                {
                }
                catch (XmlException)
                {
                }
                break;
            }
            return errorDetails != null;
        }

        public static string EncodeToBase64String(string original)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(original));
        }

        public static string DecodeFromBase64String(string original)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(original));
        }
    }
}
