/*
 * A WinForms control for one session step. It splits its area into a caption rectangle and an edit
 * rectangle according to LabelPosition and LabelWidth. It then either hosts a child MFTextBox for
 * typed styles or paints a button, check box, image or link itself. The control keeps only a
 * display copy of the value: NotifyStepValueChanged pulls it from the handler found by walking up
 * Parent, while RealizeChanges, the drop-down callbacks and Activate push new values through
 * SetStepValue and then read the value back. EnsureSetup must run after any change to style, size,
 * font or layout so that the child box's flags and bounds match the painted layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;
using LabelAlignment = TelleRa.ScreenDesign.LabelAlignments.LabelAlignment;
using MFControl = TelleRa.DotNet.ScreenDesign.MFControl;
using StepDisplayInfo = TelleRa.DotNet.ScreenDesign.StepDisplayInfo;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// The screen control of one step: a caption placed by LabelPosition and an edit area drawn by
	/// Style. The step is addressed by SessionID and StepName; values and events go through the
	/// nearest parent that is an IClientStepEventHandler.
	/// </summary>
	public class ClientStep : Control, MFPaint
	{
		/// <summary>
		/// sessionID and stepName together identify the step; NotifyStepValueChanged ignores any
		/// call whose pair differs.
		/// </summary>
		private string sessionID;
		private string stepName;
		internal MFTextBox txt;
		/// <summary>
		/// Non-null while a drop-down is open; ShowDropDown uses it to avoid opening a second one,
		/// and every drop-down callback clears it.
		/// </summary>
		private ComboDropDown dropDown;

		private StepStyle style = StepStyle.TextBox;
		private LabelPosition labelPosition = LabelPosition.Left;
		private LabelAlignment labelAlignment = LabelAlignment.Left;
		private LabelAlignment editAlignment = LabelAlignment.Left;
		private string labelCaption = "";
		private double labelWidth = 1.0;
		private double cornerWidth = 0;
		/// <summary>
		/// Inches, like cornerWidth; 1/96 inch is one pixel at 96 DPI.
		/// </summary>
		private double lineWidth = 1.0 / 96;
		private Bitmap image, imageDown;
		private Color backColorBlend = Color.Empty;
		private Color editBackColor = SystemColors.Window;
		private Color editForeColor = SystemColors.WindowText;
		private Color editBorderColor = SystemColors.ControlDark;
		/// <summary>
		/// pressed is true from a left mouse press on a button face until the mouse is released;
		/// isChecked is the check box value cached by NotifyStepValueChanged.
		/// </summary>
		private bool readOnly, password, showFocus = true, pressed, isChecked;
		private string hintText = "";
		private int maxLength = 32767;
		/// <summary>
		/// Holds the value shown by styles that paint it themselves instead of through the edit
		/// box.
		/// </summary>
		private string displayText = "";
		/// <summary>
		/// True while SetDisplayText fills the edit box, so txt_TextChanged does not report that
		/// fill as a user change.
		/// </summary>
		private bool settingText;

		public ClientStep()
		{
			// Transparent, double-buffered, fully custom painting that is redrawn on every resize.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			BackColor = Color.Transparent;
			// Setting Size here raises OnResize before txt exists, which is why OnResize checks
			// txt for null.
			Size = new Size(240, 24);

			txt = new MFTextBox();
			// The edit box's own border is turned off; its colour comes from BorderColor, which
			// EnsureSetup sets.
			txt.SystemBorder = false;
			txt.TextChanged += txt_TextChanged;
			txt.KeyDown += txt_KeyDown;
			txt.KeyPress += txt_KeyPress;
			// Leaving the edit box commits the typed value.
			txt.LostFocus += delegate { RealizeChanges(); };
			txt.GotFocus += delegate { OnFocusChanged(); };
			Controls.Add(txt);
			// Runs once txt exists, since the setters and overrides called earlier skip this step
			// while txt is null.
			EnsureSetup();
		}

		#region Binding

		public string SessionID
		{
			get { return sessionID; }
		}

		public string StepName
		{
			get { return stepName; }
		}

		/// <summary>
		/// Ties the control to a step, takes the screen design's settings and shows the value.
		/// </summary>
		public void Bind(string SessionID, string StepName, MFControl Control)
		{
			// The IDs are stored before NotifyStepValueChanged runs, because that method ignores
			// calls that do not match them.
			sessionID = SessionID;
			stepName = StepName;
			if (Control != null)
				MFControl.CopyAttributesToControl(Control, this);
			// Name follows the step name, so a handler can find the control by its step.
			Name = StepName;
			EnsureSetup();
			NotifyStepValueChanged(SessionID, StepName);
		}

		private IClientStepEventHandler Handler
		{
			get
			{
				// Walks up from the direct parent, so the nearest handler wins. Null means the
				// control is not yet inside a handler, and every caller then does nothing.
				for (Control c = Parent; c != null; c = c.Parent)
					if (c is IClientStepEventHandler)
						return (IClientStepEventHandler)c;
				return null;
			}
		}

		/// <summary>
		/// Reads the step's value again when it is this step's.
		/// </summary>
		public void NotifyStepValueChanged(string SessionID, string StepName)
		{
			if (SessionID != sessionID || StepName != stepName)
				return;
			IClientStepEventHandler handler = Handler;
			if (handler == null)
				return;
			StepDisplayInfo info = handler.GetStepDisplayValue(sessionID, stepName);
			string text = (info == null || info.DisplayText == null) ? "" : info.DisplayText;
			// A check box takes its state from the edit value instead of the display text.
			if (style == StepStyle.CheckBox)
				isChecked = IsTrue(handler.GetStepEditValue(sessionID, stepName));
			SetDisplayText(text);
		}

		private static bool IsTrue(object Value)
		{
			// For example, a bool true, an int 1 (its text is "1") or " Yes " after trimming all
			// count as checked, while "0", "no" and null do not.
			if (Value is bool)
				return (bool)Value;
			if (Value == null)
				return false;
			string s = Value.ToString().Trim();
			return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "yes", StringComparison.OrdinalIgnoreCase);
		}

		private void SetDisplayText(string Text)
		{
			displayText = Text;
			// The flag blocks OnTextChanged, and clearing Modified keeps RealizeChanges from
			// sending this programmatic value back to the step.
			settingText = true;
			txt.Text = Text;
			txt.Modified = false;
			settingText = false;
			Invalidate();
		}

		/// <summary>
		/// Hands a value typed into the edit box to the step. A value the step refuses is shown
		/// again as the step holds it, and the error goes on to the caller.
		/// </summary>
		public void RealizeChanges()
		{
			// Only text the user changed is sent, and only when the step is not read-only.
			if (!txt.Modified || readOnly)
				return;
			IClientStepEventHandler handler = Handler;
			if (handler == null || !handler.InputEnabled)
				return;
			// Modified is cleared before the call, so the value is not sent a second time even
			// when SetStepValue throws.
			txt.Modified = false;
			try
			{
				handler.SetStepValue(sessionID, stepName, txt.Text);
			}
			finally
			{
				NotifyStepValueChanged(sessionID, stepName);
			}
		}

		#endregion

		#region Drop-downs

		/// <summary>
		/// A list entry was chosen (null when the list closed without a choice). Index is the
		/// number of typed characters, which stay unselected.
		/// </summary>
		public void DropDownListItemSelected(RunningListEntry Item, int Index)
		{
			// Clearing dropDown lets ShowDropDown open a new list later.
			dropDown = null;
			if (Item == null)
				return;
			IClientStepEventHandler handler = Handler;
			if (handler != null && !readOnly)
				handler.SetStepValue(sessionID, stepName, Item.Value);
			NotifyStepValueChanged(sessionID, stepName);
			// For example, with "ab" typed (Index 2) and "abcde" chosen, the selection starts at 2
			// with length 3, so "cde" is selected and typing goes on to replace it.
			if (Index > 0 && Index <= txt.Text.Length)
			{
				txt.SelectionStart = Index;
				txt.SelectionLength = txt.Text.Length - Index;
			}
		}

		public void DateTimeSelected(DateTime Value)
		{
			dropDown = null;
			IClientStepEventHandler handler = Handler;
			if (handler != null && !readOnly)
				handler.SetStepValue(sessionID, stepName, Value);
			NotifyStepValueChanged(sessionID, stepName);
		}

		public void DropDownAborted()
		{
			dropDown = null;
			// Closing without a choice still commits whatever was typed in the box.
			RealizeChanges();
		}

		private bool HasDropDown
		{
			get
			{
				return style == StepStyle.ComboBox || IsListStyle || style == StepStyle.Calendar
					|| style == StepStyle.NumericKeypad || style == StepStyle.AlphaKeypad;
			}
		}

		/// <summary>
		/// Styles whose value is picked from the step's list and not typed.
		/// </summary>
		private bool IsListStyle
		{
			get { return style == StepStyle.ComboList || style == StepStyle.MultipleChoice || style == StepStyle.PrinterList; }
		}

		private void ShowDropDown()
		{
			if (readOnly || dropDown != null)
				return;
			IClientStepEventHandler handler = Handler;
			if (handler == null || !handler.InputEnabled)
				return;
			List<RunningListEntry> items = null;
			// Only combo and list styles fetch entries; the calendar and keypads get an empty list
			// together with the current edit value.
			if (style == StepStyle.ComboBox || IsListStyle)
				items = handler.GetStepListValues(sessionID, stepName);
			dropDown = new ComboDropDown(items != null ? items : new List<RunningListEntry>(), handler.GetStepEditValue(sessionID, stepName), this);
		}

		#endregion

		#region Layout and painting

		/// <summary>
		/// Prepares the child edit box for the current style and size.
		/// </summary>
		public void EnsureSetup()
		{
			// Styles without a text box hide it, and Paint draws them in its place.
			bool editable = IsTextStyle;
			txt.Visible = editable;
			txt.Multiline = (style == StepStyle.MultilineTextBox);
			txt.ScrollBars = txt.Multiline ? ScrollBars.Vertical : ScrollBars.None;
			// List styles are read-only in the box because their value is picked, not typed.
			txt.ReadOnly = readOnly || IsListStyle;
			txt.UseSystemPasswordChar = password;
			txt.MaxLength = maxLength;
			txt.BackColor = editBackColor;
			txt.ForeColor = editForeColor;
			txt.BorderColor = editBorderColor;
			txt.Font = Font;
			txt.TextAlign = (editAlignment == LabelAlignment.Center ? HorizontalAlignment.Center : (editAlignment == LabelAlignment.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left));
			Rectangle r = EditRectangle;
			// A strip on the right is left free for the drop-down button, which Paint draws at the
			// same width.
			if (HasDropDown)
				r.Width -= ButtonWidth;
			txt.Bounds = r;
			Invalidate();
		}

		private bool IsTextStyle
		{
			get
			{
				return style == StepStyle.TextBox || style == StepStyle.MultilineTextBox || style == StepStyle.ComboBox
					|| IsListStyle || style == StepStyle.Calendar || style == StepStyle.NumericKeypad
					|| style == StepStyle.AlphaKeypad || style == StepStyle.Barcode || style == StepStyle.MagneticStripReader
					|| style == StepStyle.RFID || style == StepStyle.FingerprintScan;
			}
		}

		private bool IsButtonStyle
		{
			get { return style == StepStyle.FunctionButton || style == StepStyle.ImageFunctionButton; }
		}

		private int ButtonWidth
		{
			// Width is clamped to the edit height, limited to 16..24 pixels, and never wider than
			// the edit area. For example, an edit height of 30 gives 24 and a height of 10 gives
			// 16.
			get { return Math.Min(EditRectangle.Width, Math.Max(16, Math.Min(EditRectangle.Height, 24))); }
		}

		private int LabelPixels
		{
			get { return UI.GetFullPixelsFromInches(labelWidth); }
		}

		/// <summary>
		/// The caption's area; empty for no caption and for buttons, which show it on their face.
		/// </summary>
		private Rectangle LabelRectangle
		{
			get
			{
				Rectangle r = ClientRectangle;
				if (IsButtonStyle || labelPosition == LabelPosition.None)
					return Rectangle.Empty;
				// A top caption is one font line plus 2 pixels high; left and right captions take
				// LabelWidth but never more than the control is wide.
				if (labelPosition == LabelPosition.Top)
					return new Rectangle(r.Left, r.Top, r.Width, Math.Min(r.Height, Font.Height + 2));
				int w = Math.Min(r.Width, LabelPixels);
				if (labelPosition == LabelPosition.Right)
					return new Rectangle(r.Right - w, r.Top, w, r.Height);
				return new Rectangle(r.Left, r.Top, w, r.Height);
			}
		}

		private Rectangle EditRectangle
		{
			get
			{
				Rectangle r = ClientRectangle;
				Rectangle l = LabelRectangle;
				if (l.IsEmpty)
					return r;
				// Left and right captions leave a 2-pixel gap, and Math.Max keeps the size from
				// going negative. For example, a 240-pixel control with a 96-pixel left caption
				// gets an edit area starting at x = 98 and 142 pixels wide.
				if (labelPosition == LabelPosition.Top)
					return new Rectangle(r.Left, l.Bottom, r.Width, Math.Max(0, r.Height - l.Height));
				if (labelPosition == LabelPosition.Right)
					return new Rectangle(r.Left, r.Top, Math.Max(0, r.Width - l.Width - 2), r.Height);
				return new Rectangle(l.Right + 2, r.Top, Math.Max(0, r.Width - l.Width - 2), r.Height);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// txt is null during the constructor's Size assignment, so setup waits until the edit
			// box exists.
			if (txt != null)
				EnsureSetup();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (txt != null)
				EnsureSetup();
		}

		/// <summary>
		/// Left empty so that Paint draws the background itself through UI.PaintControlBackground,
		/// including the blend and transparency.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Paint(e, Point.Empty, null);
		}

		/// <summary>
		/// Draws the step at Offset, the same way for its own paint and for a parent's.
		/// </summary>
		public void Paint(PaintEventArgs pe, Point Offset, Control Control)
		{
			// Offset shifts every rectangle, so that a parent can draw this step onto its own
			// surface with the same code used by OnPaint.
			Graphics g = pe.Graphics;
			UI.PaintControlBackground(this, pe, Offset, BackColor, backColorBlend);

			Rectangle label = LabelRectangle;
			if (!label.IsEmpty && labelCaption != null && labelCaption.Length > 0)
			{
				label.Offset(Offset);
				StringFormat format = labelAlignment == LabelAlignment.Center ? GraphicCache.CenterCenterFormat : (labelAlignment == LabelAlignment.Right ? GraphicCache.RightCenterFormat : GraphicCache.LeftCenterFormat);
				g.DrawString(labelCaption, Font, GraphicCache.GetBrush(Enabled ? ForeColor : SystemColors.GrayText), label, format);
			}

			Rectangle edit = EditRectangle;
			edit.Offset(Offset);
			// A caption can take all the room; with no edit area there is nothing more to draw.
			if (edit.Width <= 0 || edit.Height <= 0)
				return;

			if (IsButtonStyle)
			{
				// A transparent BackColor (alpha 0) would give an invisible face, so
				// SystemColors.Control is used instead.
				DrawButton(g, edit, pressed, showFocus && Focused, BackColor.A == 0 ? SystemColors.Control : BackColor, backColorBlend, editBorderColor, (float)cornerWidth, (float)lineWidth);
				Bitmap face = (pressed && imageDown != null) ? imageDown : image;
				Rectangle text = edit;
				if (face != null)
				{
					// With a caption present, the picture is aligned to the left and the caption
					// is drawn in the space to its right; otherwise the picture is centred.
					Rectangle pic = UI.DrawPictureZoomed(g, face, new Rectangle(edit.Left + 4, edit.Top + 4, edit.Width - 8, edit.Height - 8), labelCaption.Length > 0 ? StringAlignment.Near : StringAlignment.Center, StringAlignment.Center, 1.0, true);
					text = new Rectangle(pic.Right + 4, edit.Top, edit.Right - pic.Right - 4, edit.Height);
				}
				g.DrawString(labelCaption, Font, GraphicCache.GetBrush(Enabled ? ForeColor : SystemColors.GrayText), text, GraphicCache.CenterCenterFormat);
			}
			else if (style == StepStyle.CheckBox)
			{
				// The box is 0.1875 inch at the current DPI, for example 18 pixels at 96 DPI, and
				// no taller than the edit area.
				int s = Math.Min(edit.Height, Convert.ToInt32(UI.CurrentDPI.Width * 0.1875));
				Rectangle box = new Rectangle(edit.Left, edit.Top + (edit.Height - s) / 2, s, s);
				UI.DrawPictureZoomed(g, isChecked ? Utility.ImageCheckboxChecked : Utility.ImageCheckboxUnchecked, box, StringAlignment.Center, StringAlignment.Center, 0, true);
			}
			else if (style == StepStyle.ImageOnly || style == StepStyle.ImageOnlyStretch || style == StepStyle.ImageOnlyZoom || style == StepStyle.BarcodeImage)
			{
				if (image != null)
				{
					if (style == StepStyle.ImageOnlyStretch)
						g.DrawImage(image, edit);
					else
						UI.DrawPictureZoomed(g, image, edit, StringAlignment.Center, StringAlignment.Center, style == StepStyle.ImageOnlyZoom ? 0 : 1.0, true);
				}
			}
			else if (!IsTextStyle)
			{
				// Labels show the value; attachments, pictures and signatures show it as a link.
				bool link = style != StepStyle.LabelOnly && style != StepStyle.LabelAsis && style != StepStyle.PrinterListCaption;
				// The underlined font is created for each paint and disposed right after the text
				// is drawn.
				Font f = link ? new Font(Font, FontStyle.Underline) : Font;
				g.DrawString(displayText, f, GraphicCache.GetBrush(link ? GraphicCache.LinkTextColor : editForeColor), edit, GraphicCache.LeftCenterFormat);
				if (link)
					f.Dispose();
			}
			else if (HasDropDown)
			{
				// This sits in the strip that EnsureSetup kept free, and it is drawn pressed while
				// a drop-down is open.
				Rectangle button = new Rectangle(edit.Right - ButtonWidth, edit.Top, ButtonWidth, Math.Min(edit.Height, txt.Height));
				UI.DrawSystemComboBoxButton(g, button, dropDown != null, true);
			}
		}

		/// <summary>
		/// Draws a push button face: a rounded, vertically shaded rectangle, darker while pressed.
		/// Corner and line widths are in inches.
		/// </summary>
		public static void DrawButton(Graphics Graphics, Rectangle Area, bool Pressed, bool Focused, Color BackColor, Color BackColorBlend, Color BorderColor, float CornerWidth, float LineWidth)
		{
			// Empty colours fall back to the desktop button colour, a shade derived with
			// AdjustColorBrightness, and ControlDark.
			Color back = BackColor.IsEmpty ? DesktopUI.Current.ButtonBackStartColor : BackColor;
			Color blend = BackColorBlend.IsEmpty ? UI.AdjustColorBrightness(back, -0.1) : BackColorBlend;
			Color border = BorderColor.IsEmpty ? SystemColors.ControlDark : BorderColor;
			if (Pressed)
			{
				back = UI.AdjustColorBrightness(back, -0.15);
				blend = UI.AdjustColorBrightness(blend, -0.15);
			}
			// One pixel smaller so the right and bottom border lines stay inside Area.
			Rectangle r = new Rectangle(Area.Left, Area.Top, Area.Width - 1, Area.Height - 1);
			UI.DrawRoundedRectangle(Graphics, r, Math.Max(1, UI.GetFullPixelsFromInches(LineWidth)), UI.GetFullPixelsFromInches(CornerWidth), border, back, blend);
			if (Focused)
				UI.DrawFocusRectangle(Graphics, Area);
		}

		#endregion

		#region Input

		private void OnFocusChanged()
		{
			IClientStepEventHandler handler = Handler;
			if (handler != null)
				handler.FocusChanged(sessionID, stepName);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// With an edit box, focus moves into it and its GotFocus reports the change; otherwise
			// the change is reported here and the focus look is repainted.
			if (txt.Visible)
				txt.Focus();
			else
			{
				OnFocusChanged();
				Invalidate();
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		private void txt_TextChanged(object sender, EventArgs e)
		{
			// Only user typing raises this control's TextChanged.
			if (!settingText)
				OnTextChanged(e);
		}

		private void txt_KeyDown(object sender, KeyEventArgs e)
		{
			// F4 or Alt+Down opens the drop-down and stops the key there.
			if (HasDropDown && (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)))
			{
				ShowDropDown();
				e.Handled = true;
				return;
			}
			// Return commits in a single-line box; in a multiline box it stays a newline.
			if (e.KeyCode == Keys.Return && !txt.Multiline)
				RealizeChanges();
			ForwardKeyNavigation(e);
		}

		private void ForwardKeyNavigation(KeyEventArgs e)
		{
			// Only Tab, Up, Down and Return move between steps, and a multiline box keeps the
			// arrows and Return for editing.
			if (e.KeyCode != Keys.Tab && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down && e.KeyCode != Keys.Return)
				return;
			if (txt.Multiline && e.KeyCode != Keys.Tab)
				return;
			IClientStepEventHandler handler = Handler;
			if (handler != null)
				handler.KeyNavigation(this, e);
		}

		private void txt_KeyPress(object sender, KeyPressEventArgs e)
		{
			IClientStepEventHandler handler = Handler;
			// Control characters such as Backspace are not passed to the handler.
			if (handler != null && !char.IsControl(e.KeyChar))
				handler.ClientStepKeyPressed(this, txt, e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Space and Return are treated as input keys so that OnKeyDown receives them and can
			// activate the step.
			return keyData == Keys.Space || keyData == Keys.Return || base.IsInputKey(keyData);
		}

		/// <summary>
		/// Tab, and the arrows on a step without an edit box, are dialog keys that never reach
		/// KeyDown (of the step or its edit box): they go to the handler here, so they move to the
		/// next step, on the next page too, instead of to the window's buttons.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			KeyEventArgs e = new KeyEventArgs(keyData);
			if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift) || keyData == Keys.Up || keyData == Keys.Down)
				ForwardKeyNavigation(e);
			// When the handler sets Handled, default dialog processing, such as focus moving to
			// the window's buttons, is skipped.
			return e.Handled || base.ProcessDialogKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Space and Return activate only steps that have no edit box; other keys may navigate.
			if ((e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) && !txt.Visible)
			{
				Activate();
				e.Handled = true;
			}
			else
				ForwardKeyNavigation(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Any click takes focus first, even one that goes on to open a drop-down.
			if (CanFocus)
				Focus();
			if (e.Button != MouseButtons.Left)
				return;
			// A button is pressed only inside its face, and a drop-down opens only from a click on
			// the button strip at the right.
			if (IsButtonStyle && EditRectangle.Contains(e.Location))
			{
				pressed = true;
				Invalidate();
			}
			else if (HasDropDown && !EditRectangle.IsEmpty && e.X >= EditRectangle.Right - ButtonWidth)
				ShowDropDown();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Any release clears the pressed look. Activation needs a release inside the edit
			// area, after either a press on a button or any click on a non-typed, non-button
			// style, so releasing outside cancels a button press.
			bool wasPressed = pressed;
			pressed = false;
			Invalidate();
			if (e.Button == MouseButtons.Left && EditRectangle.Contains(e.Location) && (wasPressed || (!IsButtonStyle && !txt.Visible)))
				Activate();
		}

		/// <summary>
		/// A click (or Space) on a step that is not typed into: a button is pressed, a check box
		/// flips, and an attachment or picture opens through the handler.
		/// </summary>
		private void Activate()
		{
			IClientStepEventHandler handler = Handler;
			if (handler == null || !handler.InputEnabled || !Enabled)
				return;
			if (IsButtonStyle)
				handler.ButtonClick(sessionID, stepName);
			else if (style == StepStyle.CheckBox)
			{
				if (readOnly)
					return;
				// The cached value is flipped, and reading it back refreshes isChecked from what
				// the step accepted.
				handler.SetStepValue(sessionID, stepName, !isChecked);
				NotifyStepValueChanged(sessionID, stepName);
			}
			else if (style != StepStyle.LabelOnly && style != StepStyle.LabelAsis && style != StepStyle.PrinterListCaption && style != StepStyle.ImageOnly && style != StepStyle.ImageOnlyStretch && style != StepStyle.ImageOnlyZoom && style != StepStyle.BarcodeImage)
				handler.LinkClick(sessionID, stepName);
		}

		#endregion

		#region Properties

		public StepStyle Style
		{
			get { return style; }
			set
			{
				style = value;
				// EnsureSetup needs txt, so a style set before the edit box exists is applied
				// later by the constructor.
				if (txt != null)
					EnsureSetup();
			}
		}

		public string LabelCaption
		{
			get { return labelCaption; }
			// Null is stored as "" because Paint reads labelCaption.Length.
			set { labelCaption = (value == null ? "" : value); Invalidate(); }
		}

		public LabelPosition LabelPosition
		{
			get { return labelPosition; }
			set { labelPosition = value; EnsureSetup(); }
		}

		/// <summary>
		/// The width of a left or right caption, in inches.
		/// </summary>
		public double LabelWidth
		{
			get { return labelWidth; }
			set { labelWidth = value; EnsureSetup(); }
		}

		public LabelAlignment LabelAlignment
		{
			get { return labelAlignment; }
			set { labelAlignment = value; Invalidate(); }
		}

		public LabelAlignment EditAlignment
		{
			get { return editAlignment; }
			set { editAlignment = value; EnsureSetup(); }
		}

		public Bitmap Image
		{
			get { return image; }
			set { image = value; Invalidate(); }
		}

		public Bitmap ImageDown
		{
			get { return imageDown; }
			set { imageDown = value; Invalidate(); }
		}

		public Color BackColorBlend
		{
			get { return backColorBlend; }
			set { backColorBlend = value; Invalidate(); }
		}

		public Color EditBackColor
		{
			get { return editBackColor; }
			set { editBackColor = value; EnsureSetup(); }
		}

		public Color EditForeColor
		{
			get { return editForeColor; }
			set { editForeColor = value; EnsureSetup(); }
		}

		public Color EditBorderColor
		{
			get { return editBorderColor; }
			set { editBorderColor = value; EnsureSetup(); }
		}

		/// <summary>
		/// The corner radius of a button face, in inches.
		/// </summary>
		public double CornerWidth
		{
			get { return cornerWidth; }
			set { cornerWidth = value; Invalidate(); }
		}

		/// <summary>
		/// The border width of a button face, in inches.
		/// </summary>
		public double LineWidth
		{
			get { return lineWidth; }
			set { lineWidth = value; Invalidate(); }
		}

		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; EnsureSetup(); }
		}

		public bool Password
		{
			get { return password; }
			set { password = value; EnsureSetup(); }
		}

		public bool ShowFocus
		{
			get { return showFocus; }
			set { showFocus = value; Invalidate(); }
		}

		public string HintText
		{
			get { return hintText; }
			set { hintText = (value == null ? "" : value); }
		}

		public int MaxLength
		{
			get { return maxLength; }
			set { maxLength = value; EnsureSetup(); }
		}

		/// <summary>
		/// The text shown for the step's value.
		/// </summary>
		public override string Text
		{
			// Typed styles report the live box contents, including unsent edits; the other styles
			// report displayText.
			get { return IsTextStyle ? txt.Text : displayText; }
			// Setting the text goes through SetDisplayText, so it neither raises TextChanged nor
			// marks the box as modified.
			set { SetDisplayText(value == null ? "" : value); }
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && dropDown != null)
			{
				// An open drop-down is detached before the control goes away, and the field is
				// cleared.
				dropDown.Detach(true);
				dropDown = null;
			}
			base.Dispose(disposing);
		}
	}
}
