using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using TelleRa.BarcodeMaker.DataMatrix;
using TelleRa.BarcodeMaker.PDF417;

namespace TelleRa.BarcodeMaker
{
    /// <summary>
    /// Makes barcode images with the ZXing.Net encoders. The options are "Name=Value" pairs
    /// separated by ';': Format (a BarcodeFormat), Margin, PureBarcode (no text under 1D codes),
    /// ErrorCorrection and Compaction (PDF 417) and Shape (Data Matrix). A missing option takes
    /// its default.
    /// </summary>
    public static class MFBarcodeMaker
    {
        private static readonly string[] OptionNames = { "Format", "Margin", "PureBarcode", "ErrorCorrection", "Compaction", "Shape" };
        private static readonly string[] OptionDefaults = { "QR_CODE", "0", "False", "L2", "AUTO", "FORCE_NONE" };

        /// <summary>
        /// Returns the options in full, with each missing, unknown or unreadable value replaced by
        /// its default, so the result is always accepted by CreateBarcode.
        /// </summary>
        public static string ValidateOptions(string options)
        {
            Dictionary<string, string> given = SplitOptions(options);
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < OptionNames.Length; i++)
            {
                string value;
                if (!given.TryGetValue(OptionNames[i], out value) || ParseOption(i, value) == null)
                    value = OptionDefaults[i];

                if (result.Length > 0) result.Append(';');
                result.Append(OptionNames[i]).Append('=').Append(ParseOption(i, value));
            }

            return result.ToString();
        }

        /// <summary>
        /// Encodes value as a barcode image of width x height inches at the given resolution.
        /// Unknown options or values are refused with an ArgumentException.
        /// </summary>
        public static Bitmap CreateBarcode(string value, string options, double width, double height, double dpiX, double dpiY)
        {
            object[] parsed = new object[OptionNames.Length];
            for (int i = 0; i < OptionNames.Length; i++) parsed[i] = ParseOption(i, OptionDefaults[i]);

            foreach (KeyValuePair<string, string> option in SplitOptions(options))
            {
                int i = Array.IndexOf(OptionNames, option.Key);
                if (i < 0) throw new ArgumentException("Unknown barcode option '" + option.Key + "'.");

                parsed[i] = ParseOption(i, option.Value);
                if (parsed[i] == null) throw new ArgumentException("Invalid value '" + option.Value + "' for the barcode option " + option.Key + ".");
            }

            BarcodeFormat format = (BarcodeFormat)parsed[0];
            ZXing.Common.EncodingOptions encoding = new ZXing.Common.EncodingOptions();
            encoding.Width = (int)Math.Round(width * dpiX);
            encoding.Height = (int)Math.Round(height * dpiY);
            encoding.Margin = (int)parsed[1];
            encoding.PureBarcode = (bool)parsed[2];

            if (format == BarcodeFormat.PDF_417)
            {
                encoding.Hints[ZXing.EncodeHintType.ERROR_CORRECTION] = (ZXing.PDF417.Internal.PDF417ErrorCorrectionLevel)(PDF417ErrorCorrectionLevel)parsed[3];
                encoding.Hints[ZXing.EncodeHintType.PDF417_COMPACTION] = (ZXing.PDF417.Internal.Compaction)(Compaction)parsed[4];
            }
            else if (format == BarcodeFormat.DATA_MATRIX)
            {
                encoding.Hints[ZXing.EncodeHintType.DATA_MATRIX_SHAPE] = (ZXing.Datamatrix.Encoder.SymbolShapeHint)(SymbolShapeHint)parsed[5];
            }

            ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
            writer.Format = (ZXing.BarcodeFormat)(int)format;
            writer.Options = encoding;
            return writer.Write(value);
        }

        private static Dictionary<string, string> SplitOptions(string options)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (options == null) return result;

            foreach (string part in options.Split(';'))
            {
                if (part.Trim().Length == 0) continue;
                int eq = part.IndexOf('=');
                if (eq < 0) result[part.Trim()] = "";
                else result[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }

            return result;
        }

        // Returns the value of option i read from text, or null when text is not a valid value.
        private static object ParseOption(int i, string text)
        {
            int number;
            bool flag;

            switch (i)
            {
                case 0: return ParseEnum<BarcodeFormat>(text);
                case 1: return int.TryParse(text, out number) && number >= 0 ? (object)number : null;
                case 2: return bool.TryParse(text, out flag) ? (object)flag : null;
                case 3: return ParseEnum<PDF417ErrorCorrectionLevel>(text);
                case 4: return ParseEnum<Compaction>(text);
                default: return ParseEnum<SymbolShapeHint>(text);
            }
        }

        private static object ParseEnum<T>(string text) where T : struct
        {
            T value;
            if (Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(T), value)) return value;
            return null;
        }
    }
}
