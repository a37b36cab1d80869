/*
 * Builds the drop-down list that lets the user pick one StepStyle for a set of library steps and
 * reports the pick back to a Windows Forms property editor. The constructor works out which styles
 * every target step's input type allows, sizes the control, and fills an owner-drawn ListBox, or
 * shows a message label when nothing is allowed. Each row is painted with the style's display
 * name, a one-line summary and a thumbnail loaded from embedded resources and kept in a static
 * cache. A mouse-up on a row stores that style in curStyle and closes the editor's drop-down,
 * after which the caller reads CurrentStyle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;
using TelleRa.AppRuntime;
using TelleRa.ScreenDesign;
using System.IO;
using TelleRa.DotNet.Authoring;
using System.Drawing.Design;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.ScreenDesign
{
    [ToolboxItemAttribute(false)]
    public class MFComboStyleChooser : Control
    {
        /// <summary>
        /// Shared by every instance and created on first construction; it is used both for
        /// measuring row height and for drawing row text.
        /// </summary>
        static Font drawFont = null;
        /// <summary>
        /// Null means no style is chosen; it starts as the caller's current style and is replaced
        /// by ChooseStyle.
        /// </summary>
        StepStyle? curStyle = null;
        /// <summary>
        /// Cleared after the drop-down is closed, so each chooser closes its editor only once.
        /// </summary>
        IWindowsFormsEditorService winService;
        /// <summary>
        /// Thumbnails keyed by style, shared across all instances and never removed, so each
        /// resource is loaded at most once per process.
        /// </summary>
        static Dictionary<StepStyle, Bitmap> styleThumbs = new Dictionary<StepStyle, Bitmap>();
        ListBox styleList;
        /// <summary>
        /// -2 matches no row index, so the first row the mouse reaches always counts as a change.
        /// </summary>
        int hoverOverIndex = -2;

        /// <summary>
        /// CurrentStyle is cast straight to StepStyle when not null, so it must be a boxed
        /// StepStyle.
        /// </summary>
        internal MFComboStyleChooser(List<LibraryStep> TargetSteps, object CurrentStyle, IWindowsFormsEditorService WindowsFormsEditorService)
        {
            if (CurrentStyle != null) curStyle = (StepStyle)CurrentStyle;
            winService = WindowsFormsEditorService;
            if (drawFont == null) drawFont = new Font("Segoe UI", 9, FontStyle.Regular);

            List<StepStyle> styles = GetAllowedStyles(TargetSteps);

            // Fallback row height, kept only when no Graphics could be created for measuring.
            int itemHeight = 16;
            using (Graphics g = this.CreateGraphics())
            {
                SizeF size;
                if (g != null)
                {
                    // Three lines of sample text give room for the two-line row text plus slack;
                    // descenders are included because of the j.
                    size = g.MeasureString("Xj\r\nXj\r\nXj", drawFont);
                    // Four pixels of padding are added, so a measured 48-pixel block gives
                    // 52-pixel rows.
                    itemHeight = size.ToSize().Height + 4;
                }
            }
            // The default height is 3.25 times UI.CurrentDPI.Height, used when there are more than
            // 7 styles so the list scrolls.
            int height = Convert.ToInt32(3.25 * UI.CurrentDPI.Height);
            // With 1 to 7 styles the control is exactly as tall as its rows, for example 5 styles
            // at 52 pixels gives 260.
            if (styles.Count <= 7 && styles.Count > 0) height = itemHeight * styles.Count;
            this.Size = new System.Drawing.Size(Convert.ToInt32(3.25 * UI.CurrentDPI.Width), height);

            // With no common styles the label replaces the list, styleList stays null and no mouse
            // or draw handlers are attached.
            if (styles.Count == 0)
            {
                Label noStyles = new Label();
                noStyles.Text = "(There are no styles in common to the selected steps)";
                noStyles.ForeColor = Color.DimGray;
                noStyles.TextAlign = ContentAlignment.MiddleCenter;
                noStyles.Dock = DockStyle.Fill;
                this.Controls.Add(noStyles);
                return;
            }

            styleList = new ListBox();
            styleList.BorderStyle = BorderStyle.None;
            styleList.Dock = DockStyle.Fill;
            // Turned off so the list fills the docked area exactly instead of snapping to a whole
            // number of rows.
            styleList.IntegralHeight = false;
            styleList.ItemHeight = itemHeight;
            // Every row is painted by styleList_DrawItem at the fixed ItemHeight computed above.
            styleList.DrawMode = DrawMode.OwnerDrawFixed;
            styleList.DrawItem += new DrawItemEventHandler(styleList_DrawItem);
            styleList.MouseUp += new MouseEventHandler(styleList_MouseUp);
            styleList.MouseMove += new MouseEventHandler(styleList_MouseMove);
            styleList.SelectionMode = SelectionMode.One;
            this.Controls.Add(styleList);
            styleList.Visible = true;

            styleList.BeginUpdate();
            foreach (StepStyle style in styles)
            {
                styleList.Items.Add(style);
            }
            styleList.EndUpdate();

            // Preselects the row equal to curStyle; a null curStyle never matches, so nothing is
            // selected.
            for (int i = 0; i < styleList.Items.Count; i++)
            {
                StepStyle comboStyle = (StepStyle)styleList.Items[i];
                if (comboStyle == curStyle)
                {
                    styleList.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Tracks which row is under the pointer so DrawItem can add a faint hover tint.
        /// </summary>
        void styleList_MouseMove(object sender, MouseEventArgs e)
        {
            // The list takes focus whenever the pointer moves over it.
            if (!styleList.Focused)
            {
                styleList.Focus();
            }

            // IndexFromPoint gives -1 off the rows, and that case is skipped, so the last hovered
            // row keeps its tint.
            int overIndex = styleList.IndexFromPoint(e.Location);
            if (overIndex >= 0 && overIndex != hoverOverIndex)
            {
                // Only the previous and new hover rows are repainted, not the whole list.
                Rectangle oldRect = hoverOverIndex >= 0 ? styleList.GetItemRectangle(hoverOverIndex) : Rectangle.Empty;
                Rectangle newRect = styleList.GetItemRectangle(overIndex);
                hoverOverIndex = overIndex;
                //Run Invalidate after hoverOverIndex set so the hover highlight draws correctly
                if (!oldRect.IsEmpty) styleList.Invalidate(oldRect);
                styleList.Invalidate(newRect);
            }
        }

        /// <summary>
        /// Picks the style on mouse-up; the ListBox has already moved SelectedItem to the clicked
        /// row by then.
        /// </summary>
        void styleList_MouseUp(object sender, MouseEventArgs e)
        {
            if (!this.ClientRectangle.Contains(e.Location)) return; //They clicked a control on the parent, so process it normally
            if (styleList.SelectedItem is StepStyle)
            {
                ChooseStyle((StepStyle)styleList.SelectedItem);
            }
        }

        /// <summary>
        /// Paints each row into an off-screen bitmap the size of the row and copies it to the list
        /// in one step.
        /// </summary>
        void styleList_DrawItem(object sender, DrawItemEventArgs e)
        {
            using (Bitmap buffer = new Bitmap(e.Bounds.Width, e.Bounds.Height))
            {
                using (Graphics graph = Graphics.FromImage(buffer))
                {
                    Rectangle rect = new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height);
                    // The background is cleared to white first, because overlays below are drawn
                    // on top of it.
                    graph.FillRectangle(GraphicCache.GetBrush(Color.White), rect);

                    if (e.Index >= 0)
                    {
                        StepStyle style = (StepStyle)styleList.Items[e.Index];
                        graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        // The thumbnail sits in a 78-pixel-wide box on the right with 2-pixel
                        // margins.
                        Rectangle picRect = new Rectangle(rect.Right - 80, rect.Top + 2, 78, rect.Height - 4);
                        UI.DrawPictureZoomed(graph, GetSummaryThumbnail(style), picRect, StringAlignment.Near, StringAlignment.Center, 1, false);
                        // The first line is the style's display name from EnumDescription and the
                        // second its summary in DimGray at size 8, both interpreted by
                        // UI.DrawFancyText.
                        string display = "<SB><LINESPACING=-1>" + TelleRa.DotNet.EnumDescription<StepStyle>.GetDisplayName(style) + "\r\n<COLOR=DimGray><SIZE=8>" + GetStyleSummary(style);
                        // Text is limited to the width left of the thumbnail minus 10 pixels.
                        UI.DrawFancyText(graph, drawFont, Color.Black, null, display, rect.Location, rect.Width - picRect.Width - 10, false);
                    }

                    // Selected or hot rows get the shared translucent highlight on top of the
                    // content.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected || (e.State & DrawItemState.HotLight) == DrawItemState.HotLight)
                    {
                        graph.FillRectangle(UI.TransparentHighlight, rect);
                    }
                    if (e.Index == hoverOverIndex)
                    {
                        // The hover tint uses alpha 15, so it stacks faintly over a selected row.
                        graph.FillRectangle(GraphicCache.GetBrush(Color.FromArgb(15, SystemColors.Highlight)), rect);
                    }
                    // A light separator line is drawn along the bottom of each row.
                    graph.DrawLine(GraphicCache.GetPen(Color.Gainsboro), rect.Left + 2, rect.Bottom - 1, rect.Right - 4, rect.Bottom - 1);
                }
                e.Graphics.DrawImage(buffer, e.Bounds);
            }
        }

        /// <summary>
        /// Maps each style to the summary shown under its name; any style not listed gets "(No
        /// description)".
        /// </summary>
        string GetStyleSummary(StepStyle Style)
        {
            switch ((int)Style)
            {
                case (int)StepStyle.TextBox:
                    return "A standard text box that the user can type a value into";
                case (int)StepStyle.MultilineTextBox:
                    return "A text box that supports multiple lines";
                case (int)StepStyle.AlphaKeypad:
                    return "Provides an on-screen keyboard users can use to type the value.";
                case (int)StepStyle.ComboBox:
                    return "An input that allows typed values or values in the list";
                case (int)StepStyle.ComboList:
                    return "An input that only allows values available in the list";
                case (int)StepStyle.CheckBox:
                    return "A standard checkbox selector.  The checkbox images can be customized if desired";
                case (int)StepStyle.FileAttachment:
                    return "Allows the user to choose a file from their file system";
                case (int)StepStyle.LabelOnly:
                    return "Displays the value of the step as a simple label";
                case (int)StepStyle.Calendar:
                    return "Provides a drop-down calendar for the user to select a date/time with";
                case (int)StepStyle.NumericKeypad:
                    return "Provides an on-screen number pad users can use to enter the value";
                case (int)StepStyle.FunctionButton:
                    return "A standard button to run a function or initiate data capture";
                case (int)StepStyle.ImageFunctionButton:
                    return "A button that allows you to provide your own custom image";
                case (int)StepStyle.ImageOnly:
                    return "Display the value as an image.  Images will be cropped to the step area";
                case (int)StepStyle.ImageOnlyStretch:
                    return "Displays the value as an image stretched to fit inside the step area";
                case (int)StepStyle.ImageOnlyZoom:
                    return "Displays the value as an image zoomed to fit inside the step area";
                case (int)StepStyle.Photograph:
                    return "Allows capture of a photograph with the internal or attached camera";
                case (int)StepStyle.DigitalSignature:
                    return "Provides a signature capture pop-up to capture a signature";
                case (int)StepStyle.Drawing:
                    return "Provides a sketch pad that users can use to draw images";
                case (int)StepStyle.MagneticStripReader:
                    return "Allows capture of data from a magnetic strip reader";
                case (int)StepStyle.RFID:
                    return "Allows capture of data from an RFID scanner";
                case (int)StepStyle.Audio:
                    return "Allows for the capture of audio";
                case (int)StepStyle.Barcode:
                    return "Allows capture of data from a barcode scanner";
                case (int)StepStyle.FingerprintScan:
                    return "Allows capture of data from a fingerprint scanner";
                case (int)StepStyle.BarcodeImage:
                    return "Displays the value as a rendered barcode";
                default:
                    return "(No description)";
            }
        }

        /// <summary>
        /// Loads a style's thumbnail once and returns the cached Bitmap afterwards; the bitmap is
        /// shared, so callers must not dispose it.
        /// </summary>
        private Bitmap GetSummaryThumbnail(StepStyle Style)
        {
            if (!styleThumbs.ContainsKey(Style))
            {
                // The resource name is built from the enum name, for example TextBox looks for
                // "TelleRa.DotNet.Controls.Pictures.StyleThumbnails.TextBox.png".
                Stream picFile = Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.StyleThumbnails." + Style.ToString() + ".png");
                Bitmap thumb = null;
                if (picFile == null)
                {
                    // With no such resource, a 100 by 50 placeholder reading "(No Thumbnail)" is
                    // drawn and cached in its place.
                    thumb = new Bitmap(100, 50);
                    using (Graphics g = Graphics.FromImage(thumb))
                    {
                        g.FillRectangle(GraphicCache.GetBrush(Color.AliceBlue), new Rectangle(0, 0, 100, 50));
                        g.DrawString("(No Thumbnail)", this.Font, GraphicCache.GetBrush(Color.Black), new Rectangle(0, 0, 100, 50));
                    }
                }
                else
                {
                    thumb = new Bitmap(picFile);
                }
                styleThumbs.Add(Style, thumb);
            }
            return styleThumbs[Style];
        }

        /// <summary>
        /// curStyle is set before CloseDropDown, so the value is in place when the editor's
        /// blocking DropDownControl call returns and CurrentStyle is read.
        /// </summary>
        private void ChooseStyle(StepStyle Style)
        {
            curStyle = Style;
            winService.CloseDropDown();
            winService = null;
        }
        public StepStyle? CurrentStyle { get { return curStyle; } }

        /// <summary>
        /// Returns the styles allowed for the supplied return type.
        /// </summary>
        public static List<StepStyle> GetAllowedStyles(ResultType StepType)
        {
            // Styles are added in the order they appear in the list; a ResultType with no case
            // returns an empty list.
            List<StepStyle> cStyles = new List<StepStyle>();
            switch (StepType)
            {
                case ResultType.String:
                    cStyles.Add(StepStyle.LabelOnly);

                    cStyles.Add(StepStyle.TextBox);
                    cStyles.Add(StepStyle.MultilineTextBox);
                    cStyles.Add(StepStyle.AlphaKeypad);
                    cStyles.Add(StepStyle.ComboBox);

                    cStyles.Add(StepStyle.ComboList);
                    cStyles.Add(StepStyle.NumericKeypad);
                    break;
                // Toggle, Integer and Double share one list, and only Toggle adds CheckBox, placed
                // between TextBox and NumericKeypad.
                case ResultType.Toggle:
                case ResultType.Integer:
                case ResultType.Double:
                    cStyles.Add(StepStyle.LabelOnly);

                    cStyles.Add(StepStyle.TextBox);
                    if (StepType == ResultType.Toggle)
                    {
                        cStyles.Add(StepStyle.CheckBox);
                    }
                    cStyles.Add(StepStyle.NumericKeypad);
                    cStyles.Add(StepStyle.AlphaKeypad);
                    cStyles.Add(StepStyle.ComboBox);

                    cStyles.Add(StepStyle.ComboList);
                    break;
                case ResultType.DateTime:
                    cStyles.Add(StepStyle.LabelOnly);

                    cStyles.Add(StepStyle.TextBox);
                    cStyles.Add(StepStyle.Calendar);
                    cStyles.Add(StepStyle.AlphaKeypad);
                    cStyles.Add(StepStyle.ComboBox);

                    cStyles.Add(StepStyle.ComboList);
                    break;
                case ResultType.Photo:
                    cStyles.Add(StepStyle.Photograph);
                    cStyles.Add(StepStyle.FileAttachment);
                    cStyles.Add(StepStyle.ImageOnly);
                    cStyles.Add(StepStyle.ImageOnlyStretch);
                    cStyles.Add(StepStyle.ImageOnlyZoom);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.Sound:
                    cStyles.Add(StepStyle.Audio);
                    cStyles.Add(StepStyle.FileAttachment);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.RawData:
                    cStyles.Add(StepStyle.RFID);
                    cStyles.Add(StepStyle.MagneticStripReader);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.Barcode:
                    cStyles.Add(StepStyle.LabelOnly);

                    cStyles.Add(StepStyle.Barcode);
                    cStyles.Add(StepStyle.BarcodeImage);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    break;
                case ResultType.File:
                    cStyles.Add(StepStyle.FileAttachment);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.Drawing:
                    cStyles.Add(StepStyle.Drawing);
                    cStyles.Add(StepStyle.FileAttachment);
                    cStyles.Add(StepStyle.ImageOnly);
                    cStyles.Add(StepStyle.ImageOnlyStretch);
                    cStyles.Add(StepStyle.ImageOnlyZoom);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.DigitalSignature:
                    cStyles.Add(StepStyle.DigitalSignature);
                    cStyles.Add(StepStyle.FileAttachment);
                    cStyles.Add(StepStyle.ImageOnly);
                    cStyles.Add(StepStyle.ImageOnlyStretch);
                    cStyles.Add(StepStyle.ImageOnlyZoom);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.FingerprintData:
                    cStyles.Add(StepStyle.FingerprintScan);
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    cStyles.Add(StepStyle.LabelOnly);
                    break;
                case ResultType.Function:
                    cStyles.Add(StepStyle.FunctionButton);
                    cStyles.Add(StepStyle.ImageFunctionButton);
                    break;
            }

            return cStyles;
        }

        /// <summary>
        /// Returns the list of common styles available for use for the supplied list of LibraryStep objects.
        /// </summary>
        public static List<StepStyle> GetAllowedStyles(List<LibraryStep> TargetSteps)
        {
            // No steps gives an empty list, which the constructor shows as the no-styles label.
            if (TargetSteps.Count == 0)
            {
                return new List<StepStyle>();
            }
            else
            {
                //Get the LibraryStep.ResultType values for the list of steps the user wants to reuse
                Dictionary<ResultType, ResultType> types = new Dictionary<ResultType, ResultType>();
                foreach (LibraryStep step in TargetSteps)
                {
                    // Each distinct InputType is recorded once, so ten String steps need only one
                    // lookup.
                    if (!types.ContainsKey(step.InputType))
                        types.Add(step.InputType, step.InputType);
                }

                List<ResultType> stepTypes = new List<ResultType>();
                foreach (ResultType type in types.Keys) stepTypes.Add(type);

                // The result keeps the first type's order and drops any style a later type lacks:
                // for Photo then Sound this leaves FileAttachment, FunctionButton, ImageFunctionButton
                // and LabelOnly.
                List<StepStyle> baseStyles = GetAllowedStyles(stepTypes[0]);
                for (int i = 1; i < stepTypes.Count; i++)
                {
                    List<StepStyle> styles = GetAllowedStyles(stepTypes[i]);
                    // Walks backwards so RemoveAt does not shift entries that have not been
                    // checked yet.
                    for (int j = baseStyles.Count - 1; j >= 0; j--)
                    {
                        if (!styles.Contains(baseStyles[j]))
                            baseStyles.RemoveAt(j);
                        if (baseStyles.Count == 0) break;
                    }
                    // Once the intersection is empty, no later type can add anything back, so the
                    // remaining types are skipped.
                    if (baseStyles.Count == 0) break;
                }
                return baseStyles;
            }
        }
    }
}
