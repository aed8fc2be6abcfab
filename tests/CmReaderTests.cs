/*
 * Tests the reader against the CodeMeter stub, which lists dongles from the text file named by
 * CODEMETER_BOXES. CreateReader writes a fresh temporary file and sets the variable before
 * creating the reader, so each test sees three entries on two serials. The failure test points the
 * variable at a missing file and captures standard error, where the logging stub writes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Evvovik.DentalPortal.Common.Tools.WibuCodeMeterReader.Tests
{
    /// <summary>
    /// Each test sets CODEMETER_BOXES for the whole process; xunit runs the tests of one class
    /// one after another, so they stay in this class.
    /// </summary>
    public class CmReaderTests
    {
        private static ICmReader CreateReader()
        {
            // GetTempFileName creates a new empty file, so each reader gets its own copy of the
            // data.
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, new[]
                                         {
                                             "3001000 10 201 7 5 1001 2026-01-01 2027-01-01",
                                             "3001000 6000274 300 0 0 1002 2025-06-30 2031-12-31",
                                             "4002000 10 202 3 9 1003 2026-02-01 2026-03-01",
                                         });
            // Set before Create, because the failure test shows that Create already reads the
            // boxes file.
            Environment.SetEnvironmentVariable("CODEMETER_BOXES", path);
            return CmReader.Create();
        }

        [Fact]
        public void CreateLogsAndThrowsWhenCodeMeterIsUnreachable()
        {
            // For a file that does not exist, the stub's access call returns null and records its
            // error text.
            Environment.SetEnvironmentVariable("CODEMETER_BOXES", Path.Combine(Path.GetTempPath(), "no-such-boxes.txt"));
            var log = new StringWriter();
            Console.SetError(log);

            var exception = Assert.Throws<CmReaderInitializationException>(() => CmReader.Create());

            Assert.Contains("no boxes file at CODEMETER_BOXES=", exception.Message);
            // The logging stub writes the message to standard error, which was redirected into log
            // above.
            Assert.Contains(exception.Message, log.ToString());
        }

        [Fact]
        public void GetSerialsOfDonglesGivesEachDongle()
        {
            // Serial 3001000 has two lines but is listed once, because the stub adds a box only
            // for a serial it has not seen.
            Assert.Equal(new[] { "3001000", "4002000" }, CreateReader().GetSerialsOfDongles());
        }

        [Fact]
        public void GetAllLicenseEntriesGivesEveryEntry()
        {
            var entries = CreateReader().GetAllLicenseEntries().ToList();

            Assert.Equal(new[] { 10, 6000274, 10 }, entries.Select(x => x.FirmCode));
            // string.Format uses the current culture, so the expected dates follow whatever
            // culture the test runs under.
            Assert.Equal(
                string.Format(
                    "ProductCode: 201, ActivationDate: {0}, ExpirationDate: {1}, FeatureMap: 7, FirmCode: 10, UnitCounter: 5, ProductItemRef: 1001",
                    new DateTime(2026, 1, 1),
                    new DateTime(2027, 1, 1)),
                entries[0].ToString());
        }

        [Fact]
        public void GetLicenseEntriesForFirmCodeGivesOnlyThatFirmCode()
        {
            var entries = CreateReader().GetLicenseEntriesForFirmCode(10).ToList();

            // Only the two firm code 10 entries remain, and the 6000274 entry on the same dongle
            // is left out.
            Assert.Equal(new[] { "201", "202" }, entries.Select(x => x.ProductCode));
            Assert.All(entries, x => Assert.Equal(10, x.FirmCode));
        }

        [Fact]
        public void DisposeReleasesTheHandle()
        {
            var reader = CreateReader();

            ((IDisposable)reader).Dispose();
            ((IDisposable)reader).Dispose();

            // The stub's release clears the handle's lists, so later queries come back empty, and
            // the second Dispose must not throw.
            Assert.Empty(reader.GetSerialsOfDongles());
            Assert.Empty(reader.GetAllLicenseEntries());
        }
    }
}
