namespace Evvovik.DentalPortal.Common.Tools.WibuCodeMeterReader
{
    using System;
    using System.Linq;

    using Evvovik.Connect.Logging.Interfaces;

    /// <summary>
    ///     Maintains entries from a license including validity periods
    /// </summary>
    public class LicenseEntry
    {
        /// <summary>
        ///     Product code of the license entry
        /// </summary>
        public string ProductCode { get; internal set; }

        /// <summary>
        ///     Starting date of license validity
        /// </summary>
        public DateTime ActivationDate { get; internal set; }

        /// <summary>
        ///     Ending date of license validity
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        ///     Features stored on key.
        /// </summary>
        public string FeatureMap { get; internal set; }

        /// <summary>
        ///     Firm code number
        /// </summary>
        public int FirmCode { get; internal set; }

        /// <summary>
        ///     Unit counter
        /// </summary>
        public long UnitCounter { get; internal set; }

        /// <summary>
        ///     Product item reference
        /// </summary>
        public int ProductItemRef { get; internal set; }

        /// <summary>
        /// Formats every property on one line. The dates use the current culture, so the text is
        /// not suited for parsing back, and a null ProductCode or FeatureMap prints as an empty
        /// field.
        /// </summary>
        public override string ToString()
        {
            // ExpirationDate has a public setter while the other properties are internal, so
            // callers outside the assembly can change the end of validity after reading.
            return
                string.Format(
                    "ProductCode: {0}, ActivationDate: {1}, ExpirationDate: {2}, FeatureMap: {3}, FirmCode: {4}, UnitCounter: {5}, ProductItemRef: {6}" , 
                    this.ProductCode , 
                    this.ActivationDate , 
                    this.ExpirationDate , 
                    this.FeatureMap , 
                    this.FirmCode , 
                    this.UnitCounter , 
                    this.ProductItemRef);
        }
    }
}
