using System.Windows.Controls;
using GARVARO.SilverlightClient.PlatformServices;
using Microsoft.Maps.MapControl;

namespace GARVARO.SilverlightClient
{
    /// <summary>
    /// The map layer that marks geocode results, laid over the map it is created for.
    /// </summary>
    public class GeocodeLayer : MapLayer
    {
        public GeocodeLayer(Map map)
        {
            map.Children.Add(this);
        }

        /// <summary>
        /// Marks the result's first location with a pushpin that shows its display name, and
        /// returns that location.
        /// </summary>
        public Location AddResult(GeocodeResult result)
        {
            Location location = result.Locations[0];
            Pushpin pushpin = new Pushpin();
            ToolTipService.SetToolTip(pushpin, result.DisplayName);
            this.AddChild(pushpin, location);
            return location;
        }
    }
}
