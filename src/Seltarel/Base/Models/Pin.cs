using System;

namespace Seltarel.Base.Models
{
    public class Pin
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public EventHandler Clicked { get; set; }
    }
}
