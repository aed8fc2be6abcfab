// Stand-in for the CodeMeter runtime and the dongles plugged in, which these machines lack.
// It reads the connected boxes from the text file that the environment variable CODEMETER_BOXES
// names: one licence entry a line, "serial firmcode productcode featuremap unitcounter
// productitemref activation expiration" (dates as yyyy-MM-dd); a serial alone is a box with no
// entries; '#' starts a comment line. It only lists what the file holds and decides nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CodeMeter
{
    public enum CmAccessOption
    {
    }

    public enum CmGetBoxesOption
    {
    }

    /// <summary>
    /// 0 = all entries of all boxes, 1 = the entries of one firm code, 2 = the entries of one box.
    /// </summary>
    public enum CmGetBoxContentsOption
    {
    }

    public class CmAccess
    {
        public enum Option
        {
        }

        public Option Ctrl;
    }

    public class CmTime
    {
        private readonly DateTime _dateTime;

        internal CmTime(DateTime dateTime)
        {
            _dateTime = dateTime;
        }

        public DateTime GetDateTime()
        {
            return _dateTime;
        }
    }

    public class CmBoxInfo
    {
        public uint SerialNumber;
    }

    public class CmBoxEntry2
    {
        internal uint SerialNumber;
        public uint FirmCode;
        public uint ProductCode;
        public uint FeatureMap;
        public int UnitCounter;
        public int ProductItemRef;
        public CmTime ActivationTime;
        public CmTime ExpirationTime;
    }

    public class HCMSysEntry
    {
        internal readonly List<CmBoxInfo> Boxes = new List<CmBoxInfo>();
        internal readonly List<CmBoxEntry2> Entries = new List<CmBoxEntry2>();
    }

    public class Api
    {
        private string _lastErrorText = string.Empty;

        /// <summary>
        /// Reads the boxes file; null when no file answers, as when no runtime is reachable.
        /// </summary>
        public HCMSysEntry CmAccess(CmAccessOption option, CmAccess access)
        {
            var path = Environment.GetEnvironmentVariable("CODEMETER_BOXES");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                _lastErrorText = "No CodeMeter runtime reachable: no boxes file at CODEMETER_BOXES='" + path + "'";
                return null;
            }

            var handle = new HCMSysEntry();
            foreach (var line in File.ReadAllLines(path))
            {
                var fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0 || fields[0].StartsWith("#"))
                {
                    continue;
                }

                var serial = uint.Parse(fields[0], CultureInfo.InvariantCulture);
                if (!handle.Boxes.Any(x => x.SerialNumber == serial))
                {
                    handle.Boxes.Add(new CmBoxInfo { SerialNumber = serial });
                }

                if (fields.Length > 1)
                {
                    handle.Entries.Add(new CmBoxEntry2
                                           {
                                               SerialNumber = serial,
                                               FirmCode = uint.Parse(fields[1], CultureInfo.InvariantCulture),
                                               ProductCode = uint.Parse(fields[2], CultureInfo.InvariantCulture),
                                               FeatureMap = uint.Parse(fields[3], CultureInfo.InvariantCulture),
                                               UnitCounter = int.Parse(fields[4], CultureInfo.InvariantCulture),
                                               ProductItemRef = int.Parse(fields[5], CultureInfo.InvariantCulture),
                                               ActivationTime = ParseTime(fields[6]),
                                               ExpirationTime = ParseTime(fields[7]),
                                           });
                }
            }

            return handle;
        }

        public string CmGetLastErrorText()
        {
            return _lastErrorText;
        }

        public void CmRelease(HCMSysEntry handle)
        {
            handle.Boxes.Clear();
            handle.Entries.Clear();
        }

        public CmBoxInfo[] CmGetBoxes(HCMSysEntry handle, CmGetBoxesOption option)
        {
            return handle.Boxes.ToArray();
        }

        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry handle, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box)
        {
            switch ((int)option)
            {
                case 1:
                    return handle.Entries.Where(x => x.FirmCode == firmCode).ToArray();
                case 2:
                    return handle.Entries.Where(x => x.SerialNumber == box.SerialNumber).ToArray();
                default:
                    return handle.Entries.ToArray();
            }
        }

        private static CmTime ParseTime(string text)
        {
            return new CmTime(DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        }
    }
}
