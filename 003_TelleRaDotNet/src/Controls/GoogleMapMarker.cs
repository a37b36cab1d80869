/*
 * Represents one labelled point on a GoogleMap, keeping its coordinates, text, description, image,
 * colour, style and visibility, and renders itself as a rounded, shadowed callout bitmap in a
 * small (title only) or large (title, optional image, description) form. Once ParentMap is set,
 * the marker caches its pixel position from the map. Each property setter asks the map to repaint
 * only when the value changed and that cached point lies inside the map's client area.
 * UpdateParameters merges changes from another marker with the same ID, and Serialize pairs with
 * the serializer constructor in a full or bare form.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Controls
{
    public class GoogleMapMarker : MFISerialize
    {
        private Coordinates coordinates;
        private string txt;
        private string description;
        private Image image;

        private MarkerStyle currentStyle = MarkerStyle.SmallDescription;

        private Color markerColor;
        /// <summary>
        /// Stays Point.Empty while no map is attached; IsOnScreen tests this cached point, so it is
        /// recomputed through UpdatePixelLocation whenever the coordinates change.
        /// </summary>
        private Point pixelLocation = Point.Empty;
        private GoogleMap parent;
        internal bool visible = true;
        internal Rectangle hitRect;
        internal string uniqueID;
        public object Tag;

        public GoogleMapMarker(string UniqueID, Coordinates Coordinates, string Text, Color DefaultMarkerColor)
        {
            // A null or empty ID is replaced by a new GUID string, so every marker has a non-empty
            // ID for UpdateParameters to match on.
            if (UniqueID != null && UniqueID.Length > 0)
                uniqueID = UniqueID;
            else
                uniqueID = Guid.NewGuid().ToString();

            coordinates = Coordinates;
            txt = Text;
            markerColor = DefaultMarkerColor;
        }

        /// <summary>
        /// Measures with the parent map's graphics and the same ClearType hint used for drawing, so
        /// the marker must be attached before drawing. Wraps at MaxWidth - 1, adds that pixel back
        /// to the width and caps the height, so a 180x64 result with MaxHeight 50 becomes 181x50.
        /// </summary>
        private Size GetTextSize(Font Font, string Text, int MaxWidth, int MaxHeight)
        {
            Size measureString;

            // give room for graphics of the same size that may be drawn later
            using (Graphics mapGraphics = ParentMap.CreateGraphics())
            {
                mapGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                measureString = mapGraphics.MeasureString(Text, Font, MaxWidth - 1).ToSize();
                measureString = new Size(measureString.Width + 1, measureString.Height);

                if (measureString.Height > MaxHeight)
                    return new Size(measureString.Width, MaxHeight);
            }

            return measureString;
        }

        /// <summary>
        /// Returns null for empty text; otherwise a new bitmap the caller owns. The corner radius
        /// is 45% of the text height, capped at 10, and pads the bitmap: text of 100x20 becomes
        /// 100x22, radius round(9.9)=10, bitmap 124x36.
        /// </summary>
        public virtual Bitmap DrawSmall(bool DrawSelected)
        {
            if (txt == null || txt.Length == 0) return null;

            Font titleFont = null;
            Graphics graphics = null;
            Bitmap bitmap = null;
            StringFormat titleStringFormat = null;

            try
            {
                titleFont = new Font("Segoe UI Semibold", 10.0f, FontStyle.Regular);

                // calculate the size of text based on font
                Size size = GetTextSize(titleFont, txt, 200, 50);
                size.Height += 2;

                int corners = Convert.ToInt32(size.Height * 0.45);

                if (corners > 10)
                    corners = 10; // max corner radius

                Rectangle rect;
                rect = new Rectangle(0, 0, size.Width + corners * 2 + 4, size.Height + corners + 4);

                // create a bitmap the same size as the external rect to create the background bitmap with corners
                bitmap = new Bitmap(rect.Size.Width, rect.Size.Height);
                graphics = Graphics.FromImage(bitmap);
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                DrawBackgroundRect(graphics, rect, corners, DrawSelected);

                // get text content area
                rect = new Rectangle(rect.Left + corners, rect.Top, rect.Width - 4 - corners, rect.Height - 4 - 1);

                titleStringFormat = new StringFormat();
                titleStringFormat.LineAlignment = StringAlignment.Center;
                titleStringFormat.Trimming = StringTrimming.None;
                graphics.DrawString(txt, titleFont, Brushes.Black, rect, titleStringFormat);
            }
            finally
            {
                if (graphics != null) graphics.Dispose();

                if (titleFont != null) titleFont.Dispose();

                if (titleStringFormat != null) titleStringFormat.Dispose();
            }

            return bitmap;
        }

        /// <summary>
        /// Same scheme as DrawSmall with an 11-point title above a 9-point description wrapped at
        /// 300 pixels and an optional image left of the title; returns null when there is no title.
        /// </summary>
        public virtual Bitmap DrawLarge(bool DrawSelected)
        {
            if (txt == null || txt.Length == 0) return null;

            Font titleFont = null;
            Font descriptionFont = null;
            Graphics graphics = null;
            Bitmap bitmap = null;
            StringFormat stringFormat = null;

            try
            {
                titleFont = new Font("Segoe UI Semibold", 11.0f, FontStyle.Regular);

                // calculate the size of text based on font
                Rectangle titleRect = new Rectangle(new Point(0, 0), GetTextSize(titleFont, txt, 200, 50));

                // With an image, the title moves right by the 50-pixel image slot plus a 3-pixel
                // gap and gets a fixed 52-pixel height, so a 120x20 title becomes 120x52 at x=53.
                if (image != null)
                    titleRect = new Rectangle(titleRect.Left + 50 + 3, titleRect.Top, titleRect.Width, 52);

                descriptionFont = new Font("Segoe UI", 9.0f);
                Rectangle descRect = new Rectangle(new Point(0, titleRect.Top + titleRect.Height + 2), GetTextSize(descriptionFont, description, 300, 500 + titleRect.Height));

                // get the outer rectangle of all text
                Rectangle rect = Rectangle.Union(titleRect, descRect);
                // The radius comes from the combined text height: a union of 200x80 gives 36,
                // capped to 10.
                int corners = (Convert.ToInt32(rect.Height * 0.45));

                if (corners > 10)
                    corners = 10; // max corner radius

                // The frame adds corners-1 on each side and one radius of height, so 200x80
                // becomes 218x90, and the bitmap adds 4 pixels each way for the shadow (222x94).
                rect = new Rectangle(0, 0, rect.Width + (corners - 1) * 2, rect.Height + corners);

                // offset the text to be placed inside the corners
                titleRect.Offset(corners - 1, corners / 2);
                descRect.Offset(corners - 1, corners / 2);

                Rectangle outsideRect = new Rectangle(0, 0, rect.Width + 4, rect.Height + 4);

                // create a bitmap the same size as the external rect to create the background bitmap with corners
                bitmap = new Bitmap(outsideRect.Size.Width, outsideRect.Size.Height);
                graphics = Graphics.FromImage(bitmap);

                DrawBackgroundRect(graphics, outsideRect, corners, DrawSelected);

                stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Trimming = StringTrimming.None;

                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                // A light gray copy one pixel down and right is drawn first, so the black title
                // lands on top of it as a drop shadow.
                graphics.DrawString(txt, titleFont, Brushes.LightGray, new Rectangle(titleRect.Left + 1, titleRect.Top + 1, titleRect.Width, titleRect.Height), stringFormat);
                graphics.DrawString(txt, titleFont, Brushes.Black, titleRect, stringFormat);

                if (image != null)
                {
                    // The image goes into the 50x50 slot left clear of the title, placed with
                    // UI.CalculateZoomedRect.
                    Rectangle imageRect = new Rectangle(titleRect.Left - 50 - 3, titleRect.Top + 1, 50, 50);
                    graphics.DrawImage(image, UI.CalculateZoomedRect(imageRect, image.Width, image.Height, StringAlignment.Center, StringAlignment.Center));
                }

                // The description is top-aligned and ends in an ellipsis when it overflows its
                // measured box.
                stringFormat.LineAlignment = StringAlignment.Near;
                stringFormat.FormatFlags = 0;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                graphics.DrawString(description, descriptionFont, Brushes.Black, descRect, stringFormat);
            }
            finally
            {
                if (graphics != null) graphics.Dispose();

                if (titleFont != null) titleFont.Dispose();

                if (descriptionFont != null) descriptionFont.Dispose();

                if (stringFormat != null) stringFormat.Dispose();
            }

            return bitmap;
        }

        /// <summary>
        /// Fills Rectangle with a transparent brush, then draws a translucent shadow offset 4
        /// pixels down-right and a filled, outlined rounded box over the rest, so callers must
        /// include that 4-pixel margin in Rectangle. Selection raises the shadow alpha from 90 to
        /// 120, fills white instead of a Gainsboro-to-white gradient, and uses a 2-pixel outline.
        /// </summary>
        public void DrawBackgroundRect(Graphics Graphics, Rectangle Rectangle, int CornerSize, bool DrawSelected)
        {
            Brush brush = null;
            Pen pen = null;
            System.Drawing.Drawing2D.GraphicsPath path = null;

            try
            {
                brush = new SolidBrush(System.Drawing.Color.Transparent);
                Graphics.FillRectangle(brush, Rectangle);
                brush.Dispose();
                brush = null;

                Rectangle normalRect = new Rectangle(Rectangle.Left, Rectangle.Top, Rectangle.Width - 4, Rectangle.Height - 4);

                Rectangle shadowRect = new Rectangle(normalRect.Location, normalRect.Size);
                shadowRect.Offset(4, 4);

                path = UI.GetRoundedRectanglePath(shadowRect, CornerSize, 1);

                Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                brush = new SolidBrush(System.Drawing.Color.FromArgb(DrawSelected ? 120 : 90, 40, 40, 60));
                Graphics.FillPath(brush, path);

                brush.Dispose(); brush = null;
                path.Dispose(); path = null;

                path = UI.GetRoundedRectanglePath(normalRect, CornerSize, DrawSelected ? 2 : 1);

                if (DrawSelected)
                    brush = new SolidBrush(System.Drawing.Color.White);
                else
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(normalRect, Color.Gainsboro, Color.White, 255, false);

                // set up drawing in the normal positions
                Graphics.RenderingOrigin = normalRect.Location;

                // fill content area
                Graphics.FillPath(brush, path);
                // The outline uses the marker colour, or black when it is Color.Empty.
                pen = new System.Drawing.Pen(markerColor == Color.Empty ? Color.Black : markerColor, DrawSelected ? 2f : 1f);
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                // draw the content outline
                Graphics.DrawPath(pen, path);
            }
            finally
            {
                if (brush != null) brush.Dispose();

                if (pen != null) pen.Dispose();

                if (path != null) path.Dispose();
            }
        }

        /// <summary>
        /// Attaching caches the pixel position and then repaints if the anchor is visible.
        /// Detaching repaints the old map first, because IsOnScreen and Invalidate still need the
        /// old parent, and only then resets the cached position to Point.Empty.
        /// </summary>
        public GoogleMap ParentMap
        {
            get { return parent; }
            internal set
            {
                if (parent == value) return;

                if (value == null)
                {
                    if (IsOnScreen)
                        parent.Invalidate();

                    parent = value;
                    pixelLocation = Point.Empty;
                }
                else
                {
                    parent = value;
                    pixelLocation = parent.CoordinatesToPixels(coordinates);

                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        internal void UpdatePixelLocation()
        {
            pixelLocation = parent.CoordinatesToPixels(coordinates);
        }

        /// <summary>
        /// Copies every displayed field from a marker with the same ID and returns true if any
        /// changed, so the caller can repaint once; a different ID returns false and changes
        /// nothing. Tag is always copied but never counts as a change. A coordinate change
        /// recomputes the pixel position from the parent map, so the marker must be attached then.
        /// </summary>
        internal bool UpdateParameters(GoogleMapMarker Marker)
        {
            if (Marker.uniqueID != uniqueID)
                return false;

            bool redraw = false;

            if (!Marker.Coordinates.Equals(coordinates))
            {
                coordinates = Marker.coordinates;
                UpdatePixelLocation();
                redraw = true;
            }

            if (markerColor != Marker.markerColor)
            {
                markerColor = Marker.markerColor;
                redraw = true;
            }

            if (currentStyle != Marker.currentStyle)
            {
                currentStyle = Marker.currentStyle;
                redraw = true;
            }

            // String != compares contents, but the image check below compares references, so a
            // different Image object with the same pixels still counts as a change.
            if (txt != Marker.txt)
            {
                txt = Marker.txt;
                redraw = true;
            }

            if (description != Marker.description)
            {
                description = Marker.description;
                redraw = true;
            }

            if (image != Marker.image)
            {
                image = Marker.image;
                redraw = true;
            }

            if (visible != Marker.visible)
            {
                visible = Marker.visible;
                redraw = true;
            }

            Tag = Marker.Tag;
            return redraw;
        }
        public Coordinates Coordinates
        {
            get { return coordinates; }
            set
            {
                // The pixel position and repaint are updated only while a map is attached.
                if (!coordinates.Equals(value))
                {
                    coordinates = value;

                    if (parent != null)
                    {
                        UpdatePixelLocation();

                        if (IsOnScreen)
                            parent.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Tests only the cached anchor point against the client area, not the extent of the drawn
        /// callout.
        /// </summary>
        public bool IsOnScreen
        {
            get
            {
                if (parent == null) return false;
                return parent.ClientRectangle.Contains(pixelLocation);
            }
        }

        public Point PixelLocation
        {
            get
            {
                if (pixelLocation == Point.Empty)
                    return Point.Empty;
                else
                    return new Point(pixelLocation.X, pixelLocation.Y);
            }
        }

        public Color Color
        {
            get { return markerColor; }
            set
            {
                if (markerColor != value)
                {
                    markerColor = value;
                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        public string Text
        {
            get { return txt; }
            set
            {
                if (txt != value)
                {
                    txt = value;

                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;

                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                if (image != value)
                {
                    image = value;

                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        public MarkerStyle Style
        {
            get { return currentStyle; }
            set
            {
                if (currentStyle != value)
                {
                    currentStyle = value;

                    if (IsOnScreen)
                        parent.Invalidate();
                }
            }
        }

        /// <summary>
        /// Serialize stores this as one byte, so existing numbers must keep their meaning for saved
        /// data.
        /// </summary>
        public enum MarkerStyle : byte
        {
            DotOnly = 0,
            SmallDescription = 1,
            LargeDescription = 2,
            Auto = 3
        }

        public string UniqueID
        {
            get { return uniqueID; }
        }

        #region MFISerialize Members

        /// <summary>
        /// BareBones adds a BAREBONES context, which Serialize reads to leave out the image, text,
        /// description and coordinates.
        /// </summary>
        public byte[] SaveToBytes(bool BareBones)
        {
            MFSerializer serializer = new MFSerializer(false);

            if (BareBones)
                serializer.AddContext("BAREBONES", true);

            Serialize(serializer);
            return serializer.Close();
        }

        public static GoogleMapMarker LoadFromBytes(byte[] Bytes)
        {
            return MFSerializer.Deserialize<GoogleMapMarker>(Bytes);
        }

        /// <summary>
        /// Writes version 1, the ID, colour, style byte, visible flag and bare-bones flag, then,
        /// unless bare, the image, title, description and the coordinates with their own version
        /// byte. The serializer constructor reads in exactly this order, so both must change
        /// together.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // serialization version number

            bool barebones = Serializer.HasContext("BAREBONES");

            Serializer.PushString(uniqueID);
            Serializer.PushColor(markerColor);
            Serializer.PushByte((byte)currentStyle);
            Serializer.PushBoolean(visible);
            Serializer.PushBoolean(barebones);

            if (!barebones)
            {
                // The image must be a Bitmap or null; any other Image subtype fails this cast.
                Serializer.PushImage((Bitmap)image);
                Serializer.PushString(txt);
                Serializer.PushString(description);
                coordinates.Serialize(Serializer);
            }
        }

        public GoogleMapMarker(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();
            uniqueID = Serializer.GetString();
            markerColor = Serializer.GetColor();
            currentStyle = (MarkerStyle)Serializer.GetByte();
            visible = Serializer.GetBoolean();
            bool barebones = Serializer.GetBoolean();

            if (!barebones)
            {
                image = Serializer.GetImage();
                txt = Serializer.GetString();
                description = Serializer.GetString();
                coordinates = new Coordinates(Serializer);
            }
            else
            {
                // A bare record carries no content, so text, description and image are null and
                // the coordinates get fixed default values.
                image = null;
                txt = null;
                description = null;
                coordinates = new Coordinates(33.809819, -117.918965);
            }
        }
        #endregion
    }
}
