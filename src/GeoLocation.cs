/*
 * A named place with its postal code and coordinates in degrees, which can also be read in
 * radians.
 */
namespace Garbelor.Geo
{
    using System;

    public class GeoLocation
    {
        public string Name;
        public double Longitude;
        public double Latitude;
        public string PostalCode;

        public double LongitudeRad { get { return Longitude / 180 * Math.PI; } }
        public double LatitudeRad  { get { return Latitude  / 180 * Math.PI; } }
    }
}
