using GARVARO.SilverlightClient.PlatformServices;
using Microsoft.Maps.MapControl;
using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace GARVARO.SilverlightClient.PlatformServices
{
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [KnownTypeAttribute(typeof(GeocodeRequest))]
    [KnownTypeAttribute(typeof(ReverseGeocodeRequest))]
    [DataContractAttribute(Name = "RequestBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class RequestBase : Object, INotifyPropertyChanged
    {
        private Microsoft.Maps.MapControl.Credentials CredentialsField;

        private string CultureField;

        private ExecutionOptions ExecutionOptionsField;

        private UserProfile UserProfileField;

        [DataMemberAttribute()]
        public Microsoft.Maps.MapControl.Credentials Credentials
        {
            get
            {
                return this.CredentialsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CredentialsField, value) != true))
                {
                    this.CredentialsField = value;
                    this.RaisePropertyChanged("Credentials");
                }
            }
        }

        [DataMemberAttribute()]
        public string Culture
        {
            get
            {
                return this.CultureField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CultureField, value) != true))
                {
                    this.CultureField = value;
                    this.RaisePropertyChanged("Culture");
                }
            }
        }

        [DataMemberAttribute()]
        public ExecutionOptions ExecutionOptions
        {
            get
            {
                return this.ExecutionOptionsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ExecutionOptionsField, value) != true))
                {
                    this.ExecutionOptionsField = value;
                    this.RaisePropertyChanged("ExecutionOptions");
                }
            }
        }

        [DataMemberAttribute()]
        public UserProfile UserProfile
        {
            get
            {
                return this.UserProfileField;
            }
            set
            {
                if ((object.ReferenceEquals(this.UserProfileField, value) != true))
                {
                    this.UserProfileField = value;
                    this.RaisePropertyChanged("UserProfile");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "ExecutionOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ExecutionOptions : Object, INotifyPropertyChanged
    {
        private Boolean SuppressFaultsField;

        [DataMemberAttribute()]
        public Boolean SuppressFaults
        {
            get
            {
                return this.SuppressFaultsField;
            }
            set
            {
                if ((this.SuppressFaultsField.Equals(value) != true))
                {
                    this.SuppressFaultsField = value;
                    this.RaisePropertyChanged("SuppressFaults");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "GeocodeRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class GeocodeRequest : RequestBase
    {
        private GeocodeOptions OptionsField;

        [DataMemberAttribute()]
        public GeocodeOptions Options
        {
            get
            {
                return this.OptionsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.OptionsField, value) != true))
                {
                    this.OptionsField = value;
                    this.RaisePropertyChanged("Options");
                }
            }
        }

        private string QueryField;

        [DataMemberAttribute()]
        public string Query
        {
            get
            {
                return this.QueryField;
            }
            set
            {
                if ((object.ReferenceEquals(this.QueryField, value) != true))
                {
                    this.QueryField = value;
                    this.RaisePropertyChanged("Query");
                }
            }
        }

    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "ReverseGeocodeRequest", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class ReverseGeocodeRequest : RequestBase
    {
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "GeocodeOptions", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class GeocodeOptions : Object, INotifyPropertyChanged
    {
        private ObservableCollection<FilterBase> FiltersField;

        [DataMemberAttribute()]
        public ObservableCollection<FilterBase> Filters
        {
            get
            {
                return this.FiltersField;
            }
            set
            {
                if ((object.ReferenceEquals(this.FiltersField, value) != true))
                {
                    this.FiltersField = value;
                    this.RaisePropertyChanged("Filters");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [KnownTypeAttribute(typeof(ConfidenceFilter))]
    [DataContractAttribute(Name = "FilterBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class FilterBase : Object, INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "ConfidenceFilter", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ConfidenceFilter : FilterBase
    {
        private Confidence MinimumConfidenceField;

        [DataMemberAttribute()]
        public Confidence MinimumConfidence
        {
            get
            {
                return this.MinimumConfidenceField;
            }
            set
            {
                if ((this.MinimumConfidenceField.Equals(value) != true))
                {
                    this.MinimumConfidenceField = value;
                    this.RaisePropertyChanged("MinimumConfidence");
                }
            }
        }

    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name = "Confidence", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public enum Confidence : int
    {
        [EnumMemberAttribute()]
        High = 0,

        [EnumMemberAttribute()]
        Medium = 1,

        [EnumMemberAttribute()]
        Low = 2,
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "UserProfile", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class UserProfile : Object
    {
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [KnownTypeAttribute(typeof(GeocodeResponse))]
    [DataContractAttribute(Name = "ResponseBase", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseBase : Object, INotifyPropertyChanged
    {
        private ResponseSummary ResponseSummaryField;

        [DataMemberAttribute()]
        public ResponseSummary ResponseSummary
        {
            get
            {
                return this.ResponseSummaryField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ResponseSummaryField, value) != true))
                {
                    this.ResponseSummaryField = value;
                    this.RaisePropertyChanged("ResponseSummary");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "GeocodeResponse", Namespace = "http://dev.virtualearth.net/webservices/v1/geocode")]
    public class GeocodeResponse : ResponseBase
    {
        private ObservableCollection<GeocodeResult> ResultsField;

        [DataMemberAttribute()]
        public ObservableCollection<GeocodeResult> Results
        {
            get
            {
                return this.ResultsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ResultsField, value) != true))
                {
                    this.ResultsField = value;
                    this.RaisePropertyChanged("Results");
                }
            }
        }

    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "ResponseSummary", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class ResponseSummary : Object, INotifyPropertyChanged
    {
        private ResponseStatusCode StatusCodeField;

        [DataMemberAttribute()]
        public ResponseStatusCode StatusCode
        {
            get
            {
                return this.StatusCodeField;
            }
            set
            {
                if ((this.StatusCodeField.Equals(value) != true))
                {
                    this.StatusCodeField = value;
                    this.RaisePropertyChanged("StatusCode");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name = "ResponseStatusCode", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public enum ResponseStatusCode : int
    {
        [EnumMemberAttribute()]
        Success = 0,

        [EnumMemberAttribute()]
        BadRequest = 1,

        [EnumMemberAttribute()]
        ServerError = 2,
    }

    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "GeocodeResult", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class GeocodeResult : Object, INotifyPropertyChanged
    {
        private string DisplayNameField;

        [DataMemberAttribute()]
        public string DisplayName
        {
            get
            {
                return this.DisplayNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DisplayNameField, value) != true))
                {
                    this.DisplayNameField = value;
                    this.RaisePropertyChanged("DisplayName");
                }
            }
        }

        private ObservableCollection<GeocodeLocation> LocationsField;

        [DataMemberAttribute()]
        public ObservableCollection<GeocodeLocation> Locations
        {
            get
            {
                return this.LocationsField;
            }
            set
            {
                if ((object.ReferenceEquals(this.LocationsField, value) != true))
                {
                    this.LocationsField = value;
                    this.RaisePropertyChanged("Locations");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A result's location; the map control's Location with how it was calculated.
    /// </summary>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [DataContractAttribute(Name = "GeocodeLocation", Namespace = "http://dev.virtualearth.net/webservices/v1/common")]
    public class GeocodeLocation : Microsoft.Maps.MapControl.Location
    {
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace = "http://dev.virtualearth.net/webservices/v1/geocode/contracts", ConfigurationName = "PlatformServices.IGeocodeService")]
    public interface IGeocodeService
    {
        [OperationContractAttribute(AsyncPattern = true, Action = "http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/Geocode", ReplyAction = "http://dev.virtualearth.net/webservices/v1/geocode/contracts/IGeocodeService/GeocodeResponse")]
        IAsyncResult BeginGeocode(GeocodeRequest request, AsyncCallback callback, object asyncState);

        GeocodeResponse EndGeocode(IAsyncResult result);
    }

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GeocodeCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        public GeocodeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// The service's response; throws the call's error when it failed.
        /// </summary>
        public GeocodeResponse Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((GeocodeResponse)(this.results[0]));
            }
        }
    }

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GeocodeServiceClient : ClientBase<IGeocodeService>, IGeocodeService
    {
        private BeginOperationDelegate onBeginGeocodeDelegate;

        private EndOperationDelegate onEndGeocodeDelegate;

        private SendOrPostCallback onGeocodeCompletedDelegate;

        public GeocodeServiceClient(Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public event EventHandler<GeocodeCompletedEventArgs> GeocodeCompleted;

        IAsyncResult IGeocodeService.BeginGeocode(GeocodeRequest request, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGeocode(request, callback, asyncState);
        }

        GeocodeResponse IGeocodeService.EndGeocode(IAsyncResult result)
        {
            return base.Channel.EndGeocode(result);
        }

        private IAsyncResult OnBeginGeocode(object[] inValues, AsyncCallback callback, object asyncState)
        {
            return ((IGeocodeService)(this)).BeginGeocode(((GeocodeRequest)(inValues[0])), callback, asyncState);
        }

        private object[] OnEndGeocode(IAsyncResult result)
        {
            return new object[] { ((IGeocodeService)(this)).EndGeocode(result) };
        }

        private void OnGeocodeCompleted(object state)
        {
            if ((this.GeocodeCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GeocodeCompleted(this, new GeocodeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Sends the request; GeocodeCompleted is raised on the caller's thread with userState.
        /// </summary>
        public void GeocodeAsync(GeocodeRequest request, object userState)
        {
            if ((this.onBeginGeocodeDelegate == null))
            {
                this.onBeginGeocodeDelegate = new BeginOperationDelegate(this.OnBeginGeocode);
            }
            if ((this.onEndGeocodeDelegate == null))
            {
                this.onEndGeocodeDelegate = new EndOperationDelegate(this.OnEndGeocode);
            }
            if ((this.onGeocodeCompletedDelegate == null))
            {
                this.onGeocodeCompletedDelegate = new SendOrPostCallback(this.OnGeocodeCompleted);
            }
            base.InvokeAsync(this.onBeginGeocodeDelegate, new object[] { request }, this.onEndGeocodeDelegate, this.onGeocodeCompletedDelegate, userState);
        }

        protected override IGeocodeService CreateChannel()
        {
            return new GeocodeServiceClientChannel(this);
        }

        private class GeocodeServiceClientChannel : ChannelBase<IGeocodeService>, IGeocodeService
        {
            public GeocodeServiceClientChannel(ClientBase<IGeocodeService> client) :
                    base(client)
            {
            }

            public IAsyncResult BeginGeocode(GeocodeRequest request, AsyncCallback callback, object asyncState)
            {
                object[] _args = new object[] { request };
                return base.BeginInvoke("Geocode", _args, callback, asyncState);
            }

            public GeocodeResponse EndGeocode(IAsyncResult result)
            {
                object[] _args = new object[0];
                return ((GeocodeResponse)(base.EndInvoke("Geocode", _args, result)));
            }
        }
    }
}
