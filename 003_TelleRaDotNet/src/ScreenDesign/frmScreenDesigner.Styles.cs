/*
 * Finds the theme styles that fit the current designer selection, lists them in the Styles tab
 * grid and the style menus, and applies a chosen style to the selected controls.
 * GetStylesForSelection sorts the selection into one of three cases: a single page form, controls
 * that all share one SetType, or mixed types. Its results feed UpdateAvailableStyleOptions, which
 * builds menu items that carry their StyleInfo in Tag. The click handlers read that Tag back and
 * call ApplyStyleToSelection. The same part also recolors the form for dark mode and switches the
 * active toolbox when the tab changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Web;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;
using System.ComponentModel.Design;
using TelleRa.DotNet.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
	public partial class frmScreenDesigner: System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns the styles that fit the selection and reports its traits through the ref
		/// arguments. A single baseForm returns at once with only the page default, and leaves
		/// IsMixedTypes as the caller passed it. With no selection, the loop never sets st, so the
		/// result is empty and IsMixedTypes comes back true.
		/// </summary>
		private List<StyleInfo> GetStylesForSelection(Theme ForTheme, ref int SelectionCount, 
			ref bool IsPageStyle, ref bool IsMixedTypes, ref SetType SetType){
			List<Control> ctl = this.GetSelectedComponents();
			SelectionCount = ctl.Count;
			List<StyleInfo> rv = new List<StyleInfo>();
			// A null theme falls back to the theme currently selected in the authoring
			// environment.
			Theme thm = ForTheme==null? AuthoringUtility.SelectedTheme:ForTheme;
			SetType st = null;
			IsPageStyle = false;
			if(SelectionCount==1)
			{
				if(ctl[0] is baseForm)
				{
					IsPageStyle = true;
					rv.Add(thm.GetDefaultStyleForControl(ctl[0]));
					st = null;
					SetType = null;
					return rv;
				}
				else
					st = new SetType(ctl[0]);
			}
			else
			{
				foreach(Control c in ctl)
				{
					// The first control fixes the SetType. For example, if the third of three
					// controls has a SetType that differs, st is cleared and the selection counts
					// as mixed.
					if(st == null)
						st = new SetType(c);
					else if(!(new SetType(c)).IsEqualTo(st))
					{
						st = null;
						break;
					}
				}
			}
			if(st != null){
				IsMixedTypes = false;
				// Styles are looked up from ctl[0] alone, which is enough because every selected
				// control passed the SetType check.
				rv.AddRange(thm.GetAllStylesForControl(ctl[0], false));
				if(rv.Count == 0)
				{
					// The name is changed on the object returned by Clone, not on the one
					// GetDefaultStyleForControl returned, so the marker "(Theme Default)" goes on
					// that clone.
					StyleInfo tmp = thm.GetDefaultStyleForControl(ctl[0]).Clone();
					tmp.Name = "(Theme Default)";
					rv.Add(tmp);
				}
				SetType = st;
			}
			else{
				IsMixedTypes=true;
				SetType = null;
			}
			return rv;
		}
		private void UpdateAvailableStyleOptions(Theme ForTheme, 
			List<StyleInfo> AvailableStyles, 
			int SelectionCount,
			bool IsPageStyle,
			bool IsMixedTypes, 
			SetType SetType)
		{
			// An empty selection gives an empty style list, so the count checks below also leave
			// apply disabled.
			if(SelectionCount == 0){
				cmdApplyStyle.Enabled = false;
				cmdSaveStyle.Enabled = false;
				btnSaveStyle.Enabled = false;
			}
            cmdApplyStyle.Visible = !IsPageStyle;
			cmdApplyPageStyle.Visible = IsPageStyle;
			cmdApplyPageStyle.Enabled = AvailableStyles != null && AvailableStyles.Count > 0;
			cmdApplyStyle.Enabled = AvailableStyles != null && AvailableStyles.Count > 0;
			cmdSaveStyle.Text = "Save Style To \"" + ForTheme.Name + "\"...";
			btnSaveStyle.Text = cmdSaveStyle.Text;
			// Saving needs exactly one control that is not the page itself. The toolbar button
			// mirrors the menu item.
			cmdSaveStyle.Enabled = !IsPageStyle && SelectionCount == 1;
			btnSaveStyle.Enabled = cmdSaveStyle.Enabled;
			cmdApplyStyle.DropDownItems.Clear();
			if(AvailableStyles!=null)
			{
				int col=1;
				foreach(StyleInfo st in AvailableStyles)
				{
					string name = st.Name;
					
                    // The first style is labeled as the default. For styles A and B the items read
                    // "A (Default)" and "B", but a lone synthesized "(Theme Default)" entry keeps
                    // its own name.
                    if(col==1){
                        if(!(AvailableStyles.Count==1 && name=="(Theme Default)"))
						    name += " (Default)";
                    }
					ToolStripMenuItem mi = new ToolStripMenuItem(name);
					// Names run "cmdApplyStyle=1", "cmdApplyStyle=2", and so on. The click handler
					// matches this prefix and reads the style back from Tag.
					mi.Name = "cmdApplyStyle" + "=" + col.ToString();
					mi.Tag = st;
					col++;
					cmdApplyStyle.DropDownItems.Add(mi);
				}
			}
		}
		/// <summary>
		/// Rebuilds the style menus each time the Theme menu opens. Any exception is swallowed, so
		/// the menu still opens.
		/// </summary>
		private void cmdTheme_DropDownOpening(object sender, System.EventArgs e)
		{
			int selectionCount = 0;
			bool isPageStyle = false;
			bool isMixedTypes = false;
			SetType SetType = null;
			try{
				Theme thm = AuthoringUtility.SelectedTheme;
				List<StyleInfo> availStyles = this.GetStylesForSelection(thm, ref selectionCount, ref isPageStyle, ref isMixedTypes, ref SetType);
				UpdateAvailableStyleOptions(thm, availStyles, selectionCount, isPageStyle, isMixedTypes, SetType);
			}
			catch{}
		}

		private void cmdApplyStyle_DropDownItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			string cmd = MFToolStripUtility.GetCommandName(e.ClickedItem);
			switch(cmd)
			{
				case "cmdSaveStyle":
					List<Control> ctl = this.GetSelectedComponents();
					// Forms are excluded, since the page uses the theme's PageStyle rather than a
					// style set.
					if(ctl.Count == 1 && !(ctl[0] is Form))
					{
						SetType setType = new SetType(ctl[0]);
						StyleSet set = AuthoringUtility.SelectedTheme.GetOrCreateSet(setType);
						StyleInfo newInfo = set.AddStyle(ctl[0]);
						using (frmStyleEditor dlg = new frmStyleEditor(set.SetType, newInfo, this.task.Task.DBConnection.UserLogin))
						{
							// On cancel this removes the entry at Count-1, so it relies on
							// AddStyle having appended the new style at the end.
							if(dlg.ShowDialog(this) == DialogResult.Cancel)
								set.RemoveStyle(set.Count-1);
						}
						this.PopulateAvailableStyles();
					}
                    break;
                case "cmdApplyPageStyle":
                    //save any pending changes to ensure proper deltas (i.e. widths with % were changed to resize.
                    this.RealizeDesignChanges(this.CurrentPageView);
                    // The page style is applied to the designer's form with a null task, unlike
                    // per-control styling, which passes task.Task.
                    AuthoringUtility.SelectedTheme.PageStyle.ApplyStyleToControl(null, form);
					break;
				default:
					if(e.ClickedItem.Name.StartsWith("cmdApplyStyle=")){
						StyleInfo info = (StyleInfo)e.ClickedItem.Tag;
						this.ApplyStyleToSelection(info);
					}
					break;
			}
		}
		void ApplyStyleToSelection(StyleInfo Style)
		{
            //save any pending changes to ensure proper deltas (i.e. widths with % were changed to resize.
            this.RealizeDesignChanges(this.CurrentPageView);
			List<Control> ctl = this.GetSelectedComponents();
			// The selection is cleared while styles are applied and restored afterwards. The
			// second RealizeDesignChanges commits what the style changed.
			this.SelectComponents((Control)null);
			foreach(Control c in ctl)
			{
				Style.ApplyStyleToControl(task.Task, c);
			}
			this.SelectComponents(ctl);
            this.RealizeDesignChanges(this.CurrentPageView);
		}
		private void PopulateAvailableStyles()
		{
            // Does nothing unless the Styles tab is showing in a visible tool area.
            if (flatTabToolbox.SelectedTab != tabStyles || !pnlToolArea.Visible)
				return;
			int selectionCount = 0;
			bool isPageStyle = false;
			bool isMixedTypes = false;
			SetType SetType = null;
			Theme thm = AuthoringUtility.SelectedTheme;
			List<StyleInfo> availStyles = this.GetStylesForSelection(thm, ref selectionCount, ref isPageStyle, ref isMixedTypes, ref SetType);
			string watermark = "(There are no styles associated with this selection)";
			// The watermark explains an empty list: nothing selected, mixed input types, or no
			// user-defined styles for the type.
			if(availStyles.Count == 0)
			{
				if(selectionCount == 0)
					watermark = "(No items selected)";
				else if(isMixedTypes)
					watermark = "(There are multiple input styles selected.  Theme styles can only be applied to items of the same input style)";
				else
					watermark = "(There are no user-defined styles in the theme for this type of input)";
			}
			gridStyles.ChangeStylesSelection(AuthoringUtility.SelectedTheme, SetType, availStyles, isPageStyle, watermark);
			
			// Passing null here leaves the apply menu empty and disabled. Its items are filled in
			// only when the Theme menu drops down.
			UpdateAvailableStyleOptions(thm, null, selectionCount, isPageStyle, isMixedTypes, SetType);

		}


		private void gridStyles_SelectionChanged(object sender, System.EventArgs e)
		{

		}

		private void stylesGrid1_GridCellClicked(TelleRa.DotNet.Controls.InfoGrid Grid, int Row, int Col, ref bool Cancel)
		{
			try{
				// Row is shifted down by one to index the grid's row data, and column 0 holds the
				// StyleInfo. Any failure cancels the click instead of applying a style.
				StyleInfo info = (StyleInfo)Grid.GetRowDataAt(Row-1)[0];
				if(info != null){
					this.ApplyStyleToSelection(info);
				}
			}
			catch{Cancel = true;}
		}

		private void gridStyles_StyleEdited(string StyleID)
		{
			this.PopulateAvailableStyles();
		}

		private void btnSaveStyle_Click(object sender, System.EventArgs e)
		{
			// Raises the save menu item's click, so the button shares its command path.
			this.cmdSaveStyle.PerformClick();
		}
        private static Color darkModeBackground = Color.FromArgb(27, 27, 27);
        /// <summary>
        /// On switches between the fixed dark palette and the system colors. The status labels also
        /// drop their borders in dark mode.
        /// </summary>
        private void SetDarkMode(bool On)
        {
            Color back = On ? Color.FromArgb(77, 96, 130) : Color.Transparent;
            Color fr = On ? Color.White : SystemColors.ControlText;
            Color c = On ? Color.FromArgb(214, 224, 237) : SystemColors.Control;
            Color wb = On ? c : SystemColors.Window;
            Color wf = On ? Color.FromArgb(20, 20, 20) : SystemColors.WindowText;
            Color pageList = On ? Color.FromArgb(177, 196, 230) : Color.White;

            
            lblSelection.BackColor = back;
            lblWorkflow.BackColor = back;
            lblSize.BackColor = back;
            lblFileSize.BackColor = back;
            lblSelection.ForeColor = fr;
            lblWorkflow.ForeColor = fr;
            lblSize.ForeColor = fr;
            lblFileSize.ForeColor = fr;
            lblSelection.ShowBorder = !On;
            lblWorkflow.ShowBorder = !On;
            lblSize.ShowBorder = !On;
            lblFileSize.ShowBorder = !On;
            
            this.menuStrip.BackColor = c;
            this.toolbar.BackColor = c;
            this.toolbarTabs.BackColor = c;

            this.layoutNavigator.BackColor = On ? darkModeBackground : Color.White;
            this.cmbJumpStep.BackColor = wb;
            this.cmbJumpStep.ForeColor = wf;
            this.layoutNavigator.ComboBackColor = On ? wb : SystemColors.Control;
            this.layoutNavigator.ComboForeColor = wf;
            this.layoutNavigator.PageListBackColor = pageList;
            this.Invalidate(true);
        }

        private void flatTabToolbox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Does nothing until the toolbox service exists.
            if (this.toolboxService == null)
                return;
            if (this.flatTabToolbox.SelectedTab == this.tabSteps)
            {
                this.toolboxService.CurrentToolbox = this.lstSteps;
                this.PopulateSteps();
            }
            else if (this.flatTabToolbox.SelectedTab == this.tabControls)
            {
                this.toolboxService.CurrentToolbox = this.lstToolbox;
            }
            else if (this.flatTabToolbox.SelectedTab == this.tabNewSteps)
            {
                this.toolboxService.CurrentToolbox = this.lstNewSteps;
            }
            else if (this.flatTabToolbox.SelectedTab == this.tabStyles)
            {
                // The Styles tab leaves CurrentToolbox unchanged and only refreshes the style
                // grid.
                PopulateAvailableStyles();
            }
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
        }
	}
}
