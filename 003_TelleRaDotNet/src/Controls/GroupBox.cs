/*
 * Draws a titled frame around child controls and passes client-step requests from its children up
 * to the nearest handler. OnPaint paints the background through UI.PaintControlBackground and then
 * the border and caption. When a child asks for its background through MFPaint.Paint, the same
 * routine also draws the MFPaint siblings that lie behind that child into the child's graphics, at
 * offsets relative to the child. The inChildPaint flag is shared between that child pass and
 * Paint, so a call that comes back while siblings are being drawn returns at once. Each
 * IClientStepEventHandler member forwards to the parent, or else to the grandparent, when either
 * implements the interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using System.Drawing;
using System.Drawing.Design;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    public class GroupBox : System.Windows.Forms.Control, IClientStepEventHandler, MFPaint
    {
        private string text;
        public string PropertyController = null;
        private Color backColorBlend = Color.Empty;
        /// <summary>
        /// True only while OnPaint is drawing sibling controls for a requesting child. Paint checks
        /// it and returns early, which stops the group box from drawing itself again into the same
        /// graphics and recursing.
        /// </summary>
        private bool inChildPaint = false;

        public GroupBox()
        {
            // Goes through the Text setter, so the text field starts non-null and the control is
            // invalidated.
            Text = "";
            // Allows BackColor to be Color.Transparent, which the shared background painter has to
            // handle.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Left empty on purpose: OnPaint draws the whole background with PaintControlBackground.
        /// Letting the default erase run as well would paint the area twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // A normal WM_PAINT draws at the control's own origin with no requesting child, so
            // only the background and border are drawn.
            OnPaint(e, Point.Empty, null);
        }
        /// <summary>
        /// Offset moves every drawing call into the coordinate space of the graphics that is passed
        /// in. It is Point.Empty for the control's own paint, and the requester's position relative
        /// to this box when a child is asking. RequestingControl is that child, or null.
        /// </summary>
        private void OnPaint(PaintEventArgs pe, Point Offset, Control RequestingControl)
        {
            TelleRa.DotNet.UserInterface.UI.PaintControlBackground(this, pe, Offset, BackColor, backColorBlend);

            if (RequestingControl != null)
            {
                // Set before the child pass and cleared after it, so calls from the children back
                // into Paint are ignored until the pass ends.
                inChildPaint = true;
                List<Control> controlCollect = new List<Control>();

                // WinForms keeps the top of the z-order at index 0. Walking from the last index
                // down to the requester therefore collects only the controls behind it,
                // bottom-most first. Example: children [A, Req, B, C] give the list [C, B], and A,
                // which sits in front of Req, is skipped.
                for (int i = Controls.Count - 1; i >= 0; --i)
                {
                    Control control = Controls[i];
                    if (control == RequestingControl)
                        break;
                    // Only siblings that implement MFPaint can be drawn into another control's
                    // graphics. Any other sibling is left out of the requester's background.
                    if (control is MFPaint)
                        controlCollect.Add(control);
                }

                // Paint the child controls in the proper order
                foreach (Control control in controlCollect)
                    ((MFPaint)control).Paint(pe, new Point(Offset.X + control.Left, Offset.Y + control.Top), this);

                inChildPaint = false;
            }

            // Now paint the border.
            if (text != null && text.Length > 0)
            {
                // The caption size decides both the gap in the top edge and how far down the frame
                // starts.
                SizeF textSize = pe.Graphics.MeasureString(text, Font);
                // The caption is placed 10 pixels in from the left edge. Example: a 40x14 caption
                // gives textArea (10,0,40,14).
                Rectangle textArea = new Rectangle(10, 0, (int)textSize.Width, (int)textSize.Height);
                textArea.Offset(Offset.X, Offset.Y);
                Rectangle clientRect = ClientRectangle;
                clientRect.Offset(Offset.X, Offset.Y);
                // The top edge sits at half the caption height, so the line runs through the
                // middle of the text. Width and height are reduced by 1 so the right and bottom
                // lines fall inside the client area. Example: a 200x100 client with a 14-pixel
                // caption gives a frame from y=7 to y=99, with x from 0 to 199.
                Rectangle rect = new Rectangle(clientRect.Left, clientRect.Top + textArea.Height / 2, clientRect.Width - 1, clientRect.Height - 1 - textArea.Height / 2);
                // The top edge is drawn as two segments, from the left corner to the caption's
                // left edge and from its right edge to the right corner. This leaves a gap under
                // the text, which is drawn afterwards.
                pe.Graphics.DrawLine(GraphicCache.GetPen(ForeColor), rect.Left, rect.Top, textArea.Left, rect.Top);
                pe.Graphics.DrawLine(GraphicCache.GetPen(ForeColor), textArea.Right, rect.Top, rect.Right, rect.Top);
                pe.Graphics.DrawLine(GraphicCache.GetPen(ForeColor), rect.Right, rect.Top, rect.Right, rect.Bottom);
                pe.Graphics.DrawLine(GraphicCache.GetPen(ForeColor), rect.Right, rect.Bottom, rect.Left, rect.Bottom);
                pe.Graphics.DrawLine(GraphicCache.GetPen(ForeColor), rect.Left, rect.Bottom, rect.Left, rect.Top);

                pe.Graphics.DrawString(text, Font, GraphicCache.GetBrush(ForeColor), textArea.Left, textArea.Top);
            }
        }

        // MFPaint
        public void Paint(PaintEventArgs pe, Point Offset, Control Control)
        {
            // A call that arrives while this box is drawing siblings for a child is dropped. This
            // is what breaks the cycle if a sibling asks its parent for a background again.
            if (inChildPaint)
                return;

            // The requester here is the child whose background is needed, and Offset is where this
            // box's origin lies in that child's coordinates.
            OnPaint(pe, Offset, Control);
        }


        public override string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Stored in a private field instead of base.Text, and the border code reads that
                // field. Setting null or an empty string hides the whole frame, not just the
                // caption.
                text = value;
                Invalidate();
            }
        }

        [Editor(typeof(MFFontEditor),typeof(UITypeEditor))]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Any unit other than points is rejected with an exception before the base font
                // changes. A null value is passed through to the base property unchanged.
                if (value != null && value.Unit != GraphicsUnit.Point)
                    throw new Exception("Font units other than points are not supported.");

                base.Font = value;
                // The caption size and the position of the top edge depend on the font, so the box
                // is repainted.
                Invalidate();
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                // The border lines and the caption both use ForeColor.
                Invalidate();
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                Invalidate();
                // Children that take their background from this control also have to redraw when
                // the colour changes. Invalidating the group box alone would leave them showing
                // the old colour.
                TelleRa.DotNet.UserInterface.UI.InvalidateTransparentChildControls(this);
            }
        }

        /// <summary>
        /// Overridden only to attach the custom designer editor and the "Left, Top" default. Get
        /// and set pass straight through to the base.
        /// </summary>
        [Editor(typeof(MFAnchoringEdit),typeof(UITypeEditor))]
        [Browsable(true)]
        [DefaultValue(typeof(AnchorStyles), "Left, Top")]
        public override AnchorStyles Anchor
        {
            get
            {
                return base.Anchor;
            }
            set
            {
                base.Anchor = value;
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [Description("The second color to blend the primary back color into to make a gradient.")]
        public Color BackColorBlend
        {
            get
            {
                return backColorBlend;
            }
            set
            {
                // Equal values are ignored, so setting the same colour again does not force this
                // control or its transparent children to repaint.
                if (value != backColorBlend)
                {
                    backColorBlend = value;
                    Invalidate();
                    TelleRa.DotNet.UserInterface.UI.InvalidateTransparentChildControls(this);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The frame geometry comes from ClientRectangle, so any change in size needs a full
            // repaint.
            Invalidate();
        }


        #region IClientStepEventHandler Members

        /// <summary>
        /// Every member in this region follows the same lookup. It forwards to Parent when Parent
        /// implements the interface, otherwise to Parent.Parent. It goes no further up the tree.
        /// When neither implements the interface, void members do nothing and value members return
        /// null.
        /// </summary>
        public void ButtonClick(string SessionID, string StepName)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).ButtonClick(SessionID, StepName);
            else
            {
                // The null check on Parent is needed because the first `is` test is also false
                // when the box has no parent.
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).ButtonClick(SessionID, StepName);
            }
        }

        public void LinkClick(string SessionID, string StepName)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).LinkClick(SessionID, StepName);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).LinkClick(SessionID, StepName);
            }
        }

        public void KeyNavigation(Control ComboOrGrid, KeyEventArgs e)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).KeyNavigation(ComboOrGrid, e);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).KeyNavigation(ComboOrGrid, e);
            }
        }

        public void ClientStepKeyPressed(ClientStep ClientStep, TextBox TextBox, KeyPressEventArgs e)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).ClientStepKeyPressed(ClientStep, TextBox, e);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).ClientStepKeyPressed(ClientStep, TextBox, e);
            }
        }

        public void FocusChanged(string SessionID, string StepName)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).FocusChanged(SessionID, StepName);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).FocusChanged(SessionID, StepName);
            }
        }

        public void GridActionRequest(string SessionID, string StepName, GridActionRequest Request)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).GridActionRequest(SessionID, StepName, Request);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).GridActionRequest(SessionID, StepName, Request);
            }
        }

        /// <summary>
        /// Returns null both when no handler is found and when the handler itself returns null, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public List<RunningListEntry> GetStepListValues(string SessionID, string StepName)
        {
            if (Parent is IClientStepEventHandler)
                return ((IClientStepEventHandler)Parent).GetStepListValues(SessionID, StepName);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    return ((IClientStepEventHandler)Parent.Parent).GetStepListValues(SessionID, StepName);
            }

            return null;
        }

        public void SetStepValue(string SessionID, string StepName, object Value)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).SetStepValue(SessionID, StepName, Value);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).SetStepValue(SessionID, StepName, Value);
            }
        }

        public Object GetStepEditValue(string SessionID, string StepName)
        {
            if (Parent is IClientStepEventHandler)
                return ((IClientStepEventHandler)Parent).GetStepEditValue(SessionID, StepName);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    return ((IClientStepEventHandler)Parent.Parent).GetStepEditValue(SessionID, StepName);
            }

            return null;
        }

        public GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName, GridStyle Style, int Row, int Column)
        {
            if (Parent is IClientStepEventHandler)
                return ((IClientStepEventHandler)Parent).GetGridCellDisplayInfo(SessionID, StepName, Style, Row, Column);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    return ((IClientStepEventHandler)Parent.Parent).GetGridCellDisplayInfo(SessionID, StepName, Style, Row, Column);
            }

            return null;
        }

        public StepDisplayInfo GetStepDisplayValue(string SessionID, string StepName)
        {
            if (Parent is IClientStepEventHandler)
                return ((IClientStepEventHandler)Parent).GetStepDisplayValue(SessionID, StepName);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    return ((IClientStepEventHandler)Parent.Parent).GetStepDisplayValue(SessionID, StepName);
            }

            return null;
        }

        public object GetStepProperty(string SessionID, string StepName, string PropertyName)
        {
            if (Parent is IClientStepEventHandler)
                return ((IClientStepEventHandler)Parent).GetStepProperty(SessionID, StepName, PropertyName);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    return ((IClientStepEventHandler)Parent.Parent).GetStepProperty(SessionID, StepName, PropertyName);
            }

            return null;
        }

        public void SetStepProperty(string SessionID, string StepName, string PropertyName, object Value)
        {
            if (Parent is IClientStepEventHandler)
                ((IClientStepEventHandler)Parent).SetStepProperty(SessionID, StepName, PropertyName, Value);
            else
            {
                if (Parent != null && Parent.Parent is IClientStepEventHandler)
                    ((IClientStepEventHandler)Parent.Parent).SetStepProperty(SessionID, StepName, PropertyName, Value);
            }
        }

        public bool InputEnabled
        {
            get
            {
                // Unlike the other members, input counts as enabled (true) when there is no
                // parent, or when neither the parent nor the grandparent is a handler.
                if (Parent is IClientStepEventHandler)
                    return ((IClientStepEventHandler)Parent).InputEnabled;
                else
                    return Parent == null || !(Parent.Parent is IClientStepEventHandler) || ((IClientStepEventHandler)Parent.Parent).InputEnabled;
            }
        }

        #endregion
    }
}
