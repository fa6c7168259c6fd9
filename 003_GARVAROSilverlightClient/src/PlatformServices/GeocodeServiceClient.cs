using GARVARO.SilverlightClient.PlatformServices;
using Microsoft.Maps.MapControl;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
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

        private System.ComponentModel.PropertyChangedEventHandler PropertyChanged1;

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

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChanged1, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChanged1, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged1;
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

        private System.ComponentModel.PropertyChangedEventHandler PropertyChanged1;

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

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChanged1, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged1;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChanged1, handler3, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged1;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }


}
