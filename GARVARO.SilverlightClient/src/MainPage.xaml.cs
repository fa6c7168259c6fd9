using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using System.Collections.ObjectModel;
using System.Windows.Browser;
using Microsoft.Maps.MapControl;
using Microsoft.Maps.MapControl.Core;
using GARVARO.SilverlightClient.PlatformServices;
using System.Windows.Shapes;
using System.Windows.Media;



namespace GARVARO.SilverlightClient
{
    public partial class MainPage : UserControl
    {
        private int geocodesInProgress;
        private PlatformServices.GeocodeServiceClient geocodeClient;
        private GeocodeLayer geocodeLayer;

        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Instantiates Geocode service client at first request, then returns existing instance
        /// </summary>
        private PlatformServices.GeocodeServiceClient GeocodeClient
        {
            get
            {
                if (null == this.geocodeClient)
                {
                    // Create the binding and address
                    bool useHTTPS = (!Application.Current.IsRunningOutOfBrowser &&
                        HtmlPage.Document.DocumentUri.Scheme.Equals(Uri.UriSchemeHttps));
                    // useHTTPS is true only when the page runs in the browser from an https page.
                    // The out-of-browser test comes first, so HtmlPage.Document is never read
                    // outside the browser. Transport security must match the https scheme set
                    // below.
                    BasicHttpBinding binding = useHTTPS ? new BasicHttpBinding(BasicHttpSecurityMode.Transport) :
                            new BasicHttpBinding(BasicHttpSecurityMode.None);
                    UriBuilder urlBuilder = new UriBuilder(
                          "http://dev.virtualearth.net/webservices/v1/GeocodeService/GeocodeService.svc");
                    if (useHTTPS)
                    {
                        urlBuilder.Scheme = Uri.UriSchemeHttps;
                        // UriBuilder keeps port 80 from the http address. A port of -1 drops it,
                        // so the https default of 443 applies.
                        urlBuilder.Port = -1;
                    }
                    this.geocodeClient = new PlatformServices.GeocodeServiceClient(
                        binding, new EndpointAddress(urlBuilder.Uri));
                    // The handler is attached only when the client is created, so each completed
                    // call is handled once.
                    this.geocodeClient.GeocodeCompleted += client_GeocodeCompleted;
                }
                return this.geocodeClient;
            }
        }

        /// <summary>
        /// Instantiates geocode layer at first request, then returns existing instance
        /// </summary>
        private GeocodeLayer GeocodeLayer
        {
            get
            {
                if (null == geocodeLayer)
                {
                    // Created on the first result, bound to cloudMap, and then reused.
                    this.geocodeLayer = new GeocodeLayer(cloudMap);
                }
                return this.geocodeLayer;
            }
        }




        /// <summary>
        /// Starts asynchronous Geocode request for specified address
        /// </summary>
        /// <param name="address">Address to be geocoded</param>
        private void GeocodeAddress(string address)
        {
            // Create the request and set the required properties
            PlatformServices.GeocodeRequest request = new PlatformServices.GeocodeRequest();
            request.Culture = this.cloudMap.Culture;
            request.Query = address;
            request.ExecutionOptions = new PlatformServices.ExecutionOptions();
            // With faults suppressed, failures come back as a ResponseSummary status code, which
            // the completion handler checks.
            request.ExecutionOptions.SuppressFaults = true;
            request.Options = new PlatformServices.GeocodeOptions();
            request.Options.Filters = new ObservableCollection<FilterBase>();
            PlatformServices.ConfidenceFilter filter = new ConfidenceFilter();
            // Only high-confidence matches are returned, so a vague address yields "No results".
            filter.MinimumConfidence = PlatformServices.Confidence.High;
            request.Options.Filters.Add(filter);


            // Modify status text to indicate that geocoding has started
            this.Output.Text = "< geocoding " + address + " >";
            ++this.geocodesInProgress;
            // Credentials arrive asynchronously, so the request is sent from this callback once
            // Credentials is set.
            cloudMap.CredentialsProvider.GetCredentials((Credentials credentials) =>
            {
                // Make the geocode request
                request.Credentials = credentials;
                GeocodeClient.GeocodeAsync(request, address);
            });
        }

        /// <summary>
        /// Event Handler for Geocode result.  The status or the first result's name
        /// is shown in the Output text block and the first result is marked on the map
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Geocode Completed Event Arguments</param>
        private void client_GeocodeCompleted(object sender, PlatformServices.GeocodeCompletedEventArgs e)
        {
            --this.geocodesInProgress;
            string statusText;

            // Reading e.Result of a failed call throws, and the catch turns that into status text.
            try
            {
                if (PlatformServices.ResponseStatusCode.Success != e.Result.ResponseSummary.StatusCode)
                {
                    statusText = "error geocoding ... status <" +
                            e.Result.ResponseSummary.StatusCode.ToString() + ">";
                }
                else if (0 == e.Result.Results.Count)
                {
                    statusText = "No results";
                }
                else
                {
                    statusText = e.Result.Results[0].DisplayName;

                    Location loc = this.GeocodeLayer.AddResult(e.Result.Results[0]);

                    // The negative margin of the marker size shifts the circle up and left. A 25
                    // px circle then ends at the location instead of starting there.
                    double markerSize = 25;
                    cloudDataCenterLayer.AddChild(
                                   new Ellipse
                                       {
                                           Tag = statusText,
                                           Width = markerSize,
                                           Height = markerSize,
                                           Margin = new Thickness(-1 * markerSize, -1 * markerSize, 0, 0),
                                           Fill = new SolidColorBrush { Color = Colors.White }
                                       },
                                   loc);
                    // Added after the circle so the cloud draws on top of it.
                    cloudDataCenterLayer.AddChild(new CloudShape(), loc);
                }
            }
            catch
            {
                statusText = "Exception raised";
            }

            this.Output.Text = statusText;
        }


        /// <summary>
        /// sends input textbox value to geocoder if input is not empty
        /// </summary>
        private void GeocodeInput()
        {
            string input = this.Input.Text;
            // Only empty text is skipped; text made of spaces is still sent.
            if (input.Length > 0)
            {
                this.GeocodeAddress(input);
            }
        }

        /// <summary>
        /// event handler for click event in Go! button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GeocodeInput();
        }


        /// <summary>
        /// event handler for input textbox keydown event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                GeocodeInput();
            }
        }

        /// <summary>
        /// event handler for input textbox GotFocus event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Input_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything lets a new address replace the old one by typing.
            this.Input.SelectAll();
        }

        private void cloudMap_MousePan(object sender, MapMouseDragEventArgs e)
        {
            // Marking the pan handled stops the map from being dragged.
            e.Handled = true;
        }
    }
}
