/*
 * Thrown by CmReader when the CodeMeter access handle cannot be opened, with the API's last error
 * text as the message.
 */
using System;

namespace Evvovik.DentalPortal.Common.Tools.WibuCodeMeterReader
{
    [Serializable]
    public class CmReaderInitializationException : Exception
    {
        public CmReaderInitializationException()
        {
        }

        public CmReaderInitializationException(string message) : base(message)
        {
        }

        public CmReaderInitializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
