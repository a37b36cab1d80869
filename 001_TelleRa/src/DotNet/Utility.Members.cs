namespace TelleRa.DotNet
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;

    public partial class Utility
    {
        /// <summary>
        /// The folder of the user's TelleRa files (settings, plugins, updates), ending with a
        /// directory separator. It is created on first use unless ChangeDocumentsPath set another.
        /// </summary>
        public static string DocumentsPath
        {
            get
            {
                if (documentsPath == null)
                {
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TelleRa");
                    Directory.CreateDirectory(path);
                    documentsPath = path + Path.DirectorySeparatorChar;
                }
                return documentsPath;
            }
        }

        /// <summary>
        /// Points DocumentsPath at another folder, as a server does at its application folder.
        /// </summary>
        public static void ChangeDocumentsPath(string Path)
        {
            documentsPath = Path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? Path : Path + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// This machine's id, made on first use and kept in the application settings (so reading
        /// it also writes the settings file once).
        /// </summary>
        public static string DeviceID
        {
            get
            {
                if (!AppSettings.HasSetting("DEVICE_ID"))
                {
                    AppSettings.SetSetting("DEVICE_ID", CreateGuid(false));
                    SaveAppSettings(true);
                }
                return AppSettings.GetSetting<string>("DEVICE_ID", null);
            }
        }

        /// <summary>
        /// A new unique id. NameSafe gives the 32 hex digits alone, usable inside names; otherwise
        /// the braced form "{xxxxxxxx-xxxx-...}".
        /// </summary>
        public static string CreateGuid(bool NameSafe)
        {
            return Guid.NewGuid().ToString(NameSafe ? "N" : "B").ToUpper();
        }

        /// <summary>
        /// The running software version as "Major.Minor.Point.Build".
        /// </summary>
        public static string CurrentVersion
        {
            get
            {
                return SoftwareVersionMajor + "." + SoftwareVersionMinor + "." + SoftwareVersionPoint + "." + SoftwareVersionBuild;
            }
        }

        /// <summary>
        /// A "Major.Minor.Point.Build" version as one number that orders like the version, each
        /// part weighted by 10000 (missing parts count as 0): "6.2.0.239" gives 6000200000239.
        /// </summary>
        public static double GetVersionAsDouble(string Version)
        {
            string[] pieces = Version.Split('.');
            double value = 0;
            for (int i = 0; i < 4; i++)
                value = value * 10000 + (i < pieces.Length ? double.Parse(pieces[i], System.Globalization.CultureInfo.InvariantCulture) : 0);
            return value;
        }

        public static bool CurrentVersionLarger(string Version)
        {
            return GetVersionAsDouble(CurrentVersion) > GetVersionAsDouble(Version);
        }

        /// <summary>
        /// Opens a file or URL with the program the system associates with it: on Unix, where
        /// Mono's shell execute opens no document, the desktop's opener xdg-open.
        /// </summary>
        public static void OpenDocument(string Document, string Arguments)
        {
            ProcessStartInfo info = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + Document + "\"") : new ProcessStartInfo(Document);
            if (Arguments != null)
                info.Arguments = Arguments;
            info.UseShellExecute = true;
            Process.Start(info);
        }

        /// <summary>
        /// True for a step reference of the form "{S:Step Name}".
        /// </summary>
        public static bool IsStep(string Value)
        {
            return Value != null && Value.StartsWith("{S:") && Value.EndsWith("}");
        }

        /// <summary>
        /// "{S:Step Name}" gives "Step Name"; any other value is returned as it is.
        /// </summary>
        public static string ConvertStepName(string Value)
        {
            return IsStep(Value) ? Value.Substring(3, Value.Length - 4) : Value;
        }

        public static string MakeStepName(string StepName)
        {
            return "{S:" + StepName + "}";
        }

        /// <summary>
        /// The distinct step names referenced as "{S:Step Name}" in the text, in order of first use.
        /// </summary>
        public static string[] GetStepReferences(string Text)
        {
            return GetTagReferences(Text, "{S:", "}");
        }

        /// <summary>
        /// The distinct names between StartTag and EndTag in the text, in order of first use; none
        /// for a null text.
        /// </summary>
        public static string[] GetTagReferences(string Text, string StartTag, string EndTag)
        {
            List<string> references = new List<string>();
            int start = Text == null ? -1 : Text.IndexOf(StartTag);
            while (start >= 0)
            {
                int end = Text.IndexOf(EndTag, start + StartTag.Length);
                if (end < 0)
                    break;
                string name = Text.Substring(start + StartTag.Length, end - start - StartTag.Length);
                if (!references.Contains(name))
                    references.Add(name);
                start = Text.IndexOf(StartTag, end + EndTag.Length);
            }
            return references.ToArray();
        }

        /// <summary>
        /// Splits the text at each Separator; RemoveEmpty drops blank items. Items are trimmed.
        /// </summary>
        public static string[] SplitString(string Text, string Separator, bool RemoveEmpty)
        {
            List<string> items = new List<string>();
            foreach (string item in Text.Split(new string[] { Separator }, StringSplitOptions.None))
            {
                if (!RemoveEmpty || item.Trim().Length > 0)
                    items.Add(item.Trim());
            }
            return items.ToArray();
        }

        /// <summary>
        /// Throws when the value lies below MinValue or above MaxValue (a null bound or value is
        /// not checked). Numbers and dates compare by value; a text's bounds are its length.
        /// </summary>
        public static void ValidateRange(TelleRa.DotNet.AppRuntime.ResultValue Value, TelleRa.DotNet.AppRuntime.ResultValue MinValue, TelleRa.DotNet.AppRuntime.ResultValue MaxValue)
        {
            if (Value == null || Value.IsNull)
                return;
            IComparable value = (IComparable)Value.GetValueAsObject();
            if (value is string)
                value = ((string)value).Length;
            if (MinValue != null && !MinValue.IsNull && value.CompareTo(Convert.ChangeType(MinValue.GetValueAsObject(), value.GetType())) < 0)
                throw new Exception("The value " + Value + " is less than the minimum of " + MinValue + ".");
            if (MaxValue != null && !MaxValue.IsNull && value.CompareTo(Convert.ChangeType(MaxValue.GetValueAsObject(), value.GetType())) > 0)
                throw new Exception("The value " + Value + " is more than the maximum of " + MaxValue + ".");
        }

        /// <summary>
        /// True when both are null or both hold the same bytes.
        /// </summary>
        public static bool BytesEqual(byte[] Bytes1, byte[] Bytes2)
        {
            if (Bytes1 == null || Bytes2 == null)
                return Bytes1 == Bytes2;
            if (Bytes1.Length != Bytes2.Length)
                return false;
            for (int i = 0; i < Bytes1.Length; i++)
            {
                if (Bytes1[i] != Bytes2[i])
                    return false;
            }
            return true;
        }

        public static string EncodeBytesToBase64(byte[] Bytes)
        {
            return Convert.ToBase64String(Bytes);
        }

        public static byte[] DecodeBytesFromBase64(string Text)
        {
            return Convert.FromBase64String(Text);
        }

        /// <summary>
        /// An image shipped in this assembly under its upper-case file name, e.g. "ARROWUP.PNG".
        /// Each image is loaded once and then shared, so callers must not dispose it.
        /// </summary>
        public static Bitmap GetImageResource(string Name)
        {
            lock (nativeImageCache)
            {
                Bitmap image;
                if (!nativeImageCache.TryGetValue(Name, out image))
                {
                    using (Stream stream = GetResourceStream("TelleRa.Images." + Name))
                        image = new Bitmap(stream);
                    nativeImageCache[Name] = image;
                }
                return image;
            }
        }

        /// <summary>
        /// The bytes of a sound shipped in this assembly, e.g. "SOUNDFILE_OK.MP3".
        /// </summary>
        public static byte[] GetSoundFileBytes(string Name)
        {
            using (Stream stream = GetResourceStream("TelleRa.Sounds." + Name))
            {
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
        }

        static Stream GetResourceStream(string Name)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Name);
            if (stream == null)
                throw new Exception("The resource \"" + Name + "\" is not in this program.");
            return stream;
        }
    }
}
