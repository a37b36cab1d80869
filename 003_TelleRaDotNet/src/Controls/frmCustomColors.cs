/*
 * A modal dialog that works on its own copy of a CustomColors list, so the caller's list is
 * untouched unless the caller reads CustomColors back. The constructor uses reflection to find a
 * Color property by name on each target control and saves its value. Selecting a list entry writes
 * that colour into every found property as a live preview, and OnFormClosed writes the saved
 * values back. Add appends a colour from a ColorDialog, Remove rebuilds the copy without the
 * selected entry, and the text box relabels the selected entry. Use or a double click stores
 * CurrentColor and closes with OK. Two static members show a colour's name as a tooltip for any
 * list box holding ListEntry<Color> items.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Manages the user's named custom colours: add, rename, remove and pick one. While a colour is
	/// selected it is shown on the target controls' property; their colours are put back when the
	/// dialog closes. After OK, CustomColors is the edited list and CurrentColor the colour picked
	/// with "Use" (Color.Empty when none was).
	/// </summary>
	public class frmCustomColors : Form
	{
		/// <summary>
		/// Shared by every list box passed to the static tooltip methods. colorTipIndex remembers
		/// the item last shown, across all of those lists.
		/// </summary>
		private static ToolTip colorTip = new ToolTip();
		private static int colorTipIndex = -1;

		private CustomColors customColors;
		private Color currentColor = Color.Empty;
		private Control[] targetControls;
		private PropertyInfo[] targetProperties;
		private object[] originalValues;
		private bool allowAlpha;
		private ListBox lstColors;
		private TextBox txtLabel;

		public frmCustomColors(CustomColors CustomColors, Color CurrentColor, Control[] TargetControls, string TargetProperty, bool AllowAlpha)
		{
			// A Skip of -1 keeps every entry, and a null list gives an empty copy.
			customColors = Copy(CustomColors, -1);
			allowAlpha = AllowAlpha;
			targetControls = (TargetControls != null ? TargetControls : new Control[0]);
			targetProperties = new PropertyInfo[targetControls.Length];
			originalValues = new object[targetControls.Length];
			for (int i = 0; i < targetControls.Length; i++)
			{
				if (targetControls[i] != null && TargetProperty != null)
					targetProperties[i] = targetControls[i].GetType().GetProperty(TargetProperty, typeof(Color));
				if (targetProperties[i] != null)
					originalValues[i] = targetProperties[i].GetValue(targetControls[i], null);
			}

			Text = "Custom Colors";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 300);

			lstColors = new ListBox();
			lstColors.Bounds = new Rectangle(12, 12, 240, 240);
			lstColors.DrawMode = DrawMode.OwnerDrawFixed;
			lstColors.ItemHeight = 20;
			lstColors.IntegralHeight = false;
			lstColors.DrawItem += lstColors_DrawItem;
			lstColors.SelectedIndexChanged += lstColors_SelectedIndexChanged;
			lstColors.DoubleClick += delegate { UseSelected(); };

			txtLabel = new TextBox();
			txtLabel.Bounds = new Rectangle(12, 262, 240, 24);
			txtLabel.TextChanged += delegate
			{
				if (lstColors.SelectedIndex >= 0)
				{
					// An empty box stores a null label, which the list then draws as the colour's
					// name.
					customColors.ChangeUserLabel(lstColors.SelectedIndex, txtLabel.Text.Length == 0 ? null : txtLabel.Text);
					lstColors.Invalidate();
				}
			};

			Button btnAdd = MakeButton("&Add...", 12, delegate { AddColor(); });
			Button btnRemove = MakeButton("&Remove", 44, delegate { RemoveSelected(); });
			Button btnUse = MakeButton("&Use Color", 76, delegate { UseSelected(); });
			Button btnOK = MakeButton("OK", 228, null);
			btnOK.DialogResult = DialogResult.OK;
			Button btnCancel = MakeButton("Cancel", 260, null);
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			Controls.AddRange(new Control[] { lstColors, txtLabel, btnAdd, btnRemove, btnUse, btnOK, btnCancel });
			FillList();

			// Each match overwrites the selection, so with duplicates the last equal entry wins,
			// and selecting it previews it at once. Color equality also compares whether a colour
			// is named, so Color.Red does not equal FromArgb(255, 0, 0).
			for (int i = 0; i < customColors.Count; i++)
				if (customColors[i] == CurrentColor)
					lstColors.SelectedIndex = i;
		}

		public CustomColors CustomColors
		{
			get { return customColors; }
		}

		public Color CurrentColor
		{
			get { return currentColor; }
		}

		/// <summary>
		/// Shows the name of the custom colour under Location in List as a tool tip.
		/// </summary>
		public static void ShowCustomColorTooltip(ListBox List, Point Location)
		{
			int index = List.IndexFromPoint(Location);
			// Moves within the same item return early, so the tip is not shown again on every
			// mouse move.
			if (index == colorTipIndex)
				return;
			colorTipIndex = index;
			// Pointing at no item (index -1), or at an item of another type, hides the tip.
			if (index < 0 || !(List.Items[index] is ListEntry<Color>))
			{
				colorTip.Hide(List);
				return;
			}
			ListEntry<Color> entry = (ListEntry<Color>)List.Items[index];
			string text = MFColorSwatch.GetColorName(entry.Value, null);
			if (entry.DisplayName != null && entry.DisplayName.Length > 0)
				text = entry.DisplayName + " (" + text + ")";
			// The tip appears 16 pixels below and to the right of the pointer and lasts 3000 ms.
			colorTip.Show(text, List, Location.X + 16, Location.Y + 16, 3000);
		}

		public static void HideCustomColorTooltip(ListBox List)
		{
			colorTipIndex = -1;
			colorTip.Hide(List);
		}

		private Button MakeButton(string Text, int Top, EventHandler Click)
		{
			Button b = new Button();
			b.Text = Text;
			b.Bounds = new Rectangle(262, Top, 86, 26);
			if (Click != null)
				b.Click += Click;
			return b;
		}

		/// <summary>
		/// A copy of Colors without the entry at Skip (-1 for none).
		/// </summary>
		private static CustomColors Copy(CustomColors Colors, int Skip)
		{
			CustomColors copy = new CustomColors();
			if (Colors != null)
				for (int i = 0; i < Colors.Count; i++)
					if (i != Skip)
						copy.Add(Colors[i], Colors.GetUserLabel(i));
			return copy;
		}

		private void FillList()
		{
			lstColors.BeginUpdate();
			lstColors.Items.Clear();
			for (int i = 0; i < customColors.Count; i++)
				lstColors.Items.Add(customColors[i]);
			lstColors.EndUpdate();
		}

		private void AddColor()
		{
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.FullOpen = true;
				// The dialog starts from the selected colour, or from white when nothing is
				// selected.
				dlg.Color = (lstColors.SelectedItem is Color ? (Color)lstColors.SelectedItem : Color.White);
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				Color c = dlg.Color;
				// Without AllowAlpha, a translucent choice is made opaque while keeping its RGB;
				// alpha 128 red becomes alpha 255 red.
				if (!allowAlpha && c.A < 255)
					c = Color.FromArgb(255, c);
				customColors.Add(c, null);
				FillList();
				// The new colour is last, and selecting it raises SelectedIndexChanged, which
				// clears the label box and previews the colour.
				lstColors.SelectedIndex = lstColors.Items.Count - 1;
			}
		}

		private void RemoveSelected()
		{
			int index = lstColors.SelectedIndex;
			if (index < 0)
				return;
			// A fresh copy that skips the index keeps the order and labels of the remaining
			// entries.
			customColors = Copy(customColors, index);
			FillList();
			if (lstColors.Items.Count > 0)
				lstColors.SelectedIndex = Math.Min(index, lstColors.Items.Count - 1);
		}

		private void UseSelected()
		{
			if (!(lstColors.SelectedItem is Color))
				return;
			currentColor = (Color)lstColors.SelectedItem;
			// Setting DialogResult closes the modal dialog. The OK button alone leaves
			// CurrentColor as Color.Empty.
			DialogResult = DialogResult.OK;
		}

		private void lstColors_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = lstColors.SelectedIndex;
			// Setting the box raises its TextChanged handler, which writes the same label back
			// onto the entry.
			txtLabel.Text = (index >= 0 ? customColors.GetUserLabel(index) : "");
			if (index >= 0)
				ShowOnTargets(customColors[index]);
		}

		private void ShowOnTargets(Color Color)
		{
			for (int i = 0; i < targetControls.Length; i++)
				if (targetProperties[i] != null)
					targetProperties[i].SetValue(targetControls[i], Color, null);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Runs however the dialog closes, so a preview never outlives it; the caller gets the
			// chosen colour only through CurrentColor.
			for (int i = 0; i < targetControls.Length; i++)
				if (targetProperties[i] != null)
					targetProperties[i].SetValue(targetControls[i], originalValues[i], null);
			base.OnFormClosed(e);
		}

		private void lstColors_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;
			Color c = customColors[e.Index];
			// The swatch is 24 pixels wide and inset 2 pixels; the text starts 6 pixels to its
			// right.
			Rectangle swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 24, e.Bounds.Height - 4);
			e.Graphics.FillRectangle(GraphicCache.GetBrush(c), swatch);
			e.Graphics.DrawRectangle(GraphicCache.GetPen(SystemColors.ControlDark), swatch);
			string label = customColors.GetUserLabel(e.Index);
			// Unlabelled entries show the colour's name instead.
			string text = (label != null ? label : MFColorSwatch.GetColorName(c, null));
			Rectangle textRect = new Rectangle(swatch.Right + 6, e.Bounds.Top, e.Bounds.Width - swatch.Width - 10, e.Bounds.Height);
			e.Graphics.DrawString(text, e.Font, GraphicCache.GetBrush(e.ForeColor), textRect, GraphicCache.LeftCenterSingleLineFormat);
		}
	}
}
