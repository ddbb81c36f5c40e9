using System.Collections.Generic;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// What the map shows: its centre, its radius in metres and its pins.
    /// </summary>
    public class MapInfo
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Radius { get; set; }
        public List<Pin> Pins { get; set; } = new List<Pin>();
    }
}
