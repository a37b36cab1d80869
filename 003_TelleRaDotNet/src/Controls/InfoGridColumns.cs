/*
 * Describes the columns of an InfoGrid and stores that layout as a base64 string. Once SetParent
 * links the collection to a grid, Add, Insert, Remove, RemoveAt and the indexer each call
 * InfoGrid.BindGrid straight after the change. GetSetupState writes a format version, the column
 * count and each column's own versioned bytes. The string constructor reads that back and falls
 * back to three default columns if reading fails. InfoGridColumnsConverter makes the designer
 * build the collection from that string, and InfoGridColumnsEditor rebinds the grid after an edit.
 * InfoGridBitmap holds an image with its alignment and an optional display size cap.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Controls
{
    [TypeConverter(typeof(InfoGridColumnsConverter))]
    public class InfoGridColumns : CollectionBase
    {
        /// <summary>
        /// Null until SetParent is called. While it is null, changes to the collection do not
        /// trigger a rebind.
        /// </summary>
        internal InfoGrid parent;

        public InfoGridColumns()
        {
            CreateDefaults();
        }

        private void CreateDefaults()
        {
            // Cleared first so the result is exactly three columns, whatever the list held before.
            // The string constructor relies on this when it falls back after a partial read.
            this.Clear();

            this.Add(new InfoGridColumnSetup("Column 1", 96, true));
            this.Add(new InfoGridColumnSetup("Column 2", 96, true));
            this.Add(new InfoGridColumnSetup("Column 3", 96, true));
        }

        public InfoGridColumns(string[] DisplayNames, int[] DefaultWidths, bool[] Visibility)
        {
            if (DisplayNames == null || DefaultWidths == null)
                throw new Exception("Display names and default widths for the columns must be specified.");
            // && binds tighter than ||, so the widths must always match the names, while the
            // visibility array is checked only when one is given. Example: names {"A","B"}, widths
            // {50,80} and null visibility give two visible columns.
            if (DisplayNames.Length != DefaultWidths.Length || Visibility != null && DisplayNames.Length != Visibility.Length)
                throw new Exception("The number of columns between the arrays does not match.  All must have the same number of columns.");

            this.Clear();
            for (int i = 0; i < DisplayNames.Length; ++i)
                this.Add(new InfoGridColumnSetup(DisplayNames[i], DefaultWidths[i], Visibility == null || Visibility[i]));
        }

        /// <summary>
        /// Builds a new array on every call, indexed in the same order as the collection.
        /// ColumnVisibility below works the same way.
        /// </summary>
        internal int[] ColumnWidths
        {
            get
            {
                int[] columnWidths = new int[List.Count];
                for (int i = 0; i < List.Count; ++i)
                    columnWidths[i] = this[i].DefaultWidth;
                return columnWidths;
            }
        }

        internal bool[] ColumnVisibility
        {
            get
            {
                bool[] columnVisibility = new bool[List.Count];
                for (int i = 0; i < List.Count; ++i)
                    columnVisibility[i] = this[i].Visible;
                return columnVisibility;
            }
        }

        internal void SetParent(InfoGrid ParentGrid)
        {
            parent = ParentGrid;
        }

        public void Add(InfoGridColumnSetup ColumnSetup)
        {
            // The grid is rebound after each single change, so adding n columns one by one rebinds
            // n times.
            List.Add(ColumnSetup);
            if (parent != null)
                parent.BindGrid();
        }

        public void Insert(int Index, InfoGridColumnSetup ColumnSetup)
        {
            List.Insert(Index, ColumnSetup);
            if (parent != null)
                parent.BindGrid();
        }

        public void Remove(InfoGridColumnSetup ColumnSetup)
        {
            List.Remove(ColumnSetup);
            if (parent != null)
                parent.BindGrid();
        }

        public void RemoveAt(int Index)
        {
            List.RemoveAt(Index);
            if (parent != null)
                parent.BindGrid();
        }

        public InfoGridColumnSetup this[int Index]
        {
            get
            {
                return (InfoGridColumnSetup)List[Index];
            }
            set
            {
                List[Index] = value;
                if (parent != null)
                    parent.BindGrid();
            }
        }

        public string GetSetupState()
        {
            MFSerializer s = new MFSerializer(false);
            s.PushByte(1);   // version number

            // Layout: a version byte of 1, an Int32 column count, then each column's GetBytes
            // block added with PushBytes. The string constructor reads the fields back in this
            // same order.
            s.PushInt32(List.Count);
            for (int i = 0; i < List.Count; ++i)
                s.PushBytes(this[i].GetBytes());

            return Convert.ToBase64String(s.Close()); 
        }

        public InfoGridColumns(string SetupState)
        {
            MFSerializer s = null;

            try
            {
                byte[] data = Convert.FromBase64String(SetupState);
                s = new MFSerializer(data, false);
                byte version = s.GetByte();

                int count = s.GetInt32();

                // Writes to List directly, so BindGrid is not called during construction. The
                // parent is not set at this point in any case.
                this.List.Clear();
                for (int i = 0; i < count; ++i)
                    this.List.Add(new InfoGridColumnSetup(s.GetBytes()));
            }
            catch
            {
                CreateDefaults();
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    s = null;
                }
            }
        }
    }

    public class InfoGridColumnSetup
    {
        /// <summary>
        /// Null is allowed. ToString shows null as an empty string, and GetBytes writes a flag byte
        /// so that null survives a save and load.
        /// </summary>
        private string displayName;
        private int defaultWidth;
        private bool visible;
        private bool autoCheck;
        private StringAlignment horizontalAlignment = StringAlignment.Near;
        private StringAlignment verticalAlignment = StringAlignment.Center;

        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }
        }

        public int DefaultWidth
        {
            get
            {
                return defaultWidth;
            }
            set
            {
                defaultWidth = value;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public StringAlignment HorizontalAlignment
        {
            get
            {
                return horizontalAlignment;
            }
            set
            {
                horizontalAlignment = value;
            }
        }

        public StringAlignment VerticalAlignment
        {
            get
            {
                return verticalAlignment;
            }
            set
            {
                verticalAlignment = value;
            }
        }

        public bool AutoCheck
        {
            get
            {
                return autoCheck;
            }
            set
            {
                autoCheck = value;
            }
        }

        public InfoGridColumnSetup()
        {
            displayName = "New Column";
            defaultWidth = 96;
            visible = true;
        }

        public InfoGridColumnSetup(string DisplayName, int DefaultWidth, bool Visible)
        {
            displayName = DisplayName;
            defaultWidth = DefaultWidth;
            visible = Visible;
        }

        public override string ToString()
        {
            return displayName ?? "";
        }

        internal byte[] GetBytes()
        {
            MFSerializer s = new MFSerializer(false);
            // Version 4 block: a version byte, then a flag byte (1 means a name follows), the name
            // if present, an Int32 width, the visible flag, horizontal and vertical alignment
            // bytes, and autoCheck. The byte constructor reads fields according to this version
            // number.
            s.PushByte(4);  // version number

            if (displayName != null)
            {
                s.PushByte(1);  // has display name
                s.PushString(displayName);
            }
            else
                s.PushByte(0);  // no display name

            s.PushInt32(defaultWidth);
            s.PushBoolean(visible);
            s.PushByte((byte)horizontalAlignment);
            s.PushByte((byte)verticalAlignment);
            s.PushBoolean(autoCheck);

            return s.Close(); 
        }

        /// <summary>
        /// Has no catch of its own, so bad data throws into the caller. InfoGridColumns(string)
        /// turns that into the default columns.
        /// </summary>
        internal InfoGridColumnSetup(byte[] SetupInfo)
        {
            MFSerializer s = null;

            try
            {
                s = new MFSerializer(SetupInfo, false);
                byte version = s.GetByte();

                // Only the value 1 means a name follows. Any other flag leaves displayName null,
                // matching how GetBytes writes a null name.
                if (s.GetByte() == 1)
                    displayName = s.GetString();

                defaultWidth = s.GetInt32();
                visible = s.GetBoolean();

                // Data below version 2 holds no alignments, so such columns keep the field
                // defaults of Near and Center. Below version 4, autoCheck stays false.
                if (version >= 2)
                {
                    horizontalAlignment = (StringAlignment)s.GetByte();
                    verticalAlignment = (StringAlignment)s.GetByte();
                }

                if (version >= 4)
                    autoCheck = s.GetBoolean();
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                    s = null;
                }
            }
        }
    }

    /// <summary>
    /// An image for a grid cell, with its alignment and an optional maximum width and height. Both
    /// maximums are stored as -1 when they mean no limit.
    /// </summary>
    public class InfoGridBitmap
    {
        internal StringAlignment HorizontalAlignment;
        internal StringAlignment VerticalAlignment = StringAlignment.Center;
        internal Bitmap Bitmap;
        internal int MaxWidth = -1;
        internal int MaxHeight = -1;

        public InfoGridBitmap(Bitmap Bitmap, StringAlignment HorizontalAlignment, StringAlignment VerticalAlignment,
            int MaxWidth, int MaxHeight)
        {
            this.Bitmap = Bitmap;
            this.HorizontalAlignment = HorizontalAlignment;
            this.VerticalAlignment = VerticalAlignment;
            // Any value below 1 (zero or negative) is turned into -1, which DisplaySize reads as
            // no limit in that dimension.
            this.MaxWidth = MaxWidth < 1 ? -1 : MaxWidth;
            this.MaxHeight = MaxHeight < 1 ? -1 : MaxHeight;
        }

        public InfoGridBitmap(Bitmap Bitmap, StringAlignment HorizontalAlignment, StringAlignment VerticalAlignment)
        {
            this.Bitmap = Bitmap;
            this.HorizontalAlignment = HorizontalAlignment;
            this.VerticalAlignment = VerticalAlignment;
            this.MaxWidth = MaxWidth < 1 ? -1 : MaxWidth;
            this.MaxHeight = MaxHeight < 1 ? -1 : MaxHeight;
        }

        /// <summary>
        /// Each dimension is either the bitmap's own size or the stored maximum. It is never the
        /// smaller of the two. Example: a 32x32 bitmap with MaxWidth 16 and MaxHeight -1 gives
        /// 16x32. The bitmap's lock is held while its width and height are read.
        /// </summary>
        public Size DisplaySize
        {
            get
            {
                lock (Bitmap)
                    return new Size(MaxWidth < 1 ? Bitmap.Width : MaxWidth, MaxHeight < 1 ? Bitmap.Height : MaxHeight);
            }
        }
    }

    public class InfoGridColumnsConverter : TypeConverter
    {
        /// <summary>
        /// Saying yes to InstanceDescriptor lets the form designer write the collection into
        /// generated code.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            else
                return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                // Generated code is a call to the InfoGridColumns(string) constructor, with the
                // base64 text from GetSetupState as its argument. Any column detail that the setup
                // state leaves out is lost at design time.
                ConstructorInfo ci = typeof(InfoGridColumns).GetConstructor(new Type[] { typeof(string) });
                return new InstanceDescriptor(ci, new object[] { ((InfoGridColumns)value).GetSetupState() });
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class InfoGridColumnsEditor : CollectionEditor
    {
        public InfoGridColumnsEditor(Type type) : base(type) { }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
            object value)
        {
            // The base editor may change the columns through the list without going through Add or
            // the indexer. The grid is rebound here explicitly, but only when the edited object is
            // an InfoGrid.
            object retVal = base.EditValue(context, provider, value);

            if (context.Instance is InfoGrid)
                ((InfoGrid)context.Instance).BindGrid();

            return retVal;
        }
    }
}
