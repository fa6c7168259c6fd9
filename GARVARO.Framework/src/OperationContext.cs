/*
 * Records one remote operation: a fresh Guid, a completion flag, a description, and details of the
 * HTTP response. The description constructor leaves the response fields empty, and
 * AddWebOperationContext fills them in later. The other constructor reads them at once from
 * WebOperationContext.Current and takes its description from
 * ManagementContext.CurrentActionDescription. The properties are plain read/write wrappers over
 * the fields.
 */
using System;
using System.Net;
using System.ServiceModel.Web;

namespace GARVARO.Framework
{
    public class OperationContext
    {
        /// <summary>
        /// Each constructor calls Guid.NewGuid, so two contexts get distinct ids unless a caller
        /// overwrites one through the setter.
        /// </summary>
        private Guid operationId;
        private bool completed;
        private string status;
        private string trackingId;
        /// <summary>
        /// Nullable because a context built from a description alone has no response to report; it
        /// stays null until AddWebOperationContext runs.
        /// </summary>
        private HttpStatusCode? httpStatusCode;
        private string statusDescription;
        private string communicationExceptionMessage;
        private string errorMessage;
        private string operationDescription;

        /// <summary>
        /// Tracking id, status code, status description and both error messages stay null here, and
        /// neither constructor sets Status.
        /// </summary>
        public OperationContext(string description)
        {
            // Unique Id constructed for each operation.
            OperationId = Guid.NewGuid();
            Completed = false;

            OperationDescription = description;
        }

        /// <summary>
        /// WebOperationContext.Current and its IncomingResponse must be non-null when this runs,
        /// because the property chain is not checked and would throw NullReferenceException.
        /// </summary>
        public OperationContext(WebOperationContext operationContext)
        {
            // Unique Id constructed for each operation.
            OperationId = Guid.NewGuid();
            Completed = false;

            // The Headers indexer returns null when the response lacks this header, so TrackingId
            // can be null even when a status code is present.
            TrackingId = WebOperationContext.Current.IncomingResponse.Headers["x-ms-request-id"];
            HttpStatusCode = WebOperationContext.Current.IncomingResponse.StatusCode;
            StatusDescription = WebOperationContext.Current.IncomingResponse.StatusDescription;

            CommunicationExceptionMessage = null;
            ErrorMessage = null;
            OperationDescription = ManagementContext.CurrentActionDescription;
        }

        /// <summary>
        /// Each call overwrites only the three response fields and leaves description, error
        /// messages and Completed as they were; it has the same WebOperationContext.Current
        /// precondition as the response constructor.
        /// </summary>
        public void AddWebOperationContext(WebOperationContext operationContext)
        {
            TrackingId = WebOperationContext.Current.IncomingResponse.Headers["x-ms-request-id"];
            HttpStatusCode = WebOperationContext.Current.IncomingResponse.StatusCode;
            StatusDescription = WebOperationContext.Current.IncomingResponse.StatusDescription;
        }

        public Guid OperationId
        {
            get
            {
                return this.operationId;
            }
            set
            {
                this.operationId = value;
            }
        }

        public bool Completed
        {
            get
            {
                return this.completed;
            }
            set
            {
                this.completed = value;
            }
        }

        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }

        public string TrackingId
        {
            get
            {
                return this.trackingId;
            }
            set
            {
                this.trackingId = value;
            }
        }

        public HttpStatusCode? HttpStatusCode
        {
            get
            {
                return this.httpStatusCode;
            }
            set
            {
                this.httpStatusCode = value;
            }
        }

        public string StatusDescription
        {
            get
            {
                return this.statusDescription;
            }
            set
            {
                this.statusDescription = value;
            }
        }

        public string CommunicationExceptionMessage
        {
            get
            {
                return this.communicationExceptionMessage;
            }
            set
            {
                this.communicationExceptionMessage = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.errorMessage = value;
            }
        }

        public string OperationDescription
        {
            get
            {
                return this.operationDescription;
            }
            set
            {
                this.operationDescription = value;
            }
        }
    }
}
