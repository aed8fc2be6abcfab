using System;
using System.Globalization;

namespace Evvovik.DentalPortal.Common.Tools.WibuCodeMeterReader.Example
{
    /// <summary>
    /// Prints the serials and licence entries of the connected dongles; a firm code given as the
    /// first argument also prints that firm code's entries.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var reader = CmReader.Create();
            foreach (var serial in reader.GetSerialsOfDongles())
            {
                Console.WriteLine("Dongle " + serial);
            }

            foreach (var entry in reader.GetAllLicenseEntries())
            {
                Console.WriteLine(entry);
            }

            if (args.Length > 0)
            {
                Console.WriteLine("Firm code " + args[0] + ":");
                foreach (var entry in reader.GetLicenseEntriesForFirmCode(uint.Parse(args[0], CultureInfo.InvariantCulture)))
                {
                    Console.WriteLine(entry);
                }
            }

            ((IDisposable)reader).Dispose();
        }
    }
}
