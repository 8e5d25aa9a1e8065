/*
 * Runs the geo console program in-process with scripted console input and checks its printed text
 * for the distance, radius and unknown-code cases. RunProgram sets the working folder and culture,
 * swaps the console streams, invokes the entry point and returns the captured output, which each
 * test then searches.
 */
namespace Garbelor.Geo.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using Xunit;

    public class ProgramTests
    {
        private static string RunProgram(string input)
        {
            // Creates bin/Debug under the test output folder and makes it the current directory,
            // so relative paths resolve there.
            string runFolder = Path.Combine(AppContext.BaseDirectory, "bin", "Debug");
            Directory.CreateDirectory(runFolder);
            Directory.SetCurrentDirectory(runFolder);
            // Invariant culture makes numbers print with a decimal point, as in "504.26 km".
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            typeof(GeoLocation).Assembly.EntryPoint.Invoke(null, null);
            return output.ToString();
        }

        [Fact]
        public void DistanceJobPrintsKmBetweenTwoCodes()
        {
            string output = RunProgram("10117\n80331\n10117\n1\n");

            Assert.Contains("Location: Berlin (13.3889/52.517)", output);
            Assert.Contains("Location: München (11.5755/48.1372)", output);
            Assert.Contains("Distance between Postal Codes: 504.26 km", output);

            // Freising's latitude rounds the cosine of its distance to itself just above 1.
            Assert.Contains("Distance between Postal Codes: 0.00 km", RunProgram("85354\n85354\n10117\n1\n"));
        }

        [Fact]
        public void RadiusJobListsPlacesInsideOnly()
        {
            string output = RunProgram("10117\n10117\n10117\n50\n");
            // Keeps only the text from the radius header on; if the header is missing, IndexOf
            // gives -1 and Substring throws, failing the test.
            string list = output.Substring(output.IndexOf("Postal Codes within a radius of 50 km from Berlin:"));

            Assert.Contains("10117 Berlin", list);
            Assert.Contains("14467 Potsdam", list);
            Assert.Contains("16515 Oranienburg", list);
            Assert.DoesNotContain("20095 Hamburg", list);
            Assert.DoesNotContain("01067 Dresden", list);
        }

        [Fact]
        public void UnknownCodeIsReportedAndAskedAgain()
        {
            string output = RunProgram("99999\n01067\n10117\n10117\n1\n");

            // Checks that the prompt for code 1 follows the error right after a newline, so the
            // rejected code is asked for again.
            Assert.Contains("No Location found with postal code '99999'.\nEnter German Postal Code 1: Location: Dresden", output);
            Assert.Contains("Distance between Postal Codes:", output);
        }
    }
}
