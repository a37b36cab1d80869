/*
 * Holds a named theme made of a default control style, a page style, and style sets keyed by the
 * text key of their set type. A style lookup for a control builds its set type, takes the set's
 * first style as that control's default and merges it over the theme default. It falls back to a
 * clone of the default or page style. The sets dictionary is locked for lookups, changes and
 * serialization. SaveToBytes writes through Serialize and Revert reads back through the internal
 * deserializing constructor, so both must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using TelleRa.DotNet.Serialization;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    public class Theme:MFISerialize
    {
        private string name;
        private string description;
        private string releaseInfo;
        private StyleInfo defaultStyle;
        private StyleInfo pageStyle;
        /// <summary>
        /// Keyed by SetType.Key; GetOrCreateSet creates each StyleSet with this theme as its
        /// parent.
        /// </summary>
        private Dictionary<string, StyleSet> sets;
        private Bitmap themeThumbnail;

        /// <summary>
        /// A new theme starts with a default style and a page style tied to this theme, plus a
        /// button set and a checkbox set holding one style each; a null or empty name becomes "New
        /// Theme".
        /// </summary>
        public Theme(string Name="New Theme") : base()
        {
            this.name = string.IsNullOrEmpty(Name) ? "New Theme" : Name;
            this.description = "A new theme with only default styling.";
            // The release text records the creation date in the current culture's short date
            // format.
            this.releaseInfo = "Created " + DateTime.Now.ToShortDateString();
            this.sets = new Dictionary<string, StyleSet>();

            this.defaultStyle = new StyleInfo("Default Control Style");
            this.defaultStyle.parentTheme = this;
            defaultStyle.AddOrUpdateProperty("FONT", new Font("Arial", 9));
            defaultStyle.AddOrUpdateProperty("BACKCOLOR", Color.Transparent);
            defaultStyle.AddOrUpdateProperty("FORECOLOR", Color.Black);

            this.pageStyle = new StyleInfo("Page Style");
            this.pageStyle.parentTheme = this;
            pageStyle.AddOrUpdateProperty("BACKCOLOR", Color.White);
            pageStyle.AddOrUpdateProperty("SIZABLE", true);
            pageStyle.AddOrUpdateProperty("ALLOWAUTOMATICPAGINATION", false);
            pageStyle.AddOrUpdateProperty("BACKGROUNDIMAGE", new NoImage());


            StyleInfo BTN = new StyleInfo("Default Button Style");
            BTN.AddOrUpdateProperty("BackColor", Color.WhiteSmoke);
            BTN.AddOrUpdateProperty("BackColorBlend", Color.Silver);
            BTN.AddOrUpdateProperty("EditBorderColor", Color.DimGray);
            BTN.AddOrUpdateProperty("CornerWidth", 0.0625);
            BTN.AddOrUpdateProperty("LineSize", 0.75);
            BTN.AddOrUpdateProperty("Size", new Size(100, 28));
            // GetOrCreateSet adds a set on first use, so this call and the checkbox one below each
            // add a new set to the empty dictionary.
            this.GetOrCreateSet(new SetType(ControlType.Step, StepStyle.FunctionButton, ShapeStyle.Rectangle)).AddStyle(BTN);

            StyleInfo CB = new StyleInfo("Default Checkbox Style");
            CB.AddOrUpdateProperty("LabelPosition", LabelPosition.Below);
            this.GetOrCreateSet(new SetType(ControlType.Step, StepStyle.CheckBox, ShapeStyle.Rectangle)).AddStyle(CB);
        }
        public string Name
        {
            get { return this.name; }
            // A null value is stored as an empty string, here and in the two properties below.
            set { this.name = value == null ? "" : value; }
        }
        public string Description
        {
            get { return this.description; }
            set { this.description = value == null ? "" : value; }
        }
        public string ReleaseInformation
        {
            get { return this.releaseInfo; }
            set { this.releaseInfo = value == null ? "" : value; }
        }
        public Bitmap Thumbnail
        {
            get { return this.themeThumbnail; }
            set { this.themeThumbnail = value; }
        }
        public StyleInfo DefaultStyle
        {
            get { return this.defaultStyle; }
            // Assigning copies the given style's properties into the existing object, so the
            // instance and its parentTheme link stay the same; a null value is ignored.
            set
            {
                if (value != null)
                    this.defaultStyle.ReplaceProperties(value);
            }
        }
        public StyleInfo PageStyle
        {
            get { return this.pageStyle; }
            set
            {
                if (value != null)
                    this.pageStyle.ReplaceProperties(value);
            }
        }

        public int Count
        {
            get { return sets.Count; }
        }

        /// <summary>
        /// Returns a snapshot of the set types taken under the lock; later changes to the theme do
        /// not alter this list.
        /// </summary>
        public List<SetType> Sets
        {
            get {
                List<SetType> Ret = new List<SetType>();
                lock (this.sets)
                {
                    foreach (string Key in this.sets.Keys)
                    {
                        Ret.Add(this.sets[Key].SetType);
                    }
                }
                return Ret;
            }
        }

        public bool HasSet(SetType SetType)
        {
            bool Ret;
            lock (this.sets)
            {
                Ret = this.sets.ContainsKey(SetType.Key);
            }
            return Ret;
        }

        /// <summary>
        /// Returns the existing set for the type's key or adds an empty one. Callers that must not
        /// add sets check HasSet first.
        /// </summary>
        public StyleSet GetOrCreateSet(SetType SetType)
        {
            StyleSet SSN = null;
            string Key = SetType.Key;
            lock (this.sets)
            {
                if (this.sets.ContainsKey(Key))
                {
                    SSN = this.sets[Key];
                }
                else
                {
                    SSN = new StyleSet(SetType, this);
                    this.sets.Add(Key, SSN);
                }
            }

            return SSN;
        }

        public void RemoveSet(SetType SetType)
        {
            lock (this.sets)
            {
                if (this.sets.ContainsKey(SetType.Key))
                {
                    this.sets.Remove(SetType.Key);
                }
            }
        }

        /// <summary>
        /// Empty styles are removed from every set first; then, if asked, any set left with no
        /// styles is removed. Keys are collected before removal because a Dictionary cannot be
        /// changed while it is being enumerated.
        /// </summary>
        public void Revalidate(bool RemoveEmptySets)
        {
            lock (this.sets)
            {
                foreach (StyleSet SS in this.sets.Values)
                {
                    SS.RemoveEmptyStyles();
                }
            }

            lock (this.sets)
            {
                if (RemoveEmptySets)
                {
                    List<string> EmptySets = new List<string>();
                    foreach (string S in this.sets.Keys)
                    {
                        if (this.sets[S].Count == 0)
                            EmptySets.Add(S);
                    }
                    foreach (string Key in EmptySets)
                        this.sets.Remove(Key);
                }

            }
        }

        /// <summary>
        /// Searches every set in dictionary order and returns the first style with the ID, setting
        /// Set to the set that holds it; when no set has it, both the result and Set are null.
        /// </summary>
        public StyleInfo GetStyle(string StyleID, ref StyleSet Set)
        {
            StyleSet Found = null;
            StyleSet SS = null;
            StyleInfo Ret = null;
            lock (this.sets)
            {
                foreach (string S in this.sets.Keys)
                {
                    SS = sets[S];
                    Ret = SS[StyleID];
                    if (Ret != null)
                    {
                        Found = SS;
                        break;
                    }
                }
            }

            Set = Found;
            return Ret;
        }

        /// <summary>
        /// Null controls and baseForm instances get the page style; other controls resolve through
        /// their SetType.
        /// </summary>
        public StyleInfo GetDefaultStyleForControl(System.Windows.Forms.Control Control)
        {
            if (Control == null)
            {
                return GetDefaultStyleForSetType(null);
            }
            else if (Control is baseForm)
            {
                return GetDefaultStyleForSetType(null);
            }
            else
            {
                return GetDefaultStyleForSetType(new SetType(Control));
            }
        }

        public StyleInfo GetDefaultStyleForControl(MFControl Control)
        {
            if (Control == null)
            {
                return GetDefaultStyleForSetType(null);
            }
            else
            {
                return GetDefaultStyleForSetType(new SetType(Control));
            }
        }

        private StyleInfo GetDefaultStyleForSetType(SetType SetType)
        {
            StyleInfo Ret = null;
            try
            {
                // A null set type stands for a page, so the page style is cloned.
                if (SetType == null)
                    return this.pageStyle.Clone();

                // HasSet is checked first so the lookup never adds an empty set. The set's first
                // style acts as the control's default and is merged over the theme default.
                if (SetType != null && this.HasSet(SetType))
                {
                    StyleSet SS = this.GetOrCreateSet(SetType);
                    if (SS != null && SS.Count > 0)
                    {
                        Ret = StyleInfo.CreatedMergedStyle(this.defaultStyle, SS[0]);
                    }
                }
            }
            catch { }

            // When there is no set, the set is empty, or any step throws, the caller gets a clone
            // of the default style.
            if (Ret == null)
                return this.defaultStyle.Clone();
            return Ret;
        }

        /// <summary>
        /// A Form gets only the page style clone. Other controls get one merged style per style in
        /// their set, in set order. With no styles, the list holds a default-style clone only if
        /// IncludeDefaultIfNone is true, and is otherwise empty.
        /// </summary>
        public List<StyleInfo> GetAllStylesForControl(System.Windows.Forms.Control Control, bool IncludeDefaultIfNone)
        {
            List<StyleInfo> Ret = new List<StyleInfo>();
            if (Control is System.Windows.Forms.Form)
                Ret.Add(this.pageStyle.Clone());
            else
            {
                List<SetType> SETS = new List<SetType>();
                SETS.Add(new SetType(Control));
                foreach (SetType T in SETS)
                {
                    if (this.HasSet(T))
                    {
                        StyleSet SS = this.GetOrCreateSet(T);
                        if (SS != null && SS.Count > 0)
                        {
                            int Len = SS.Count;
                            for (int i = 0; i < Len; i++)
                            {
                                Ret.Add(StyleInfo.CreatedMergedStyle(this.defaultStyle, SS[i]));
                            }
                        }
                    }
                }

                if (Ret.Count == 0)
                {
                    if (IncludeDefaultIfNone)
                    {
                        Ret.Add(this.defaultStyle.Clone());
                    }
                }
            }
            return Ret;
        }

        public byte[] SaveToBytes()
        {
            MFSerializer Ser = null;
            try
            {
                // Close returns the written byte array; on failure the serializer is closed and
                // the exception rethrown.
                Ser = new MFSerializer(false, true);
                this.Serialize(Ser);
                return Ser.Close();
            }
            catch
            {
                Ser.Close();
                throw;
            }
        }

        public void Revert(byte[] SavedBytes)
        {
            MFSerializer Ser = null;
            try
            {
                Ser = new MFSerializer(SavedBytes, false);
                // The bytes are first read into a separate Theme, so a read failure leaves this
                // theme unchanged.
                Theme T = new Theme(Ser);
                Ser.Close();
                Ser = null;

                this.name = T.name;
                this.description = T.description;
                this.releaseInfo = T.releaseInfo;
                this.themeThumbnail = T.themeThumbnail;
                // The style objects keep their identity; only their properties are replaced.
                this.defaultStyle.ReplaceProperties(T.defaultStyle);
                this.pageStyle.ReplaceProperties(T.pageStyle);

                // The old sets are kept aside so they can be restored if moving the loaded sets
                // fails.
                Dictionary<string, StyleSet> OLD = new Dictionary<string, StyleSet>();
                foreach (string K in this.sets.Keys)
                {
                    OLD.Add(K, this.sets[K]);
                }

                try
                {
                    this.sets = new Dictionary<string, StyleSet>();
                    foreach (string K in T.sets.Keys)
                    {
                        this.sets.Add(K, T.sets[K]);
                    }
                    // The loaded sets now belong to this theme. The temporary theme's dictionary
                    // is emptied and each set is re-parented to this instance before the old sets
                    // are disposed.
                    T.sets.Clear();

                    foreach (StyleSet SS in this.sets.Values)
                        SS.ChangeParent(this);

                    foreach (StyleSet SS in OLD.Values)
                        SS.Dispose();
                    OLD.Clear();
                }
                catch
                {
                    // On failure the previous sets are put back and re-parented, and the exception
                    // is rethrown.
                    this.sets = new Dictionary<string, StyleSet>();
                    foreach (string K in OLD.Keys)
                    {
                        this.sets.Add(K, OLD[K]);
                    }
                    foreach (StyleSet SS in this.sets.Values)
                        SS.ChangeParent(this);

                    throw;
                }

                T = null;
            }
            catch
            {
                // The serializer is still open here only if the read failed before it was closed
                // above.
                if (Ser != null)
                    Ser.Close();
                throw;
            }
        }

        public void Serialize(MFSerializer Serializer)
        {
            // The order written here must match the deserializing constructor: version byte 2, the
            // marker "MFTHEME", name, description and release text. Then comes a 0/1 thumbnail
            // flag, with the image after a 1. After that come the default and page styles, the set
            // count, and each key followed by its set.
            Serializer.PushByte(2);
            Serializer.PushString("MFTHEME");
            Serializer.PushString(this.name);
            Serializer.PushString(this.description);
            Serializer.PushString(this.releaseInfo);
            if (this.themeThumbnail == null)
                Serializer.PushByte(0);
            else
            {
                Serializer.PushByte(1);
                Serializer.PushImage(this.themeThumbnail);
            }
            this.defaultStyle.Serialize(Serializer);
            this.pageStyle.Serialize(Serializer);

            lock (this.sets)
            {
                Serializer.PushInt32(this.sets.Count);
                foreach (string Key in this.sets.Keys)
                {
                    Serializer.PushString(Key);
                    this.sets[Key].Serialize(Serializer);
                }
            }
        }

        internal Theme(MFSerializer Serializer)
        {
            byte ver = Serializer.GetByte();
            // Data without the marker is rejected before any theme fields are read.
            if (Serializer.GetString() != "MFTHEME") throw new Exception("This is not a valid TelleRa theme file.");
            // The theme is registered as the serializer's PARENT_THEME context while the nested
            // styles and sets are read, and removed after the last set.
            Serializer.AddContext("PARENT_THEME", this);
            this.name = Serializer.GetString();
            this.description = Serializer.GetString();
            this.releaseInfo = Serializer.GetString();
            // Version 1 data has no thumbnail flag or image, so the thumbnail is left null.
            if (ver >= 2)
            {
                if (Serializer.GetByte() == 1)
                {
                    this.themeThumbnail = Serializer.GetImage();
                }
                else
                {
                    this.themeThumbnail = null;
                }
            }
            else
            {
                this.themeThumbnail = null;
            }
            this.defaultStyle = new StyleInfo(Serializer);
            this.pageStyle = new StyleInfo(Serializer);
            // Page styles read without a BACKGROUNDIMAGE property get the NoImage placeholder, the
            // same value a new theme starts with.
            if (!this.pageStyle.HasProperty("BACKGROUNDIMAGE"))
                this.pageStyle.AddOrUpdateProperty("BACKGROUNDIMAGE", new NoImage());

            int Count = Serializer.GetInt32();
            this.sets = new Dictionary<string, StyleSet>();
            for (int i = 0; i < Count; i++)
            {
                // Set keys are taken as stored rather than rebuilt from each set's type.
                string Key = Serializer.GetString();
                this.sets.Add(Key, new StyleSet(Serializer));
            }
            Serializer.RemoveContext("PARENT_THEME");
        }
    }
}
