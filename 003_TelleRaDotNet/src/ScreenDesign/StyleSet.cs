/*
 * Holds an ordered list of StyleInfo objects for one SetType within a Theme, and keeps every
 * contained style pointing at the same theme. Styles enter either as copies of an existing
 * StyleInfo or are built from a live control's property values, storing only values that differ
 * from defaults. Mutations and lookups lock the list. Serialize writes a version byte, the set
 * type, a count and each style, and the internal constructor reads them back in the same order; it
 * needs a "PARENT_THEME" context on the serializer.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;
using System.Windows.Forms;
using System.Reflection;

namespace TelleRa.DotNet.ScreenDesign
{
    public class StyleSet : MFISerialize, IDisposable
    {
        private SetType setType;
        /// <summary>
        /// Copied into each StyleInfo it holds; ChangeParent keeps the two in step.
        /// </summary>
        internal Theme parentTheme = null;
        private List<StyleInfo> styles = new List<StyleInfo>();

        public StyleSet(SetType SetType, Theme ParentTheme)
        {
            parentTheme = ParentTheme;
            this.setType = SetType;
        }

        public SetType SetType { get { return setType; } }
        public Theme ParentTheme { get { return parentTheme; } }

        /// <summary>
        /// Moves the set and each of its styles to NewParent together, so no style keeps the old
        /// theme.
        /// </summary>
        internal void ChangeParent(Theme NewParent)
        {
            parentTheme = NewParent;
            foreach (StyleInfo info in styles)
            {
                info.parentTheme = NewParent;
            }
        }

        /// <summary>
        /// A NewPosition past the end is clamped to the last slot, and one before the start to
        /// the first; Index must be a valid position or this throws.
        /// </summary>
        public void MoveStyle(int Index, int NewPosition)
        {
            if (Index < 0 || Index > styles.Count - 1) throw new Exception("Cannot move style.  Invalid index.");

            int insertDestination = NewPosition;
            if (insertDestination > styles.Count - 1) insertDestination = styles.Count - 1;
            if (insertDestination < 0) insertDestination = 0;
            //Process the change
            lock (styles)
            {
                // Example for A,B,C,D moving index 0 to 2: insert at 3 gives A,B,C,A,D, and
                // removing index 0 leaves B,C,A,D with A at 2.
                StyleInfo theStyle = styles[Index];
                if (Index >= insertDestination) //Moving upper
                {
                    //First remove, then insert at the destination position
                    styles.RemoveAt(Index);
                    styles.Insert(insertDestination, theStyle);
                }
                else //Moving Lower
                {
                    //First insert the object at the position after the destination, then remove
                    styles.Insert(insertDestination + 1, theStyle);
                    styles.RemoveAt(Index);
                }
            }
        }

        public int Count { get { return styles.Count; } }

        public StyleInfo this[int Index]
        {
            get { return styles[Index]; }
        }
        /// <summary>
        /// Linear search returning the first style whose ID matches, or null when none does.
        /// </summary>
        public StyleInfo this[string ID]
        {
            get
            {
                lock (styles) //We're dealing with the list items so lock it
                {
                    foreach (StyleInfo info in styles)
                    {
                        if (info.ID == ID) return info;
                    }
                }
                return null;
            }
        }

        public void AddStyle(StyleInfo Style)
        {
            // The set stores the object returned by CopyAndMakeNew, not the argument, and points
            // it at this set's theme.
            StyleInfo ns = Style.CopyAndMakeNew();
            ns.parentTheme = this.parentTheme;
            lock (styles)
            {
                styles.Add(ns);
            }
        }

        /// <summary>
        /// Adds a setting to the styleset based on the current settings for the supplied control.  If a custom setting already
        /// exists that is the same as the default setting, it will be ignored (not reconstructed).
        /// </summary>
        public StyleInfo AddStyle(Control Control)
        {
            // Each supported property name maps to its default value; these keys decide which
            // control properties are captured.
            Dictionary<string, object> actualProps = StyleInfo.GetSupportedProperties(this.setType);
            Type t = Control.GetType();
            BindingFlags flags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;

            //Determine the unique name
            string StyleName = "New " + setType.GetDisplayAs(false) + " Style";
            lock (styles)
            {
                // With 2 existing styles the name becomes "New ... Style 3"; an empty set gets no
                // number.
                if (styles.Count >= 1) StyleName += " " + Convert.ToInt32(styles.Count + 1);
            }

            //Create her up
            StyleInfo nStyle = new StyleInfo(StyleName);
            GridStyle gridStyle = null;
            Dictionary<string, object> gridStyleProps = null;

            //Determine if our control is a MFGrid, and get the grid styles for them as applicable
            if (Control is ClientGridProxy)
            {
                gridStyle = ((ClientGridProxy)Control).GridStyle;
                gridStyleProps = StyleInfo.GetGridStyleProperties(gridStyle);
            }

            object defaultVal = null;
            object newVal = null;
            foreach (string key in actualProps.Keys)
            {
                PropertyInfo prop = t.GetProperty(key, flags);
                defaultVal = actualProps[key];
                if (key.StartsWith("GridStyle-"))
                {
                    newVal = gridStyleProps[key.ToUpper()];
                }
                else
                {
                    newVal = prop.GetValue(Control, null);
                }

                bool isDefault = false;
                bool isHandled = false;
                if (actualProps.ContainsKey(key))
                {
                    // These four properties are compared with the theme's DefaultStyle instead of
                    // the supported-property default, and when they differ from it they are stored
                    // even if they match defaultVal.
                    if (key == "Font" || key == "BackColor" || key == "BackColorBlend" || key == "ForeColor")
                    {
                        isHandled = true;
                        object globalDefault = parentTheme.DefaultStyle[key];
                        if (newVal != null && globalDefault != null && globalDefault.Equals(newVal))
                        {
                            isDefault = true;
                        }
                    }
                }

                if (!isDefault && !isHandled)
                {
                    // Other properties are stored only when they differ from the supported
                    // default; two nulls count as equal.
                    if (defaultVal == newVal || (defaultVal != null && newVal != null && defaultVal.Equals(newVal)))
                    {
                        isDefault = true;
                    }
                }

                if (!isDefault) nStyle.AddOrUpdateProperty(key, newVal);
            }

            nStyle.parentTheme = this.parentTheme;
            lock (styles)
            {
                styles.Add(nStyle);
                return nStyle;
            }
        }

        /// <summary>
        /// An Index at or past the end is ignored; the removed style is disposed.
        /// </summary>
        public void RemoveStyle(int Index)
        {
            lock (styles)
            {
                if (Index < styles.Count)
                {
                    StyleInfo info = styles[Index];
                    styles.RemoveAt(Index);
                    info.Dispose();
                }
            }
        }

        /// <summary>
        /// Scans the style set for empty StyleInfo sets and removes them.
        /// </summary>
        internal void RemoveEmptyStyles()
        {
            lock (styles)
            {
                // Walks backwards so removals do not shift entries still to be checked.
                for (int i = styles.Count - 1; i >= 0; i--)
                {
                    if (styles[i].Count == 0)
                        styles.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Disposes every style and empties the list, leaving the set with no theme.
        /// </summary>
        public void Dispose()
        {
            parentTheme = null;
            lock (styles)
            {
                foreach (StyleInfo info in styles)
                {
                    info.Dispose();
                }
                styles.Clear();
            }
        }

        public override string ToString()
        {
            return setType.GetDisplayAs(true);
        }

        public void Serialize(MFSerializer Serializer)
        {
            // The leading byte is a format version; the deserializing constructor reads and
            // discards it.
            Serializer.PushByte((byte)1);
            setType.Serialize(Serializer);
            lock (styles)
            {
                Serializer.PushInt32(styles.Count);
                foreach (StyleInfo info in styles)
                {
                    info.Serialize(Serializer);
                }
            }
        }

        internal StyleSet(MFSerializer Serializer)
        {
            // The parent theme must be supplied as serializer context, because it is not written
            // into the stream.
            if (Serializer.HasContext("PARENT_THEME"))
            {
                parentTheme = (Theme)Serializer.GetContext("PARENT_THEME");
            }
            else
            {
                throw new Exception("Style sets cannot be deserialized without a parent theme.");
            }
            Serializer.GetByte();
            setType = new SetType(Serializer);
            int count = Serializer.GetInt32();
            for (int i = 0; i < count; i++)
            {
                StyleInfo info = new StyleInfo(Serializer);
                styles.Add(info);
            }
        }
    }
}
