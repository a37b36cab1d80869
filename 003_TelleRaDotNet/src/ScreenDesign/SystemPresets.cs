/*
 * Reads layout presets once from an embedded text resource, caches them in a static list, and
 * answers queries by layout type and by exact system-tag list. Each accepted line becomes a
 * SystemPresetEntry, which parses nine ';'-separated fields before a '|' and a ';'-separated tag
 * list after it. It also loads a named preset picture from embedded resources. The shared
 * custom-preset picture is likewise loaded on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Globalization;

using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    public class SystemPresets
    {
        /// <summary>
        /// Both caches stay null until first needed; presets is filled by the first GetPresets or
        /// FindPreset call and never reloaded.
        /// </summary>
        private static Bitmap imageCustom = null;
        private static List<SystemPresetEntry> presets = null;

        public static List<SystemPresetEntry> GetPresets(ScreenLayoutType LayoutType)
        {
            if (presets == null) LoadPresets();
            // Each call returns a new list, in file order, holding only the entries for the given
            // layout type; the list is empty when none match.
            List<SystemPresetEntry> Ret = new List<SystemPresetEntry>();
            foreach (SystemPresetEntry Preset in presets)
            {
                if (Preset.LayoutType == LayoutType)
                    Ret.Add(Preset);
            }
            return Ret;
        }

        public static SystemPresetEntry FindPreset(ScreenLayoutType LayoutType, List<string> SystemTags)
        {
            if (presets == null) LoadPresets();
            foreach (SystemPresetEntry Preset in presets)
            {
                // The first entry in file order whose layout type matches and whose tags equal
                // SystemTags in the same order is returned; otherwise the result is null.
                if (Preset.LayoutType == LayoutType && Preset.HasSameTags(SystemTags))
                    return Preset;
            }
            return null;
        }

        private static void LoadPresets()
        {
            presets = new List<SystemPresetEntry>();
            string Data;
            using (StreamReader RDR = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.ScreenDesign.SystemPresets.txt")))
            {
                Data = RDR.ReadToEnd();
            }

            StringReader SR = new StringReader(Data);
            string Line = SR.ReadLine();
            // Reading stops at the end of the text or at the first empty or whitespace-only line,
            // so presets placed after a blank line are never loaded.
            while (Line != null && Line.Trim().Length > 0)
            {
                try
                {
                    // Lines starting with // and lines shorter than two characters are skipped. A
                    // line that fails to parse is dropped silently by the empty catch.
                    if (Line.Length >= 2 && Line.Substring(0, 2) != "//")
                        presets.Add(new SystemPresetEntry(Line));
                }
                catch { }
                Line = SR.ReadLine();
            }

            SR.Close();
        }


        public static Bitmap ImageCustom
        {
            get
            {
                if (imageCustom == null)
                {
                    // The bitmap is created once, and the same instance is returned to every
                    // caller.
                    imageCustom = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.ScreenDesign.Pictures.MFPRESET_CUSTOM.png"));
                }
                return imageCustom;
            }
        }
    }

    public class SystemPresetEntry
    {
        public ScreenLayoutType LayoutType;
        public string Category;
        public bool Sizable;
        public bool SupportsMultiplePageViews;
        public string DisplayName;
        public string NewLayoutDefaultName;
        public Bitmap PresetImage;
        public SizeF DefaultPortraitSize;
        public SizeF DefaultLandscapeSize;
        public List<string> SystemTags;

        public SystemPresetEntry(string PresetLine)
        {
            // The '|' must exist and must not be the first character. A line "…|x;;y" splits into
            // the preset part and tags ["x","y"], with empty tags removed; otherwise the
            // constructor throws and LoadPresets drops the line.
            int Index = PresetLine.IndexOf("|");
            string Tags;
            if (Index > 0)
            {
                Tags = PresetLine.Substring(Index + 1, PresetLine.Length - (Index + 1));
                PresetLine = PresetLine.Substring(0, Index);
                this.SystemTags = new List<string>(Tags.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }
            else
            {
                throw new Exception("Invalid preset line.  No | found or system tags corrupt");
            }

            // The preset part must split into exactly nine fields with empty ones kept, so an
            // empty field still counts toward the nine.
            string[] Parts = PresetLine.Split(new char[] { ';' }, StringSplitOptions.None);
            if (Parts.Length != 9)
            {
                throw new Exception("9 preset elements expected.  Missing preset element.");
            }

            // The number passes through a byte cast, which keeps only the low 8 bits, so 257
            // becomes 1 before the conversion to ScreenLayoutType.
            this.LayoutType = (ScreenLayoutType)(byte)Convert.ToInt32(Parts[0]);
            this.Category = Parts[1];
            // These flags are true only for the value 1; any other integer gives false, and a
            // non-number throws.
            this.Sizable = Convert.ToInt32(Parts[2]) == 1;
            this.SupportsMultiplePageViews = Convert.ToInt32(Parts[3]) == 1;
            this.DisplayName = Parts[4];
            string BMPURL = Parts[5];
            if (BMPURL.Length > 0)
            {
                this.PresetImage = GetBitmap(BMPURL);
            }
            else
            {
                this.PresetImage = null;
            }
            this.NewLayoutDefaultName = Parts[6];

            string Pt = Parts[7];
            // Sizes default to 2×3 for portrait and 3×2 for landscape. A default is kept when its
            // field does not hold exactly two comma-separated numbers or fails to parse. Numbers
            // are read with the invariant culture, so "2.5,4" gives 2.5×4.
            DefaultPortraitSize = new SizeF(2, 3);
            try
            {
                string[] WH = Pt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (WH.Length == 2)
                    DefaultPortraitSize = new SizeF(Convert.ToSingle(WH[0], CultureInfo.InvariantCulture), Convert.ToSingle(WH[1], CultureInfo.InvariantCulture));
            }
            catch { }

            Pt = Parts[8];
            DefaultLandscapeSize = new SizeF(3, 2);
            try
            {
                string[] WH = Pt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (WH.Length == 2)
                    DefaultLandscapeSize = new SizeF(Convert.ToSingle(WH[0], CultureInfo.InvariantCulture), Convert.ToSingle(WH[1], CultureInfo.InvariantCulture));
            }
            catch { }
        }

        private Bitmap GetBitmap(string URL)
        {
            try
            {
                // Only names starting with MFPRESET_ are loaded, from the Pictures resource
                // folder; other names or a failed load give null.
                if (URL.StartsWith("MFPRESET_"))
                {
                    return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.ScreenDesign.Pictures." + URL));
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Lists match only when their counts are equal and the strings are identical at every
        /// position, so order and case matter; a null argument throws.
        /// </summary>
        public bool HasSameTags(List<string> SystemTags)
        {
            if (SystemTags.Count == this.SystemTags.Count)
            {
                for (int i = 0; i < SystemTags.Count; i++)
                {
                    if (this.SystemTags[i] != SystemTags[i])
                        return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Joins the tags with ';' and strips the trailing separator: ["a","b"] gives "a;b", and no
        /// tags give an empty string.
        /// </summary>
        public string SystemTagsText
        {
            get {
                string Ret = "";
                foreach (string T in this.SystemTags)
                { Ret += T + ";"; }

                if (Ret.Length > 0 && Ret[Ret.Length - 1] == ';')
                    Ret = Ret.Substring(0, Ret.Length - 1);

                return Ret;
            }
        }
    }
}
