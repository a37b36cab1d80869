using System;
using System.ComponentModel;
namespace TelleRa.AppRuntime
{
    /// <summary>
    /// Values are grouped in numeric bands: text and dates low, numbers near 100, binary media from
    /// 1000, then special kinds at the top.
    /// </summary>
    public enum ResultType
    {
        [Description("Text")]
        String = 0,
        [Description("Date/Time")]
        DateTime = 10,
        [Description("Whole Number")]
        Integer = 100,
        [Description("Decimal Number")]
        Double = 101,
        [Description("Currency")]
        Currency = 102,
        [Description("Drawing")]
        Drawing = 1003,
        [Description("Audio Clip (Sound)")]
        Sound = 1004,
        [Description("Photograph")]
        Photo = 1005,
        /// <summary>
        /// DigitalSignature shares 1006 with ResultInputMechanism.DigitalSignatureCapture, but
        /// other values in these two enums differ.
        /// </summary>
        [Description("Digital Signature")]
        DigitalSignature = 1006,
        [Description("Fingerprint Data")]
        FingerprintData = 1007,
        [Description("Barcode Scan")]
        Barcode = 2000,
        [Description("Raw Data (Magnetic Strip, RFID etc...)")]
        RawData = 3000,
        /// <summary>
        /// File is declared out of numeric order at 1000, so declaration order does not match value
        /// order.
        /// </summary>
        [Description("File Attachment")]
        File = 1000,
        [Description("Multiple Value Grid")]
        MultiValueGrid = 8000,
        /// <summary>
        /// The top three values sit just below 10000 and name non-data results.
        /// </summary>
        [Description("Property Controller")]
        PropertyController = 9997,
        [Description("Function")]
        Function = 9998,
        [Description("User Comment")]
        UserComment = 9999
    }
}
