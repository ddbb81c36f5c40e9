using System;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Seltarel.Base.Models;

namespace Seltarel.FX.PageModels
{
    public partial class OrganizationSearchMapPageModel
    {
        /// <summary>
        /// Asks the geolocator for the device's position and centres the map there; without one
        /// the map keeps its region and the warning shows. Either way the map gets the pins.
        /// </summary>
        async Task GetLocation()
        {
            var pins = await GetPins();
            var latitude = MapInfo.Latitude;
            var longitude = MapInfo.Longitude;
            var locator = CrossGeolocator.Current;
            try
            {
                if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                {
                    var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20));
                    Latitude = latitude = position.Latitude;
                    Longitude = longitude = position.Longitude;
                    IsGeolocalized = true;
                }
            }
            catch
            {
            }
            ShowWarning = !IsGeolocalized;
            MapInfo = new MapInfo { Latitude = latitude, Longitude = longitude, Radius = MapInfo.Radius, Pins = pins };
        }
    }
}
