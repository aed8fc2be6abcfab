/*
 * Declares reads of dongle serial strings and LicenseEntry records, either all records or those
 * for one firm code.
 */
using System.Collections.Generic;

namespace Evvovik.DentalPortal.Common.Tools.WibuCodeMeterReader
{
    public interface ICmReader
    {
        IEnumerable<string> GetSerialsOfDongles();

        IEnumerable<LicenseEntry> GetAllLicenseEntries();

        /// <summary>
        /// The firm code is unsigned here, while LicenseEntry.FirmCode is a signed int.
        /// </summary>
        IEnumerable<LicenseEntry> GetLicenseEntriesForFirmCode(uint firmCode);
    }
}
