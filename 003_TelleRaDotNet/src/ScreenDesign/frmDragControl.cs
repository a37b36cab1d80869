/*
 * Shows a borderless, slightly transparent top-level form that follows the mouse as a ghost image
 * of a tool being dragged onto a design surface, and reports where it was dropped. BeginDrag
 * records the source rectangle, the on-screen drop area and the grid size, then captures the mouse
 * and shows the form. MouseMove repositions the form, snapping it to the grid and switching its
 * draw style depending on whether it is over the drop area. MouseUp hides the form and raises
 * ControlDropped when the form's top-left corner lies inside that area. The public static
 * DrawControl paints one tool entry for the Paint handler and for any other caller, and
 * GetStepTypeImage supplies its fallback icon.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.ScreenDesign
{  
    /// <summary>
    /// Summary description for frmDragControl.
    /// </summary>
    public class frmDragControl : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// True between BeginDrag and the end of the drag; the drag logic in MouseMove and MouseUp
        /// is skipped while it is false.
        /// </summary>
        private bool inDrag = false;

        /// <summary>
        /// Distance from the source's top-left corner to the cursor when the drag began, so the
        /// form keeps the same grab point as it moves.
        /// </summary>
        private Point offsetPosition;
        /// <summary>
        /// Screen rectangle of the dragged source. Its size becomes the form size and the reported
        /// drop size, and a cursor still inside it counts as being over the target.
        /// </summary>
        private Rectangle controlRect;
        /// <summary>
        /// When true, the form is 4 pixels larger each way and Paint draws three staggered copies
        /// of the entry.
        /// </summary>
        private bool multiselect = false;
        /// <summary>
        /// Screen area that accepts a drop, clipped to the target's parent.
        /// </summary>
        private Rectangle targetRect;
        /// <summary>
        /// Snap spacing in pixels; an empty size turns snapping off.
        /// </summary>
        private Size gridSize;

        /// <summary>
        /// Style used by Paint. MouseMove changes it and invalidates the form only when it differs.
        /// </summary>
        private DragControlDrawStyles currentStyle = DragControlDrawStyles.DrawDragNotAccessible;
        public Bitmap ToolImage = null;

        /// <summary>
        /// Receives the drop position in screen coordinates and the source size, not the enlarged
        /// multiselect form size.
        /// </summary>
        public delegate void ControlDroppedEvent(int DesktopX, int DesktopY, int Width, int Height);

        public event ControlDroppedEvent ControlDropped;

        public frmDragControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmDragControl
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(292, 32);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmDragControl";
            this.Opacity = 0.9;
            this.ShowInTaskbar = false;
            this.Text = "frmDragControl";
            this.TransparencyKey = System.Drawing.SystemColors.Control;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmDragControl_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmDragControl_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmDragControl_MouseMove);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Fills Rect with a background chosen from Style and Parent, then draws an optional icon,
        /// an optional right-aligned description, the left-aligned label and, for DrawHighlighted,
        /// an overlay. A null Parent gives white and black as the base colors.
        /// </summary>
        public static void DrawControl(Graphics Graphics, Font Font, Rectangle Rect, string Text, string Description,
            Bitmap Image, DragListBox Parent, DragControlDrawStyles Style)
        {
            using (StringFormat sfLabel = new StringFormat())
            {
                // Keeps the label on one vertically centered line.
                sfLabel.LineAlignment = StringAlignment.Center;
                sfLabel.FormatFlags = StringFormatFlags.NoWrap;

                Color colorBack = Parent == null ? Color.White : Parent.BackColor;
                Color colorText = Parent == null ? Color.Black : Parent.ForeColor;

                // Not accessible keeps the text color but greys the background, Normal ignores
                // Parent entirely, and any other style keeps the base colors.
                if (Style == DragControlDrawStyles.DrawDragNotAccessible)
                {
                    colorBack = Color.Silver;
                }
                else if (Style == DragControlDrawStyles.DrawDragNormal)
                {
                    colorBack = Color.White;
                    colorText = Color.Black;
                }

                using (SolidBrush backBrush = new SolidBrush(colorBack))
                {
                    Graphics.FillRectangle(backBrush, Rect);
                }

                Bitmap groupImage = null;
                TelleRa.AppRuntime.ResultType resultType = TelleRa.AppRuntime.ResultType.Unknown;
                TelleRa.AppRuntime.ResultInputMechanism inputMechanism = TelleRa.AppRuntime.ResultInputMechanism.NotSpecified;
                // A description such as "2:5:Name" carries a result type and an input mechanism as
                // integers ahead of the text; here "Name" is drawn with the icon for mechanism 5.
                if (Description != null && Description.Length > 0 && Description.Contains(":"))
                {
                    // If a part is not an integer, the catch leaves Description untouched, so the
                    // whole string is drawn and groupImage stays null.
                    try
                    {
                        string[] parts = Description.Split(':');
                        // With any other number of parts, the description is drawn as given and
                        // the values stay Unknown and NotSpecified, which yields no icon.
                        if (parts.Length == 3)
                        {
                            resultType = (TelleRa.AppRuntime.ResultType)Convert.ToInt32(parts[0]);
                            inputMechanism = (TelleRa.AppRuntime.ResultInputMechanism)Convert.ToInt32(parts[1]);
                            Description = parts[2];
                        }

                        groupImage = GetStepTypeImage(resultType, inputMechanism);
                    }
                    catch { }
                }
                {
                    Rectangle rctText = Rect;
                    if (Image != null || groupImage != null)
                    {
                        // Example: Rect (0,0,200,24) gives an image box of (6,1,24,22), shrunk to
                        // (8,3,20,18). The text then starts at 32 with a width of 200 - 20 - 16 =
                        // 164.
                        Rectangle rctImage = new Rectangle(Rect.X + 6, Rect.Top + 1, Rect.Height, Rect.Height - 2);
                        rctImage.Inflate(-2, -2);
                        // A ToolImage passed by the caller takes priority over the icon derived
                        // from the description.
                        Image imageTool = Image;
                        if (Image == null)
                        {
                            imageTool = groupImage;
                        }
                        Rectangle rectTool = UI.CalculateZoomedRect(rctImage, imageTool.Width, imageTool.Height, 
                            StringAlignment.Center, StringAlignment.Center, 1d);
                        rctText = new Rectangle(rctImage.Right + 4, Rect.Top, Rect.Width - rctImage.Width - 16, Rect.Height);
                        Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        Graphics.PixelOffsetMode = PixelOffsetMode.Half;
                        // A not-accessible drag draws the icon through the disabled-image
                        // attributes, while null attributes draw it unchanged.
                        ImageAttributes ia = (Style == DragControlDrawStyles.DrawDragNotAccessible) ? GraphicCache.AttributesDisabledToolImage : null;
                        Graphics.DrawImage(imageTool, rectTool, 0, 0, imageTool.Width, imageTool.Height, GraphicsUnit.Pixel, ia);
                    }

                    // The description shares rctText with the label and is drawn first, so the
                    // label is painted over it where they meet.
                    if (Description != null && Description.Length > 0)
                    {
                        Graphics.DrawString(Description, Font, GraphicCache.GetBrush(GraphicCache.TertiaryTextColor), rctText, 
                            GraphicCache.RightCenterFormat);
                    }

                    Graphics.DrawString(Text, Font, GraphicCache.GetBrush(colorText), rctText, sfLabel);

                    // Filled last, so the overlay covers the icon and the text as well.
                    if (Style == DragControlDrawStyles.DrawHighlighted)
                    {
                        Graphics.FillRectangle(UI.TransparentHighlight, Rect);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a drag. DesktopBounds is the source's screen rectangle, TargetControl is the
        /// control that accepts drops and must not be null, and GridSize is the snap spacing or
        /// Size.Empty for none.
        /// </summary>
        public void BeginDrag(Rectangle DesktopBounds, string Text, bool MultipleEntries, 
            Control TargetControl, Size GridSize, Bitmap ToolImage)
        {
            this.Text = Text;
            this.TopLevel = true;
            // Capturing the mouse sends later move and button-up messages to this form even when
            // the cursor is outside it.
            this.Capture = true;
            this.ToolImage = ToolImage;

            controlRect = DesktopBounds;
            multiselect = MultipleEntries;

            // Intersecting with the parent's client area limits the drop area to the part of the
            // target that lies inside its parent. If the two do not overlap, targetRect is empty
            // and no drop position is accepted.
            if (TargetControl.Parent != null)
            {
                targetRect = TargetControl.Parent.RectangleToScreen(TargetControl.Parent.ClientRectangle);
                targetRect.Intersect(TargetControl.RectangleToScreen(TargetControl.ClientRectangle));
            }
            else
            {
                targetRect = TargetControl.RectangleToScreen(TargetControl.ClientRectangle);
            }
            gridSize = GridSize;

            // Example: a cursor at (150,210) over a source at (100,200) gives an offset of
            // (50,10).
            offsetPosition = new Point(Cursor.Position.X - controlRect.X, Cursor.Position.Y - controlRect.Y);

            // The extra 4 pixels leave room for the staggered copies that Paint draws.
            if (multiselect)
            {
                SetDesktopBounds(controlRect.X, controlRect.Y, controlRect.Width + 4, controlRect.Height + 4);
            }
            else
            {
                SetDesktopBounds(controlRect.X, controlRect.Y, controlRect.Width, controlRect.Height);
            }

            // Each drag starts greyed until the first MouseMove picks a style.
            currentStyle = DragControlDrawStyles.DrawDragNotAccessible;

            inDrag = true;
            this.Visible = true;
        }

        /// <summary>
        /// Draws into an off-screen bitmap of the client size and then copies it to the screen in
        /// one call.
        /// </summary>
        private void frmDragControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Rectangle rct = this.ClientRectangle;
            Bitmap bmpBuffer = new Bitmap(rct.Width, this.ClientRectangle.Height);
            Graphics gBuffer = Graphics.FromImage(bmpBuffer);

            if (multiselect)
            {
                // Moves controlRect to the origin and draws copies at (4,4), (2,2) and (0,0), back
                // to front, so the front copy sits at the top-left and the others show below and
                // to the right of it.
                Rectangle r2 = controlRect;
                r2.Offset(-1 * r2.X, -1 * r2.Y);
                r2.Offset(4, 4);
                DrawControl(gBuffer, Font, r2, this.Text, null, ToolImage, null, currentStyle);
                r2.Offset(-2, -2);
                DrawControl(gBuffer, Font, r2, this.Text, null, ToolImage, null, currentStyle);
                r2.Offset(-2, -2);
                DrawControl(gBuffer, Font, r2, this.Text, null, ToolImage, null, currentStyle);
            }
            else
            {
                // A single entry fills the whole client area, which equals the source size.
                DrawControl(gBuffer, Font, this.ClientRectangle, this.Text, null, ToolImage, null, currentStyle);
            }

            gBuffer.Dispose();
            e.Graphics.DrawImageUnscaled(bmpBuffer, this.ClientRectangle);
            bmpBuffer.Dispose();
        }

        /// <summary>
        /// Moves the form so the cursor keeps its grab point. The entry is highlighted when the
        /// form's top-left corner is inside targetRect or the cursor is still over the source, and
        /// greyed otherwise.
        /// </summary>
        private void frmDragControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (inDrag)
            {
                int x = Cursor.Position.X - offsetPosition.X;
                int y = Cursor.Position.Y - offsetPosition.Y;
                DragControlDrawStyles style = DragControlDrawStyles.DrawHighlighted;
                if (!targetRect.Contains(x, y) && !controlRect.Contains(Cursor.Position))
                {
                    style = DragControlDrawStyles.DrawDragNotAccessible;
                }
                else if (!gridSize.IsEmpty)
                {
                    // Snapping keeps positions aligned with targetRect's own offset: for
                    // non-negative x, x becomes x - x % g + targetRect.X % g. Example: g = 10 and
                    // targetRect.X = 103 give adjustmentX = 7; x = 125 then moves by 10 - 5 - 7 =
                    // -2 to 123, and x = 120 moves by +3 to 123.
                    int adjustmentX = gridSize.Width - (targetRect.X % gridSize.Width);
                    int adjustmentY = gridSize.Height - (targetRect.Y % gridSize.Height);

                    x += gridSize.Width - (x % gridSize.Width) - adjustmentX;
                    y += gridSize.Height - (y % gridSize.Height) - adjustmentY;
                }
                // Greyed positions are not snapped.
                Location = new System.Drawing.Point(x, y);

                if (currentStyle != style)
                {
                    currentStyle = style;
                    this.Invalidate();
                }
            }

            // Any move without the left button down ends the drag without raising ControlDropped;
            // this check also runs when no drag is active.
            if (e.Button != MouseButtons.Left)
            {
                inDrag = false;
                this.Capture = false;
                this.Visible = false;
            }
        }

        /// <summary>
        /// Raises ControlDropped only when the form's top-left corner, not the cursor, lies inside
        /// targetRect. Example: with targetRect (100,100,400,300), a form at (120,90) triggers no
        /// drop even if the cursor is inside the target.
        /// </summary>
        private void frmDragControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (inDrag)
            {
                inDrag = false;
                this.Capture = false;
                this.Visible = false;

                if (!targetRect.Contains(Location))
                {
                    return;
                }

                // Dropped in target
                try
                {
                    // Exceptions thrown by the event handlers are discarded.
                    if (ControlDropped != null)
                    {
                        // Width and height come from controlRect, so multiselect drops report the
                        // size of a single entry.
                        ControlDropped(Location.X, Location.Y, controlRect.Width, controlRect.Height);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns null for any mechanism not listed, including NotSpecified. DrawControl then
        /// draws no icon. InputType does not affect the result.
        /// </summary>
        public static Bitmap GetStepTypeImage(TelleRa.AppRuntime.ResultType InputType,
            TelleRa.AppRuntime.ResultInputMechanism InputMechanism)
        {
            switch (InputMechanism)
            {
                case TelleRa.AppRuntime.ResultInputMechanism.AlphaKeypad:
                    return TelleRa.DotNet.Utility.ImageStepKeyboard;
                case TelleRa.AppRuntime.ResultInputMechanism.AudioRecorder:
                    return TelleRa.DotNet.Utility.ImageStepAudio;
                case TelleRa.AppRuntime.ResultInputMechanism.BarcodeReader:
                    return TelleRa.DotNet.Utility.ImageStepBarcodeScanner;
                case TelleRa.AppRuntime.ResultInputMechanism.Calendar:
                    return TelleRa.DotNet.Utility.ImageStepCalendar;
                case TelleRa.AppRuntime.ResultInputMechanism.Camera:
                    return TelleRa.DotNet.Utility.ImageStepCamera;
                case TelleRa.AppRuntime.ResultInputMechanism.CheckBox:
                    return TelleRa.DotNet.Utility.ImageCheckboxChecked;
                case TelleRa.AppRuntime.ResultInputMechanism.ComboBox:
                    // These mechanisms load their icon by resource name through GetImageResource
                    // on each call rather than through a named property.
                    return TelleRa.DotNet.Utility.GetImageResource("TOOL-NEWCOMBOBOX.PNG");
                case TelleRa.AppRuntime.ResultInputMechanism.ComboList:
                    return TelleRa.DotNet.Utility.GetImageResource("TOOL-NEWCOMBOLIST.PNG");
                case TelleRa.AppRuntime.ResultInputMechanism.DigitalSignatureCapture:
                    return TelleRa.DotNet.Utility.ImageStepSignature;
                case TelleRa.AppRuntime.ResultInputMechanism.FileAttachment:
                    return TelleRa.DotNet.Utility.ImageStepFileAttachment;
                case TelleRa.AppRuntime.ResultInputMechanism.FingerprintScanner:
                    return TelleRa.DotNet.Utility.ImageStepFingerprintScanner;
                case TelleRa.AppRuntime.ResultInputMechanism.FunctionButton:
                    return TelleRa.DotNet.Utility.ImageFunctionStepTool;
                case TelleRa.AppRuntime.ResultInputMechanism.Grid:
                    return TelleRa.DotNet.Utility.GetImageResource("TOOL-NEWGRID.PNG");
                case TelleRa.AppRuntime.ResultInputMechanism.MagneticStripReader:
                    return TelleRa.DotNet.Utility.ImageStepMagStripScanner;
                case TelleRa.AppRuntime.ResultInputMechanism.MultilineTextBox:
                    return TelleRa.DotNet.Utility.GetImageResource("TOOL-NEWMULTILINETEXTBOX.PNG");
                case TelleRa.AppRuntime.ResultInputMechanism.NumericKeypad:
                    return TelleRa.DotNet.Utility.ImageStepNumericKeypad;
                case TelleRa.AppRuntime.ResultInputMechanism.RFIDScanner:
                    return TelleRa.DotNet.Utility.ImageStepRFID;
                case TelleRa.AppRuntime.ResultInputMechanism.SketchPad:
                    return TelleRa.DotNet.Utility.ImageStepSketchpad;
                case TelleRa.AppRuntime.ResultInputMechanism.TextBox:
                    return TelleRa.DotNet.Utility.GetImageResource("TOOL-NEWTEXTBOX.PNG");
            }
            return null;
        }
    }
}
