/*
 * Loads place records from a semicolon-separated file into a shared static list, then runs two
 * console dialogs over it. The first gives the distance between two postal codes, and the second
 * lists every loaded place closer than a given radius to one postal code. LoadGeoDataFromFile has
 * to run first, because every lookup and every scan reads the list it fills. Lookups take the
 * first entry whose code matches, and distances treat the earth as a sphere.
 */
namespace Garbelor.Geo
{
    using System;
    using System.IO;
    using System.Globalization;
    using System.Collections.Generic;

    class Program
    {
        const string GEO_FILE = @"../../data/opengeodb-0.2.4d-UTF8-text-plz.txt";
        /// <summary>
        /// Radius in km of the sphere that CalculateDistance multiplies its central angle by.
        /// </summary>
        const double EARTH_RADIUS = 6378.137;

        /// <summary>
        /// Null until LoadGeoDataFromFile replaces it; after that it is only read, so list order is
        /// file order.
        /// </summary>
        static List<GeoLocation> locationList;

        static void Main()
        {
            LoadGeoDataFromFile(GEO_FILE);

            Console.WriteLine("Get distance between two Postal Codes\n");

            CalculatePostalCodeDistance();

            Console.WriteLine("\n\nGet Postal Codes within Radius\n");

            CalculatePostCodesWithinRadius();
        }

        private static void CalculatePostCodesWithinRadius()
        {
            // select postal code
            GeoLocation selectedLocation = GetGeoLocationFromCommandLine("Enter German Postal Code: ");
            
            // read radius
            Console.Write("Enter distance (in km): ");
            // With the invariant culture a dot is the decimal separator, and text that is not a
            // number throws FormatException. End of input gives null, which converts to 0 and so
            // matches no place.
            double radius = Convert.ToDouble(Console.ReadLine(), CultureInfo.InvariantCulture);

            // calculate postal codes within radius
            List<GeoLocation> postalCodes = GetPostalCodesWithinRadius(selectedLocation, radius);

            // print postal codes
            Console.WriteLine("\nPostal Codes within a radius of {0} km from {1}:", radius, selectedLocation.Name);
            foreach (GeoLocation location in postalCodes)
            {
                // The arguments are swapped in the format string, so each line shows the postal
                // code before the name.
                Console.WriteLine("{1} {0}", location.Name, location.PostalCode);
            }
        }

        private static void CalculatePostalCodeDistance()
        {
            GeoLocation location1 = GetGeoLocationFromCommandLine("Enter German Postal Code 1: ");
            GeoLocation location2 = GetGeoLocationFromCommandLine("Enter German Postal Code 2: ");

            double distance = CalculateDistance(location1, location2);

            Console.WriteLine("\nDistance between Postal Codes: {0:F} km", distance);
        }

        private static List<GeoLocation> GetPostalCodesWithinRadius(GeoLocation location, double radius)
        {
            List<GeoLocation> locations = new List<GeoLocation>();

            double distance;
            foreach (GeoLocation locationTemp in locationList)
            {
                distance = CalculateDistance(location, locationTemp);

                // The strict less-than leaves out a place exactly at the radius. The selected
                // place itself is 0 km away, so it is listed for any positive radius.
                if (distance < radius)
                {
                    locations.Add(locationTemp);
                }
            }

            return locations;
        }

        private static void LoadGeoDataFromFile(string filename)
        {
            locationList = new List<GeoLocation>();
            
            FileInfo file = new FileInfo(filename);
            using (StreamReader reader = file.OpenText())
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Only comment lines are skipped. Any other line needs at least ten fields or
                    // indexing throws, so a blank line stops loading with an exception.
                    if (line.StartsWith("#")) continue;

                    string[] parts = line.Split(';');

                    GeoLocation location = new GeoLocation();
                    location.Name = parts[6];
                    // Fields are zero-based: name at 6, longitude at 7, latitude at 8 (both in
                    // degrees), and postal code at 9.
                    location.Longitude = Convert.ToDouble(parts[7], CultureInfo.InvariantCulture);
                    location.Latitude = Convert.ToDouble(parts[8], CultureInfo.InvariantCulture);
                    location.PostalCode = parts[9];

                    locationList.Add(location);
                }
            }
        }

        private static GeoLocation GetGeoLocationFromCommandLine(string commandText)
        {
            GeoLocation location = null;

            // Loops until a code matches a loaded place, printing a notice for each miss.
            while (location == null)
            {
                // Get Postal Code
                Console.Write(commandText);

                string postalCode = Console.ReadLine();

                // At the end of input no code can follow, so asking again would never end.
                if (postalCode == null) throw new EndOfStreamException("No postal code before the end of input.");

                location = GetGeoLocationForPostalCode(postalCode);

                if (location == null)
                {
                    Console.WriteLine("No Location found with postal code '{0}'.", postalCode);
                }
            }

            return location;
        }

        // http://de.wikipedia.org/wiki/PLZ-Bereich_Deutschland
        private static GeoLocation GetGeoLocationForPostalCode(string postalCode)
        {
            GeoLocation location = null;

            foreach (GeoLocation loc in locationList)
            {
                // String equality is exact and case-sensitive, so surrounding spaces prevent a
                // match. With duplicate codes, the first entry in file order is returned.
                if (loc.PostalCode == postalCode)
                {
                    // Every successful lookup prints its place, including the one in the radius
                    // dialog.
                    Console.WriteLine("Location: {0} ({1}/{2})", loc.Name, loc.Longitude, loc.Latitude);
                    location = loc;
                    break;
                }
            }

            return location;
        }

        // http://www.faqs.org/faqs/geography/infosystems-faq/
        private static double CalculateDistance(GeoLocation location1, GeoLocation location2)
        {
            // This is the spherical law of cosines: the central angle in radians times the radius
            // in km. Two points on one meridian, 1 degree apart, give 6378.137 * π/180 ≈ 111.3 km.
            // Rounding can push the cosine of a zero angle just above 1, where Acos gives NaN, so
            // it is capped at 1.
            double distance = Math.Acos(Math.Min(1,
                Math.Sin(location1.LatitudeRad) * Math.Sin(location2.LatitudeRad) +
                Math.Cos(location1.LatitudeRad) * Math.Cos(location2.LatitudeRad) * Math.Cos(location2.LongitudeRad - location1.LongitudeRad)
                )) * EARTH_RADIUS;

            return distance;
        }
    }
}
