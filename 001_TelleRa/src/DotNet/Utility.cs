/*
 * Gathers static helpers used across the program. These are a sentinel date meaning "no date" with
 * a test for it, and version, bitness and plugin values read from Module1. Many Bitmap properties
 * each hand a fixed resource file name to GetImageResource. A file name builder strips characters
 * that Windows does not allow in file names, and bit test and set helpers work on int and byte.
 * The date, file name and bit helpers depend only on their arguments, so they can be called in any
 * order.
 */
namespace TelleRa.DotNet
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;

    public partial class Utility
    {
        private static string documentsPath;
        private static Dictionary<string, Bitmap> nativeImageCache = new Dictionary<string, Bitmap>();

        /// <summary>
        /// Returns 1 January of year 1 at midnight, the same value as DateTime.MinValue. Pair it
        /// with IsNullDate rather than ==, since IsNullDate also accepts values a fraction of a
        /// second later.
        /// </summary>
        public static DateTime NullDate
        {
            get
            {
                DateTime date = new DateTime(1, 1, 1, 0, 0, 0, 0);
                return date;
            }
        }
        /// <summary>
        /// The U1 return marshalling makes the bool travel as a single byte when the method is
        /// reached through interop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsNullDate(DateTime Date)
        {
            // Compares only year, month, day, hour, minute and second, so milliseconds, finer
            // ticks and Kind are ignored. 0001-01-01 00:00:00.750 counts as null, while 0001-01-01
            // 00:00:01 does not.
            return ((((((Date.Month == 1) 
                        && (Date.Day == 1)) 
                        && (Date.Year == 1)) 
                        && (Date.Hour == 0)) 
                        && (Date.Minute == 0)) 
                        && (Date.Second == 0));
        }
        /// <summary>
        /// Each of the four version parts is fetched from Module1 on every access; nothing here
        /// stores or combines them into one version value.
        /// </summary>
        public static int SoftwareVersionMajor
        {
            get
            {
                return Module1.axms();
            }
        }
        public static int SoftwareVersionMinor
        {
            get
            {
                return Module1.axmt();
            }
        }
        public static int SoftwareVersionPoint
        {
            get
            {
                return Module1.axmu();
            }
        }
        public static int SoftwareVersionBuild
        {
            get
            {
                return Module1.axmv();
            }
        }
        /// <summary>
        /// Reads the bitness flag from Module1 on each access and marshals it as a one-byte bool.
        /// </summary>
        public static bool Is64Bit
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Module1.axmx();
            }
        }
        /// <summary>
        /// Every image property passes a fixed upper-case resource name to GetImageResource and
        /// returns its Bitmap as is. If a resource is renamed, the matching string here must change
        /// with it.
        /// </summary>
        public static Bitmap ImageTelleRaLogoSmall
        {
            get
            {
                return GetImageResource("TELLERALOGOSMALL.PNG");
            }
        }
        public static Bitmap ImageTelleRaLogoLarge
        {
            get
            {
                return GetImageResource("TELLERALOGO.PNG");
            }
        }
        public static Bitmap ImageTelleRaUserLogoLarge
        {
            get
            {
                return GetImageResource("USERSLARGE.PNG");
            }
        }
        public static Bitmap ImageTelleRaUserLogoSmall
        {
            get
            {
                return GetImageResource("USERSSMALL.PNG");
            }
        }
        
        public static Bitmap ImageCheckboxChecked
        {
            get
            {
                return GetImageResource("CHECKBOXCHECKED.PNG");
            }
        }
        public static Bitmap ImageCheckboxUnchecked
        {
            get
            {
                return GetImageResource("CHECKBOXUNCHECKED.PNG");
            }
        }
        public static Bitmap ImageDropDownArrow
        {
            get
            {
                return GetImageResource("DROPDOWNARROW.PNG");
            }
        }
        
        public static Bitmap ImageClear
        {
            get
            {
                return GetImageResource("CLEARPIC.PNG");
            }
        }

        /// <summary>
        /// Step images use a STEP- prefix and client images a CLIENT- or CLIENTMENU- prefix.
        /// Property names and file names do not always match: ImageStepMagStripScanner loads
        /// STEP-MAGNETICSTRIPSWIPE.PNG.
        /// </summary>
        public static Bitmap ImageStepFileAttachment
        {
            get
            {
                return GetImageResource("STEP-FILEATTACHMENT.PNG");
            }
        }
        public static Bitmap ImageStepCamera
        {
            get
            {
                return GetImageResource("STEP-CAMERA.PNG");
            }
        }
        public static Bitmap ImageStepMagStripScanner
        {
            get
            {
                return GetImageResource("STEP-MAGNETICSTRIPSWIPE.PNG");
            }
        }
        public static Bitmap ImageStepSignature
        {
            get
            {
                return GetImageResource("STEP-SIGNATURE.PNG");
            }
        }
        public static Bitmap ImageStepFingerprintScanner
        {
            get
            {
                return GetImageResource("STEP-FINGERPRINTSCAN.PNG");
            }
        }
        public static Bitmap ImageStepBarcodeScanner
        {
            get
            {
                return GetImageResource("STEP-BARCODESCAN.PNG");
            }
        }
        public static Bitmap ImageStepSketchpad
        {
            get
            {
                return GetImageResource("STEP-SKETCHPAD.PNG");
            }
        }
        public static Bitmap ImageStepAudio
        {
            get
            {
                return GetImageResource("STEP-AUDIO.PNG");
            }
        }
        public static Bitmap ImageStepKeyboard
        {
            get
            {
                return GetImageResource("STEP-KEYBOARD.PNG");
            }
        }
        public static Bitmap ImageStepNumericKeypad
        {
            get
            {
                return GetImageResource("STEP-NUMERICKEYPAD.PNG");
            }
        }
        public static Bitmap ImageStepRFID
        {
            get
            {
                return GetImageResource("STEP-RFID.PNG");
            }
        }
        public static Bitmap ImageStepCalendar
        {
            get
            {
                return GetImageResource("STEP-CALENDAR.PNG");
            }
        }

        public static Bitmap ImageClientSyncIdle
        {
            get
            {
                return GetImageResource("CLIENTMENU-SYNCIDLE.PNG");
            }
        }
        public static Bitmap ImageClientSyncIdleFailedLastSync
        {
            get
            {
                return GetImageResource("CLIENTMENU-SYNCIDLELASTSYNCFAILED.PNG");
            }
        }
        public static Bitmap ImageClientSyncServerBusy
        {
            get
            {
                return GetImageResource("CLIENTMENU-SYNCIDLESERVERBUSY.PNG");
            }
        }
        public static Bitmap ImageClientSyncTransferring
        {
            get
            {
                return GetImageResource("CLIENTMENU-SYNCTRANSFERRING.PNG");
            }
        }
        public static Bitmap ImageClientResumeApp
        {
            get
            {
                return GetImageResource("CLIENT-RESUMEAPP.PNG");
            }
        }
        public static Bitmap ImageClientResumeAppCurrent
        {
            get
            {
                return GetImageResource("CLIENT-RESUMEAPPCURRENT.PNG");
            }
        }
        public static Bitmap ImageClientLogWarning
        {
            get
            {
                return GetImageResource("CLIENT-LOGWARNING.PNG");
            }
        }
        public static Bitmap ImageClientMenu
        {
            get
            {
                return GetImageResource("CLIENTMENU-MENU.PNG");
            }
        }
        public static Bitmap ImageClientHome
        {
            get
            {
                return GetImageResource("CLIENTMENU-HOME.PNG");
            }
        }

        public static Bitmap ImageClientBack
        {
            get
            {
                return GetImageResource("CLIENT-BACK.PNG");
            }
        }
        public static Bitmap ImageClientAdd
        {
            get
            {
                return GetImageResource("CLIENT-ADD.PNG");
            }
        }
        public static Bitmap ImageClientTrash
        {
            get
            {
                return GetImageResource("CLIENT-TRASH.PNG");
            }
        }
        public static Bitmap ImageFunctionStepTool
        {
            get
            {
                return GetImageResource("TOOL-FUNCTIONBUTTON.PNG");
            }
        }
        
        public static string CreateFileName(string Name, string Extension) {
            // Each of / \ " : ? * < > | is removed wherever it occurs, but only the two-character
            // CR LF pair is removed, so a lone CR or LF survives. Trim runs last, so " a/b? "
            // becomes "ab". A null Name throws NullReferenceException, and a Name made only of
            // removed characters yields an empty string.
            string fileName = Name.Replace("/", "").Replace(@"\", "").Replace("\"", "").Replace(":", "").Replace("?", "").Replace("*", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("\r\n", "").Trim();
            // A null or empty Extension adds nothing. Otherwise a leading dot is kept as given and
            // a missing one is supplied, so "txt" and ".txt" both give "ab.txt". Extension itself
            // is not cleaned.
            if ((Extension != null) && (Extension.Length > 0)) {
                if (Extension[0] == '.') {
                    fileName = fileName + Extension;
                } else {
                    fileName = fileName + "." + Extension;
                }
            }
            return fileName;
        }

        

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsBitSet(int Value, byte BitPosition)
        {
            // Masking with 0x1f keeps the shift in 0..31, the same range C# uses for int shifts,
            // so position 33 tests bit 1 and IsBitSet(2, 33) is true.
            return (((1 << (BitPosition & 0x1f)) & Value) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsBitSet(byte Value, byte BitPosition) {
            // Value is widened to int, so positions 8 to 31 test bits a byte never has and return
            // false. IsBitSet(5, 2) builds mask 4 and returns true.
            return (((1 << BitPosition) & Value) != 0);
        }

        public static int SetBit(int Value, byte BitPosition, [MarshalAs(UnmanagedType.U1)] bool SetValue)
        {
            // Setting ORs in the mask and clearing ANDs with its complement: SetBit(5, 1, true)
            // gives 7 and SetBit(5, 0, false) gives 4. Position 31 is the sign bit, so setting it
            // makes the result negative.
            if (SetValue)
            {
                return ((1 << (BitPosition & 0x1f)) | Value);
            }
            return (~(1 << (BitPosition & 0x1f)) & Value);
        }

        public static byte SetBit(byte Value, byte BitPosition, [MarshalAs(UnmanagedType.U1)] bool SetValue) {
            if (SetValue) {
                // Positions 0 to 7 behave like the int version, so SetBit(0x0F, 7, true) gives
                // 0x8F. For positions 8 to 31 the bit lies above the byte; when the cast
                // truncates, as in the default unchecked context, it is dropped and Value comes
                // back unchanged. Clearing at those positions also leaves Value unchanged.
                Value =(byte)( (1u << BitPosition) | Value);
            } else {
                Value = (byte)(~(1u << BitPosition) & Value);
            }
            return Value;
        }

        /// <summary>
        /// This proves whether or not a custom authentication plugin (DLL) has been provided.
        /// </summary>
        public static bool HasCustomAuthenticationPlugin
        {
            // Like the version values, the plugin flag is fetched from Module1 on each access, and
            // it is marshalled as a one-byte bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Module1.aiop();
            }
        }
    }
}
