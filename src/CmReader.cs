/*
 * Reads CodeMeter container data through one access handle that the constructor opens and Dispose
 * releases. The public methods return container serial numbers and license entries, either all of
 * them or only those for one firm code. Each CmBoxEntry2 is turned into a LicenseEntry with
 * culture-invariant strings. The constructor throws when no handle can be opened, so any instance
 * that is constructed holds a non-null handle. Callers should dispose the reader when they are
 * done with it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Evvovik.Connect.Logging.Interfaces;
using Evvovik.Connect.Logging.Frontend.Library;
using CodeMeter;

namespace Evvovik.DentalPortal.Common.Tools.WibuCodeMeterReader
{
    public class CmReader : IDisposable, ICmReader
    {
        private static readonly IClassLogger Log = LoggerFactory.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Guards against releasing the handle more than once.
        /// </summary>
        private bool _alreadyDisposed;
        private readonly Api _cm;
        private readonly CmAccess _cmaccess;
        private readonly HCMSysEntry _handle;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Second and later calls return here, so CmRelease runs at most once per instance.
            if (_alreadyDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                _cm.CmRelease(_handle);
            }

            _alreadyDisposed = true;
        }

        internal CmReader()
        {
            _cm = new Api();
            _cmaccess = new CmAccess { Ctrl = (CmAccess.Option)0x80000 };
            // A null handle means the access call failed, and the API's last error text says why.
            _handle = _cm.CmAccess((CmAccessOption)0, _cmaccess);

            if (_handle == null)
            {
                var errorMsg = "CmReader initialization failed: " + _cm.CmGetLastErrorText();
                Log.Log.Error(errorMsg);
                throw new CmReaderInitializationException(errorMsg);
            }
        }

        /// <summary>
        /// The constructor is internal, so code outside this assembly gets readers through this
        /// factory, typed as ICmReader.
        /// </summary>
        public static ICmReader Create()
        {
            return new CmReader();
        }

        internal int GetNumberOfDongles()
        {
            var cmBoxes = GetCmBoxes();
            // An empty container list is logged with the last error text and reported as zero.
            if (!cmBoxes.Any())
            {
                Log.Log.Error("No cm container have been found. " + _cm.CmGetLastErrorText());
                return 0;
            }

            return cmBoxes.Length;
        }

        internal CmBoxInfo[] GetCmBoxes()
        {
            return _cm.CmGetBoxes(_handle, (CmGetBoxesOption)0);
        }

        internal List<CmBoxEntry2> GetBoxInfos(CmBoxInfo boxInfo, uint firmCode)
        {
            return _cm.CmGetBoxContents2(_handle, (CmGetBoxContentsOption)2, 0u, boxInfo).ToList();
        }

        internal List<CmBoxEntry2> GetAllBoxInfos()
        {
            return _cm.CmGetBoxContents2(_handle, (CmGetBoxContentsOption)0, 0u, null).ToList();
        }

        internal List<CmBoxEntry2> GetAllInfosForFirmCode(uint firmCode)
        {
            return _cm.CmGetBoxContents2(_handle, (CmGetBoxContentsOption)1, firmCode, null).ToList();
        }

        public IEnumerable<string> GetSerialsOfDongles()
        {
            // The containers are fetched when this method is called, and only the formatting into
            // strings is deferred.
            return GetCmBoxes().Select(x => x.SerialNumber.ToString(CultureInfo.InvariantCulture));
        }

        public IEnumerable<LicenseEntry> GetAllLicenseEntries()
        {
            return GetAllBoxInfos().Select(ToLicenseEntry);
        }

        public IEnumerable<LicenseEntry> GetLicenseEntriesForFirmCode(uint firmCode)
        {
            return GetAllInfosForFirmCode(firmCode).Select(ToLicenseEntry);
        }

        /// <summary>
        /// FirmCode is cast from uint to int, so in an unchecked context a value of 0x80000000
        /// becomes -2147483648.
        /// </summary>
        private static LicenseEntry ToLicenseEntry(CmBoxEntry2 info)
        {
            return new LicenseEntry
                       {
                           ProductCode = info.ProductCode.ToString(CultureInfo.InvariantCulture),
                           ActivationDate = info.ActivationTime.GetDateTime(),
                           ExpirationDate = info.ExpirationTime.GetDateTime(),
                           FeatureMap = info.FeatureMap.ToString(CultureInfo.InvariantCulture),
                           FirmCode = (int)info.FirmCode,
                           UnitCounter = info.UnitCounter,
                           ProductItemRef = info.ProductItemRef,
                       };
        }
    }
}
