using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.BarcodeMaker;

namespace TelleRa.BarcodeMaker
{
  #region Enumerations

    /// <summary>
    /// Each format is a single distinct bit, so formats can be OR-ed into one mask, e.g. QR_CODE |
    /// PDF_417 is 3072. A new format needs a bit no member already uses.
    /// </summary>
    public enum BarcodeFormat
   {
     /// <summary>
     /// Aztec 2D barcode format.
     /// </summary>
     AZTEC = 1,

     /// <summary>
     /// CODABAR 1D format
     /// </summary>
     CODABAR = 1 << 1,

     /// <summary>
     /// Code 39 1D format
     /// </summary>
     CODE_39 = 1 << 2,

     /// <summary>
     /// Code 128 1D format
     /// </summary>
     CODE_128 = 1 << 4,

     /// <summary>
     /// Data Matrix 2D barcode format.
     /// </summary>
     DATA_MATRIX = 1 << 5,

     /// <summary>
     /// EAN-8 1D format.
     /// </summary>
     EAN_8 = 1 << 6,

     /// <summary>
     /// EAN-13 1D format.
     /// </summary>
     EAN_13 = 1 << 7,

     /// <summary>
     /// ITF (Interleaved Two of Five) 1D format.
     /// </summary>
     ITF = 1 << 8,

     /// <summary>
     /// PDF417 format.
     /// </summary>
     PDF_417 = 1 << 10,

     /// <summary>
     /// QR Code 2D barcode format.
     /// </summary>
     QR_CODE = 1 << 11,

     /// <summary>
     /// UPC-A 1D format.
     /// </summary>
     UPC_A = 1 << 14,

     /// <summary>
     /// MSI
     /// </summary>
     MSI = 1 << 17,

     /// <summary>
     /// PLESSEY
     /// </summary>
     PLESSEY = 1 << 18
   };
  #endregion

}
