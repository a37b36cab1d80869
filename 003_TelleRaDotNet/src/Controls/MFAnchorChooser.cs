/*
 * Provides a drop-down property editor for AnchorStyles values and the small control it hosts.
 * MFAnchoringEdit passes the current value to a new MFAnchorChooser and shows it through the
 * designer's editor service. It reads the chooser's CurrentAnchor back after the drop-down closes,
 * then disposes the chooser. Inside the chooser, clicking one of four edge labels toggles that
 * edge's flag and recolours the labels. Each click also restarts a timer-driven demo in which a
 * red child panel is anchored inside a grey panel that grows and shrinks.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using TelleRa.DotNet;
using TelleRa.DotNet.UserInterface;

#endregion

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
	public class MFAnchoringEdit:UITypeEditor
	{
		/// <summary>
		/// Collects the selected component or components as controls, shows the chooser modally as
		/// a drop-down, and returns whatever anchoring it ends with.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			Control[] controls = null;
			try
			{
				// A form-level proxy instance gets no target controls, so it is handled separately
				// from ordinary controls.
				bool formAnchor = context.Instance is TelleRa.DotNet.ScreenDesign.FormPropertiesProxy;

				// A multi-selection arrives as an array, and each element is cast to Control
				// individually.
				if (context.Instance is Array)
				{
					object[] objs = (object[])context.Instance;
					controls = new Control[objs.Length];
					for (int c = 0; c < objs.Length; c++)
						controls[c] = (Control)objs[c];
				}
				else if(formAnchor)
				{
					controls = null;
				}
				else
					controls = new Control[] {(Control)context.Instance};
			}
			catch{}

			// Any failure while collecting controls is swallowed above, so the chooser may be
			// built with a null controls array.
			IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// A null value starts the chooser at Top|Left, which matches the default anchoring of
			// a WinForms control.
			MFAnchorChooser message = new MFAnchorChooser(
				value == null?AnchorStyles.Top | AnchorStyles.Left:(AnchorStyles)value,
				editorService, controls, context.PropertyDescriptor.Name);

            // DropDownControl blocks until the drop-down is closed, so the result below is read
            // only after the user has finished toggling.
            editorService.DropDownControl(message);

			AnchorStyles result = message.CurrentAnchor;
			// The chooser owns a running timer, so it is disposed here once its value has been
			// copied out.
			message.Dispose();
			return result;
		}
		/// <summary>
		/// DropDown style makes the property grid show an arrow button that opens the chooser.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
		/// <summary>
		/// Returning true makes the grid call PaintValue to draw a small anchor preview beside the
		/// value text.
		/// </summary>
		public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool IsDropDownResizable
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Draws four bars inside the swatch, one per edge, in SlateBlue when that edge is anchored
		/// and Gainsboro when it is not.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			try
			{
				e.Graphics.FillRectangle(GraphicCache.GetBrush(SystemColors.Window), e.Bounds);
				Rectangle buttonRect = e.Bounds;
				buttonRect.Inflate(-2, -2);

				// Bars are a quarter of the inner swatch size thick.
				int anchorWidth = Convert.ToInt32(buttonRect.Width * 0.25);
				int anchorHeight = Convert.ToInt32(buttonRect.Height * 0.25);

				// This is needed to compensate for off by one.
				if (anchorHeight % 2 != buttonRect.Height % 2)
					anchorHeight--;
				// Matching the parity of bar and box sizes lets the centring below leave equal
				// margins. For example, an inner height of 15 gives 3.75, which rounds to 4. That
				// is even against an odd 15, so it drops to 3, and the bar then sits at 15/2 - 3/2
				// = 6, leaving 6 pixels on each side.
				if (anchorWidth % 2 != buttonRect.Width % 2)
					anchorWidth--;

				// Any value that is not an AnchorStyles leaves only the white background.
				if (e.Value is AnchorStyles)
				{
					AnchorStyles anchoring = (AnchorStyles)e.Value;

					//draw Left
					if ((anchoring & AnchorStyles.Left) == AnchorStyles.Left)
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.SlateBlue), new Rectangle(buttonRect.Left, buttonRect.Top + Convert.ToInt32(buttonRect.Height / 2 - anchorHeight / 2), anchorWidth, anchorHeight));
					else
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.Gainsboro), new Rectangle(buttonRect.Left, buttonRect.Top + Convert.ToInt32(buttonRect.Height / 2 - anchorHeight / 2), anchorWidth, anchorHeight));

					//draw right
					if ((anchoring & AnchorStyles.Right) == AnchorStyles.Right)
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.SlateBlue), new Rectangle(buttonRect.Right - anchorWidth, buttonRect.Top + Convert.ToInt32(buttonRect.Height / 2 - anchorHeight / 2), anchorWidth, anchorHeight));
					else
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.Gainsboro), new Rectangle(buttonRect.Right - anchorWidth, buttonRect.Top + Convert.ToInt32(buttonRect.Height / 2 - anchorHeight / 2), anchorWidth, anchorHeight));

					//draw top
					if ((anchoring & AnchorStyles.Top) == AnchorStyles.Top)
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.SlateBlue), new Rectangle(buttonRect.Left + Convert.ToInt32(buttonRect.Width / 2 - anchorHeight / 2), buttonRect.Top, anchorHeight, anchorWidth));
					else
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.Gainsboro), new Rectangle(buttonRect.Left + Convert.ToInt32(buttonRect.Width / 2 - anchorHeight / 2), buttonRect.Top, anchorHeight, anchorWidth));

					//draw bottom
					if ((anchoring & AnchorStyles.Bottom) == AnchorStyles.Bottom)
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.SlateBlue), new Rectangle(buttonRect.Left + Convert.ToInt32(buttonRect.Width / 2 - anchorHeight / 2), buttonRect.Bottom - anchorWidth, anchorHeight, anchorWidth));
					else
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.Gainsboro), new Rectangle(buttonRect.Left + Convert.ToInt32(buttonRect.Width / 2 - anchorHeight / 2), buttonRect.Bottom - anchorWidth, anchorHeight, anchorWidth));
				}
			}
			catch
			{
				// If drawing throws, the base editor's default painting is used instead.
				base.PaintValue(e);
			}
		}

	}

	[ToolboxItem(false)]
    public class MFAnchorChooser : Control
    {
        #region Private Members - Controls
		/// <summary>
		/// Held from construction but not used by the shown code.
		/// </summary>
		private IWindowsFormsEditorService winService = null;
		/// <summary>
		/// The working anchoring value; every toggle edits it, and EditValue reads it through
		/// CurrentAnchor.
		/// </summary>
		private AnchorStyles currentAnchoring;
		private Control[] targetControls = null;
		private string targetProperty = null;

		private Label left;
		private Label top;
		private Label right;
		private Label bottom;
		private Panel samplePanel;
		private Panel sampleControl;

		/// <summary>
		/// Drives the sample animation at roughly 10 ms per step.
		/// </summary>
		private System.Windows.Forms.Timer sampleTimer;
        #endregion

		/// <summary>
		/// The left part of the chooser where the sample panel animates; it is recalculated on
		/// every layout.
		/// </summary>
		private Rectangle sampleAreaRect = new Rectangle();
		/// <summary>
		/// The square at the right edge that holds the four edge labels.
		/// </summary>
		private Rectangle controlAreaRect = new Rectangle();
		/// <summary>
		/// The direction of the sample animation: true grows the panel and false shrinks it.
		/// </summary>
		private bool sampleExpanding = true;

		private Color selectedColor = Color.SteelBlue;
		private Color unselectedColor = Color.WhiteSmoke;

        #region Public Constructors
		/// <summary>
		/// The labels' Name values are what anchor_MouseDown uses to tell the edges apart, so they
		/// must stay in step with that method.
		/// </summary>
		public MFAnchorChooser(AnchorStyles CurrentAnchor, IWindowsFormsEditorService WinService, Control[] TargetControls = null, string TargetProperty = null)
        {
			currentAnchoring = CurrentAnchor;
			winService = WinService;
			targetControls = TargetControls;
			targetProperty = TargetProperty;
			
            BackColor = SystemColors.Window;

			// Anchor Item (Left) - BOXED
			left = new Label();
			left.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			left.MouseDown += new MouseEventHandler(anchor_MouseDown);
			left.Name = "btnLeft";
			Controls.Add(left);

			// Anchor Item (Right) - BOXED
			right = new Label();
            right.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			right.MouseDown += new MouseEventHandler(anchor_MouseDown);
			right.Name = "btnRight";
			Controls.Add(right);

			// Anchor Item (Top)
			top = new Label();
            top.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			top.MouseDown += new MouseEventHandler(anchor_MouseDown);
			top.Name = "btnTop";
			Controls.Add(top);

			// Anchor Item (Bottom)
			bottom = new Label();
            bottom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			bottom.MouseDown += new MouseEventHandler(anchor_MouseDown);
			bottom.Name = "btnBottom";
			Controls.Add(bottom);

			// Sample Control Area
			samplePanel = new Panel();
			samplePanel.BackColor = Color.Gainsboro;
			samplePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; 
			Controls.Add(samplePanel);

			// Control to render anchoring
			sampleControl = new Panel();
			sampleControl.BackColor = Color.Red;
			sampleControl.Size = new Size(26, 26);
			sampleControl.Location = new Point(2, 2);
			// The red panel is a child of the grey sample panel, so its Anchor setting governs how
			// it moves or stretches as the grey panel is resized.
			samplePanel.Controls.Add(sampleControl);

			// Sample Timer
			sampleTimer = new Timer();
			sampleTimer.Enabled = false;
			sampleTimer.Interval = 10;
			sampleTimer.Tick += new EventHandler(sampleTimer_Tick);

			// Size the control relative to the current DPI
			this.Size = new Size(Convert.ToInt32(1.8 * UI.CurrentDPI.Width), Convert.ToInt32(0.85 * UI.CurrentDPI.Height));

			// Setting Size above may already have raised OnResize and laid out once. This call
			// makes sure the layout and the initial colours are applied in any case.
			LayoutControls();
        }



        #endregion

        #region Public Methods

		/// <summary>
		/// Called when control is resized - recalculates the layout of all internal controls
		/// </summary>
		private void LayoutControls()
		{
            // Size of each anchor button  
            int anchorButtonWidth = Convert.ToInt32(0.3 * UI.CurrentDPI.Width);  

            // Edge labels are 0.3 by 0.15 inch. At 96 DPI that is 29 by 14 pixels, and the top and
            // bottom labels swap these dimensions.
            int anchorButtonHeight = Convert.ToInt32(0.15 * UI.CurrentDPI.Height);
    
			// Control area will be a square with size of the anchor chooser
			controlAreaRect = new Rectangle(this.Right - this.Height - 1, 1, this.Height - 1, this.Height - 1);

 			// Calculate the Rectangle for the sample control
			sampleAreaRect = new Rectangle(1, 1, this.Width - this.Height - 2, this.Height - 2);
			
			// if an issue exists after height adjustments, change the height instead of the control sizes
			// This is necessary because there is potential x-axis clipping caused by
			// rendering of text outside of bounds.
			if (controlAreaRect.Height % 2 != anchorButtonHeight % 2)
			{
				// Setting Size raises OnResize, which re-enters LayoutControls with the new height
				// before this call continues.
				this.Size = new Size(this.Width, this.Height + 1);
				controlAreaRect = new Rectangle(controlAreaRect.Left, controlAreaRect.Top, controlAreaRect.Width, controlAreaRect.Height+1);
			}
			
            // Layout the remaining controls based on the rectangle dimensions
            left.Size = new Size(anchorButtonWidth, anchorButtonHeight);
            // Centres the left label vertically in the square. For a square height of 82 and a
            // label height of 14, that puts it at 41 - 7 = 34, leaving 34 pixels below it as well.
            left.Location = new Point(controlAreaRect.Left, controlAreaRect.Height / 2 - left.Height / 2);

            right.Size = new Size(anchorButtonWidth, anchorButtonHeight);
            right.Location = new Point(controlAreaRect.Right - right.Width - 1, controlAreaRect.Height / 2 - right.Height / 2);

            top.Size = new Size(anchorButtonHeight, anchorButtonWidth);
            top.Location = new Point(controlAreaRect.Left + (controlAreaRect.Width / 2 - top.Size.Width / 2), controlAreaRect.Top);

            bottom.Size = new Size(anchorButtonHeight, anchorButtonWidth);
            bottom.Location = new Point(controlAreaRect.Left + (controlAreaRect.Width / 2 - top.Size.Width / 2), controlAreaRect.Bottom - top.Height - 1);

            // Layout the sample master and sample control
            samplePanel.Location = new Point(sampleAreaRect.Left, sampleAreaRect.Top);
            samplePanel.Size = new Size(30, 30);

			// Recolours the labels and restarts the sample demo for the current anchoring.
			UpdateAnchorDisplay();
		}
        #endregion

        #region Override Methods

		/// <summary>
		/// Layout runs before base.OnResize so that Resize handlers see controls already placed for
		/// the new size.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			LayoutControls();
			base.OnResize(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && sampleTimer != null)
			{
				// The timer is stopped before disposal so that no Tick fires against panels that
				// are being torn down.
				sampleTimer.Stop();
				sampleTimer.Dispose();
			}
			base.Dispose(disposing);
		}

        #endregion

        #region Click EventHandlers
        /// <summary>
        /// Toggles one AnchorStyles flag based on which edge label was pressed. Bit indexes 0 to 3
        /// correspond to Top = 1, Bottom = 2, Left = 4 and Right = 8. For example, clicking Right
        /// on Top|Left (5) flips bit 3, giving Top|Left|Right (13).
        /// </summary>
        private void anchor_MouseDown(object sender, MouseEventArgs e)
        {
			Label btn = (Label)sender;

			int anchoring = (int)currentAnchoring;
			byte anchor = 255;

			// Bit positions of the AnchorStyles flags
			if (btn.Name == "btnLeft")
				anchor = 2;
			else if (btn.Name == "btnTop")
				anchor = 0;
			else if (btn.Name == "btnRight")
				anchor = 3;
			else if (btn.Name == "btnBottom")
				anchor = 1;

			// Make sure we aren't trying to change any other bit
			if (anchor > 8)
				return;

            // An unmatched label name leaves the index at 255, and the guard above returns before
            // any bit is touched.
            bool currentSetting = Utility.IsBitSet(anchoring, anchor);
				
            // Set the bit as what it is not
			anchoring = Utility.SetBit(anchoring, anchor, !currentSetting);
			// Only the selected edge changes; any other bits in the value are carried through
			// unchanged.
			currentAnchoring = (AnchorStyles)anchoring;

            // Update the anchor display
			UpdateAnchorDisplay();
		}

        #endregion

		/// <summary>
		/// Each label's colour reflects its own flag independently, so any combination, including
		/// none, can be shown.
		/// </summary>
		private void UpdateAnchorDisplay()
		{
			// Set up the top buttons that are set and those that are not
			if ((currentAnchoring & AnchorStyles.Left) == AnchorStyles.Left)
				left.BackColor = selectedColor;
			else
				left.BackColor = unselectedColor;
						
			if ((currentAnchoring & AnchorStyles.Right) == AnchorStyles.Right)
				right.BackColor = selectedColor;
			else
				right.BackColor = unselectedColor;

			if ((currentAnchoring & AnchorStyles.Top) == AnchorStyles.Top)
				top.BackColor = selectedColor;
			else
				top.BackColor = unselectedColor;

			if ((currentAnchoring & AnchorStyles.Bottom) == AnchorStyles.Bottom)
				bottom.BackColor = selectedColor;
			else
				bottom.BackColor = unselectedColor;

            // Update the anchor sample display
            UpdateSample();
		}

        #region Update Display Methods
        /// <summary>
        /// Establishes and Begins the Sample Control Animation
        /// </summary>
        private void UpdateSample()
        {
            // The timer is paused while the sample is reset, so a tick cannot resize a half-reset
            // panel.
            try
            {
                // First, disable the timer while we set up the sample pane
                this.sampleTimer.Enabled = false;

                // Set up the Master Sample Control
                this.samplePanel.Location = new Point(this.sampleAreaRect.Left, this.sampleAreaRect.Top);
                // The grey panel returns to 30 by 30 at the sample area's origin, which is the
                // same minimum size the shrink phase stops at.
                this.samplePanel.Size = new Size(30, 30);

                // Set up the sample control
                this.sampleControl.Anchor = currentAnchoring;
                // The red child starts 2 pixels in from the top-left and 4 pixels from the right
                // and bottom edges. Its anchors then keep those distances fixed as the grey panel
                // resizes.
                this.sampleControl.Location = new Point(2, 2);
                this.sampleControl.Size = new Size(24, 24);

                // Init to "expanding"
                this.sampleExpanding = true;

                // Enable it
                this.sampleTimer.Enabled = true;
            }
            catch { }
        }

		/// <summary>
		/// Each tick grows or shrinks the grey panel by one pixel in both directions. The red child
		/// moves or stretches according to its anchors as this happens.
		/// </summary>
		private void sampleTimer_Tick(object sender, EventArgs e)
		{
            try
            {
                // If the sample is expanding
                if (sampleExpanding)
                {
                    // Increment the size
                    samplePanel.Size = new Size(samplePanel.Width + 1, samplePanel.Height + 1);

                    // See if we have more room to expand within the sample area
                    if (samplePanel.Right >= this.sampleAreaRect.Right - 1 ||
                        samplePanel.Bottom >= this.sampleAreaRect.Bottom - 1)
                    {
                        // Growth stops when the panel comes within one pixel of the sample area's
                        // right or bottom edge, whichever it reaches first.
                        this.sampleExpanding = false;
                    }
                }
                else
                {
                    // Decrement the size
                    samplePanel.Size = new Size(samplePanel.Width - 1, samplePanel.Height - 1);

                    // See if we need to start growing again
                    if (samplePanel.Width <= 30 || samplePanel.Height <= 30)
                    {
                        // Shrinking reverses at 30 pixels, so the animation loops between the
                        // minimum size and the sample area's edge.
                        this.sampleExpanding = true;
                    }
                }
            }
            catch { }
		}
        #endregion

        #region Focus Methods
		private void MFAnchorChooser_MouseMove(object sender, MouseEventArgs e)
		{
			ListBox lb = (ListBox)sender;
			if (!lb.Focused)
			{
				lb.Focus();
			}
		}

		/// <summary>
		/// Taking focus when shown lets the chooser receive input as soon as the drop-down opens.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if (this.Visible)
				this.Focus(); 
		}
        #endregion

		/// <summary>
		/// Sets the value without refreshing the label colours or restarting the sample.
		/// </summary>
		private void UpdateAnchor(AnchorStyles Anchor)
		{
			currentAnchoring = Anchor;
		}

		/// <summary>
		/// Read-only; the value changes only through label clicks or UpdateAnchor.
		/// </summary>
		public AnchorStyles CurrentAnchor
		{
			get
			{
				return currentAnchoring;
			}
		}


    }
}
