/*
 * Re-themes the controls of one form with the colors of the current DesktopUI. A hidden, zero-size
 * colorizer is added to the form and named after the form's window handle, so FindColorizer can
 * locate it again. GetColorizer returns the existing colorizer or creates one. Its constructor
 * walks the control tree once and keeps only controls whose colors are still the system defaults.
 * It records the outer container of some of them and per-control flags as semicolon-joined
 * strings. ColorizeControls then applies the current colors to that stored list and skips work
 * when the same DesktopUI was applied last time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Drawing.Drawing2D;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.ScreenDesign;
using GroupBox = TelleRa.DotNet.Controls.GroupBox;

namespace TelleRa.DotNet.UserInterface {
	public class DesktopUIColorizer : Control {		

		/// <summary>
		/// Null until ColorizeControls first completes a pass. After that it holds the UniqueID of
		/// the DesktopUI that was applied.
		/// </summary>
		string lastDesktopUIID;
		List<Control> colorizedControls = new List<Control>();
		/// <summary>
		/// Maps a control to the first FlatTabs or non-transparent Panel above it. Only labels and
		/// similar text controls, DragListBox, LayoutNavigator and PropertyGrid get entries.
		/// </summary>
		Dictionary<Control, Control> nestedControls = new Dictionary<Control, Control>();
		/// <summary>
		/// Holds flags recorded during the scan, for example "Label.AlertText;Label.AlertBack".
		/// They preserve facts about a control's original look that the later recoloring would
		/// otherwise overwrite.
		/// </summary>
		Dictionary<Control, string> styleOptions = new Dictionary<Control, string>();

		#region Colorizer Management

		/// <summary>
		/// Kept out of sight, far off-screen and disabled, because it exists only to hold state for
		/// its form. The eligible controls are collected here and only here.
		/// </summary>
		private DesktopUIColorizer(Form ParentForm) {
			Name = GetColorizerName(ParentForm);
			Visible = false;
			Size = new Size(0, 0);
			Enabled = false;
			Location = new Point(-10000, -10000);
			Anchor = AnchorStyles.None;

			GetEligibleControls(ParentForm, null);
		}

		protected override void Dispose(bool disposing) {
			this.colorizedControls.Clear();
			this.nestedControls.Clear();
			this.styleOptions.Clear();

			base.Dispose(disposing);
		}

		private static string GetColorizerName(Form ParentForm) {
			// Reading Handle creates the form's window if it does not exist yet. The name is
			// therefore tied to the window that exists at this moment.
			return "DesktopUIColorizer_" + ParentForm.Handle.ToString();
		}

		public static DesktopUIColorizer GetColorizer(Form ParentForm) {
			DesktopUIColorizer objColorizer = FindColorizer(ParentForm);
			if (objColorizer == null) {
				objColorizer = new DesktopUIColorizer(ParentForm);
				// Once added to the form's Controls, this control's Parent is the form, which
				// ColorizeControls relies on.
				ParentForm.Controls.Add(objColorizer);
			}
			return objColorizer;
		}

		private static DesktopUIColorizer FindColorizer(Form ParentForm) {
			string strColorizerName = GetColorizerName(ParentForm);
			// Only direct children of the form are searched, which matches where GetColorizer adds
			// the colorizer.
			Control[] ctlIDs = ParentForm.Controls.Find(strColorizerName, false);
			if (ctlIDs == null || ctlIDs.Length == 0) { return null; }
			if (ctlIDs.Length == 1 && ctlIDs[0] is DesktopUIColorizer) {
				return (DesktopUIColorizer)ctlIDs[0];
			} else if (ctlIDs.Length > 1) {
				throw new Exception("More than one Desktop Colorizer control found on form " + ParentForm.ToString());
			} else {
				throw new Exception("Invalid Desktop Colorizer found, control is not a Desktop Colorizer on form " + ParentForm.ToString());
			}
		}

		public static bool HasColorizer(Form ParentForm) {
			return FindColorizer(ParentForm) != null;
		}

		/// <summary>
		/// Recursive. Each branch tests the control's type together with a still-default color, and
		/// the first branch that matches wins. A DropDownButton, for example, takes the Button
		/// branch.
		/// </summary>
		private void GetEligibleControls(Control TargetControl, Control ParentContainer) {
			foreach (Control ctlCurrent in TargetControl.Controls) {
				// find common controls with default colors
				if ((ctlCurrent is Label || ctlCurrent is CustomLabel || ctlCurrent is CheckBox || ctlCurrent is RadioButton || ctlCurrent is GroupBox || ctlCurrent is SectionHeader) && (ctlCurrent.ForeColor == SystemColors.ControlText || ctlCurrent.ForeColor == SystemColors.InfoText)) {
					colorizedControls.Add(ctlCurrent);
					if (ParentContainer != null) { nestedControls.Add(ctlCurrent, ParentContainer); }

					// InfoText and Info mark alert-styled labels. The flags let ColorizeControls
					// give them the theme's alert colors rather than the normal dialog text color.
					if (ctlCurrent is Label || ctlCurrent is CustomLabel) {
						if (ctlCurrent.ForeColor == SystemColors.InfoText) {
							AddOption(ctlCurrent, "Label.AlertText");
						}
						if (ctlCurrent.BackColor == SystemColors.Info) {
							AddOption(ctlCurrent, "Label.AlertBack");
						}
					}

				} else if (ctlCurrent is Button && ctlCurrent.BackColor == SystemColors.Control && ctlCurrent.ForeColor == SystemColors.ControlText) {
					colorizedControls.Add(ctlCurrent);
					// Any flag on a button makes ColorizeButton leave its FlatStyle and border
					// untouched.
					if (((Button)ctlCurrent).FlatStyle != FlatStyle.Standard) {
						AddOption(ctlCurrent, "FlatStyle.NotStandard");
					}
				} else if (ctlCurrent is MenuStrip) {
					colorizedControls.Add(ctlCurrent);

				} else if (ctlCurrent is ToolStrip) {
					colorizedControls.Add(ctlCurrent);
					ToolStrip objTool = (ToolStrip)ctlCurrent;
					// A SearchBar hosted in a toolbar item is not reached through the type tests,
					// so it is added here directly.
					foreach (ToolStripItem objStripItem in objTool.Items) {
						if (objStripItem is ToolStripControlHost && ((ToolStripControlHost)objStripItem).Control is SearchBar) {
							SearchBar objSearchBar = (SearchBar)((ToolStripControlHost)objStripItem).Control;
							if (objSearchBar.EditBackColor == SystemColors.Window) {
								colorizedControls.Add(((ToolStripControlHost)objStripItem).Control);
							}
						}
					}

				} else if (ctlCurrent is FlatTabs && ((FlatTabs)ctlCurrent).SelectedTabBackColor == SystemColors.Window) {
					colorizedControls.Add(ctlCurrent);
				} else if (ctlCurrent is MFButton && ((MFButton)ctlCurrent).ShowText) {
					colorizedControls.Add(ctlCurrent);
				} else if (ctlCurrent is InfoGrid && ctlCurrent.BackColor == SystemColors.Window) {
					colorizedControls.Add(ctlCurrent);
					if (!((InfoGrid)ctlCurrent).ShowBorder) {
						AddOption(ctlCurrent, "Grid.NoBorder");
					}
					if (((InfoGrid)ctlCurrent).UnusedAreaColor == SystemColors.Window) {
						AddOption(ctlCurrent, "Grid.UnusedSameAsBack");
					} else if (((InfoGrid)ctlCurrent).UnusedAreaColor == SystemColors.Info) {
						AddOption(ctlCurrent, "Grid.AlertBack");
					}
				} else if (ctlCurrent is CheckedListBox && ctlCurrent.BackColor == SystemColors.Window) {
					colorizedControls.Add(ctlCurrent);
				} else if (ctlCurrent is EDEditor && ((EDEditor)ctlCurrent).BackColor == Color.Transparent) {
					colorizedControls.Add(ctlCurrent);
				} else if ((ctlCurrent is DragListBox || ctlCurrent is LayoutNavigator) && ctlCurrent.BackColor == SystemColors.Window) {
					colorizedControls.Add(ctlCurrent);
					if (ParentContainer != null) { nestedControls.Add(ctlCurrent, ParentContainer); }
				} else if (ctlCurrent is Panel && (ctlCurrent.Name == "pnlViewHost" || ctlCurrent.BackColor == SystemColors.Info)) {
					colorizedControls.Add(ctlCurrent);
					if (ctlCurrent.BackColor == SystemColors.Info) {
						AddOption(ctlCurrent, "Panel.AlertBack");
					}
				} else if (ctlCurrent is PropertyGrid && ctlCurrent.BackColor == SystemColors.Control) {
					colorizedControls.Add(ctlCurrent);
					if (ParentContainer != null) { nestedControls.Add(ctlCurrent, ParentContainer); }
				} else if (ctlCurrent is MFTextBox && (ctlCurrent.BackColor == SystemColors.Window || ((TextBox)ctlCurrent).ReadOnly)) {
					colorizedControls.Add(ctlCurrent);
				} else if (ctlCurrent is MFComboBox && ctlCurrent.BackColor == SystemColors.Window) {
					colorizedControls.Add(ctlCurrent);
					MFComboBox objComboBox = (MFComboBox)ctlCurrent;
					// A combo box that starts as Flat or Popup is flagged, which keeps
					// ColorizeControls from overwriting its FlatStyle.
					if (objComboBox.FlatStyle == FlatStyle.Flat || objComboBox.FlatStyle == FlatStyle.Popup) {
						AddOption(ctlCurrent, "MFComboBox.NonStandard");
					}
				} else if ((ctlCurrent is MFNumericUpDown || ctlCurrent is MFDateTimePicker) && ctlCurrent.BackColor == SystemColors.Window) {
					colorizedControls.Add(ctlCurrent);
				} else if (ctlCurrent is SearchBar) {
					SearchBar objSearchBar = (SearchBar)ctlCurrent;
					if (objSearchBar.EditBackColor == SystemColors.Window) {
						colorizedControls.Add(ctlCurrent);
					}
				}

				// process controls inside
				if (ctlCurrent.Controls.Count > 0) {
					// Once a container is recorded, it is passed down unchanged. For Form >
					// FlatTabs > Panel > Label, the label maps to the FlatTabs and not to the
					// inner panel.
					Control ctlNested = ParentContainer;
					if (ctlNested == null) {
						if (ctlCurrent is FlatTabs || (ctlCurrent is Panel && ctlCurrent.BackColor != Color.Transparent)) {
							ctlNested = ctlCurrent;
						}
					}
					GetEligibleControls(ctlCurrent, ctlNested);
				}
			}
		}

		/// <summary>
		/// Each stored control gets at most two passes: text colors for label-like controls, then
		/// one type-specific branch.
		/// </summary>
		public void ColorizeControls() {
			DesktopUI objCurrentUI = DesktopUI.Current;

			// check to see if this colorizer needs to update
			if (lastDesktopUIID != null && lastDesktopUIID == objCurrentUI.UniqueID) { return; }

			// The cast relies on GetColorizer having added this control to the form.
			Form objForm = (Form)Parent;
			if (objForm == null) { return; }

			// set the form icon if needed
			if (objForm.ControlBox && objForm.ShowIcon) {
				if (objForm.FormBorderStyle == FormBorderStyle.Sizable || objForm.FormBorderStyle == FormBorderStyle.FixedSingle || objForm.FormBorderStyle == FormBorderStyle.Fixed3D) {
					if (objForm.Icon != null) {
						Bitmap imgIcon = objCurrentUI.GetDisplayImage(objForm, null);
						if (imgIcon != null) {
							FormUI.SetFormIcon(objForm, imgIcon);
						}
					}
				}
			}

			foreach (Control ctlCurrent in colorizedControls) {
				// common controls specific colors
				if (ctlCurrent is Label || ctlCurrent is CustomLabel || ctlCurrent is CheckBox || ctlCurrent is RadioButton || ctlCurrent is GroupBox || ctlCurrent is SectionHeader || ctlCurrent is EDEditor) {
					if (HasOption(ctlCurrent, "Label.AlertText")) {
						ctlCurrent.ForeColor = objCurrentUI.AlertTextColor;
						if (HasOption(ctlCurrent, "Label.AlertBack")) {
							ctlCurrent.BackColor = objCurrentUI.AlertBackgroundColor;
						}
					} else if (!nestedControls.ContainsKey(ctlCurrent)) {
						ctlCurrent.ForeColor = objCurrentUI.DialogTextColor;
					} else if (nestedControls[ctlCurrent] is FlatTabs) {
						ctlCurrent.ForeColor = objCurrentUI.TabActiveTextColor;
					}

					// colorize the column editors spawned from the control
					if (ctlCurrent is EDEditor) {
						((EDEditor)ctlCurrent).ColorizeColumnEditors(objCurrentUI);
					}

				}

				// MenuStrip is tested before ToolStrip because MenuStrip derives from ToolStrip,
				// so the reverse order would give menus the toolbar color.
				if (ctlCurrent is MenuStrip) {
					((MenuStrip)ctlCurrent).BackColor = objCurrentUI.MenuBackColor;

				} else if (ctlCurrent is ToolStrip) {
					((ToolStrip)ctlCurrent).BackColor = objCurrentUI.ToolbarBackColor;

				} else if (ctlCurrent is FlatTabs) {
					FlatTabs objTabs = (FlatTabs)ctlCurrent;
					objTabs.SelectedTabBackColor = objCurrentUI.TabActiveBackColor;
					objTabs.SelectedTabTextColor = objCurrentUI.TabActiveTextColor;
					objTabs.BorderColor = objCurrentUI.TabActiveBorderColor;
					objTabs.UnselectedTabBackColor = objCurrentUI.TabInactiveBackColor;
					objTabs.UnselectedTabTextColor = objCurrentUI.TabInactiveTextColor;

				} else if (ctlCurrent is Button) {
					ColorizeButton((Button)ctlCurrent, objCurrentUI);

				} else if (ctlCurrent is InfoGrid) {
					ColorizeGrid((InfoGrid)ctlCurrent, objCurrentUI);

				} else if (ctlCurrent is MFButton) {
					if (!nestedControls.ContainsKey(ctlCurrent)) {
						ctlCurrent.ForeColor = objCurrentUI.DialogTextColor;
					} else if (nestedControls[ctlCurrent] is FlatTabs) {
						ctlCurrent.ForeColor = objCurrentUI.TabActiveTextColor;
					}

				} else if (ctlCurrent is DragListBox || ctlCurrent is LayoutNavigator) {
					// For a control nested in a container other than FlatTabs, both colors stay
					// Color.Empty, which WinForms treats as having no color of its own. The end
					// color is used as the foreground color.
					Color objColorStart = Color.Empty;
					Color objColorEnd = Color.Empty;
					if (!nestedControls.ContainsKey(ctlCurrent)) {
						objColorStart = objCurrentUI.DialogBackStartColor;
						objColorEnd = objCurrentUI.DialogTextColor;
					} else if (nestedControls[ctlCurrent] is FlatTabs) {
						objColorStart = objCurrentUI.TabActiveBackColor;
						objColorEnd = objCurrentUI.TabActiveTextColor;
					}

					ctlCurrent.BackColor = objColorStart;
					ctlCurrent.ForeColor = objColorEnd;

					if (ctlCurrent is LayoutNavigator) {
						LayoutNavigator objNavigator = (LayoutNavigator)ctlCurrent;
						// The combo background is set from the grid back color with a brightness
						// adjustment of -0.1.
						objNavigator.ComboBackColor = UI.AdjustColorBrightness(objCurrentUI.GridBackColor, -0.1);
						objNavigator.ComboForeColor = objCurrentUI.GridTextColor;

						if (!objCurrentUI.TextEditFlatStyle) {
							objNavigator.ComboBorderColor = SystemColors.ControlDark;
						} else {
							objNavigator.ComboBorderColor = objCurrentUI.TextEditBorderColor;
						}
					}

				} else if (ctlCurrent is Panel) {
					// The name test comes first, so pnlViewHost always gets the desktop color even
					// if it was also flagged as an alert panel.
					if (ctlCurrent.Name == "pnlViewHost") {
						ctlCurrent.BackColor = objCurrentUI.DesktopBackStartColor;
					} else if (HasOption(ctlCurrent, "Panel.AlertBack")) {
						ctlCurrent.BackColor = objCurrentUI.AlertBackgroundColor;
					}

				} else if (ctlCurrent is PropertyGrid) {
					ColorizePropertyGrid((PropertyGrid)ctlCurrent, objCurrentUI);
				} else if (ctlCurrent is CheckedListBox) {
					ctlCurrent.BackColor = objCurrentUI.GridBackColor;
					ctlCurrent.ForeColor = objCurrentUI.GridTextColor;
					if (objCurrentUI.TextEditFlatStyle) {
						((CheckedListBox)ctlCurrent).BorderStyle = BorderStyle.FixedSingle;
					} else {
						((CheckedListBox)ctlCurrent).BorderStyle = BorderStyle.Fixed3D;
					}
					
				// text editing controls
				} else if (ctlCurrent is MFTextBox) {
					Color objBackColor = objCurrentUI.TextEditBackColor;
					Color objForeColor = objCurrentUI.TextEditForeColor;

					// Read-only boxes get adjusted colors (-0.1 for the background, -0.05 for the
					// text) so they look different from editable ones.
					if (((TextBox)ctlCurrent).ReadOnly) {
						objBackColor = UI.AdjustColorBrightness(objBackColor, -0.1);
						objForeColor = UI.AdjustColorBrightness(objForeColor, -0.05);
					}
					ctlCurrent.BackColor = objBackColor;
					ctlCurrent.ForeColor = objForeColor;

					if (objCurrentUI.TextEditFlatStyle) {
						((MFTextBox)ctlCurrent).SystemBorder = false;
						((MFTextBox)ctlCurrent).BorderColor = objCurrentUI.TextEditBorderColor;
					} else {
						((MFTextBox)ctlCurrent).SystemBorder = true;
					}

				} else if (ctlCurrent is MFComboBox) {
					ctlCurrent.BackColor = objCurrentUI.TextEditBackColor;
					ctlCurrent.ForeColor = objCurrentUI.TextEditForeColor;
					((MFComboBox)ctlCurrent).BorderColor = objCurrentUI.TextEditBorderColor;


					if (objCurrentUI.TextEditFlatStyle) {
						((MFComboBox)ctlCurrent).UseSystemBorder = false;
						((MFComboBox)ctlCurrent).UseSystemButton = false;
						((MFComboBox)ctlCurrent).ButtonColor = objCurrentUI.ButtonBackStartColor;
						((MFComboBox)ctlCurrent).ArrowColor = objCurrentUI.ButtonTextColor;
					} else {
						((MFComboBox)ctlCurrent).UseSystemBorder = true;
						((MFComboBox)ctlCurrent).UseSystemButton = true;
					}

					// Only combo boxes that started as Standard or System are switched between
					// Popup and Standard to follow the theme.
					if (!HasOption(ctlCurrent, "MFComboBox.NonStandard")) {
						((ComboBox)ctlCurrent).FlatStyle = (objCurrentUI.TextEditFlatStyle ? FlatStyle.Popup : FlatStyle.Standard);
					}

				} else if (ctlCurrent is MFNumericUpDown) {
					ctlCurrent.BackColor = objCurrentUI.TextEditBackColor;
					ctlCurrent.ForeColor = objCurrentUI.TextEditForeColor;
					if (objCurrentUI.TextEditFlatStyle) {
						((MFNumericUpDown)ctlCurrent).UseSystemBorder = false;
						((MFNumericUpDown)ctlCurrent).BorderColor = objCurrentUI.TextEditBorderColor;
					} else {
						((MFNumericUpDown)ctlCurrent).UseSystemBorder = true;
					}

				} else if (ctlCurrent is MFDateTimePicker) {
					ctlCurrent.BackColor = objCurrentUI.TextEditBackColor;
					ctlCurrent.ForeColor = objCurrentUI.TextEditForeColor;
					if (objCurrentUI.TextEditFlatStyle) {
						((MFDateTimePicker)ctlCurrent).BorderColor = objCurrentUI.TextEditBorderColor;
					} else {
						((MFDateTimePicker)ctlCurrent).BorderColor = SystemColors.ControlDark;
					}
				} else if (ctlCurrent is SearchBar) {
					((SearchBar)ctlCurrent).EditBackColor = objCurrentUI.TextEditBackColor;
					ctlCurrent.ForeColor = objCurrentUI.TextEditForeColor;
					if (objCurrentUI.TextEditFlatStyle) {
						((SearchBar)ctlCurrent).BorderColor = objCurrentUI.TextEditBorderColor;
					} else {
						((SearchBar)ctlCurrent).BorderColor = Color.Gainsboro;
					}
				}
			}

			// Set only after every control is done. The early return for a missing form therefore
			// leaves the next call free to try again.
			lastDesktopUIID = objCurrentUI.UniqueID;
		}

		/// <summary>
		/// Without an end color, the button gets a solid start color and any earlier gradient image
		/// is removed. Otherwise a vertical gradient, start color at the top, fills a bitmap the
		/// size of the button.
		/// </summary>
		private void ColorizeButton(Button Button, DesktopUI CurrentColors) {
			if (CurrentColors.ButtonBackEndColor.IsEmpty) {
				Button.BackColor = CurrentColors.ButtonBackStartColor;
				Button.ForeColor = CurrentColors.ButtonTextColor;
				Button.BackgroundImage = null;
			} else {
				// if an end color is set we draw a vertical gradient as the BackgroundImage
				Bitmap imgButton = null;
				Graphics grDraw = null;
				Brush objBrush = null;

				try {
					// The bitmap is not disposed because the button keeps it as its
					// BackgroundImage. Only the brush and the Graphics are released.
					imgButton = new Bitmap(Button.Width, Button.Height);
					grDraw = Graphics.FromImage(imgButton);
					objBrush = new LinearGradientBrush(Button.ClientRectangle, CurrentColors.ButtonBackStartColor, CurrentColors.ButtonBackEndColor, LinearGradientMode.Vertical);
					grDraw.FillRectangle(objBrush, Button.ClientRectangle);

					Button.BackColor = SystemColors.Control;
					Button.ForeColor = CurrentColors.ButtonTextColor;
					Button.BackgroundImage = imgButton;
				} catch {
				} finally {
					if (objBrush != null) { objBrush.Dispose(); }
					if (grDraw != null) { grDraw.Dispose(); }
				}
			}

			// Any flag blocks this step. For buttons, the only flag is FlatStyle.NotStandard, so a
			// button that started flat or popup keeps its style.
			if (!styleOptions.ContainsKey(Button)) {
				if (CurrentColors.ButtonFlatStyle) {
					Button.FlatStyle = FlatStyle.Flat;
					Button.FlatAppearance.BorderColor = CurrentColors.ButtonFlatBorderColor;
				} else {
					Button.FlatStyle = FlatStyle.Standard;
					Button.FlatAppearance.BorderColor = Color.Empty;
				}
			}
		}			

		private void ColorizeGrid(InfoGrid Grid, DesktopUI CurrentColors) {
			Grid.BackColor = CurrentColors.GridBackColor;
			Grid.FixedBackColorStart = CurrentColors.GridFixedBackColorStart;
			Grid.FixedBackColorEnd = CurrentColors.GridFixedBackColorEnd;
			Grid.ForeColor = CurrentColors.GridTextColor;
			Grid.FixedTextColor = CurrentColors.GridFixedTextColor;
			Grid.GridLineColor = CurrentColors.GridLineColor;
			Grid.GridLineFixedColor = CurrentColors.GridFixedLineColor;

			// Flags take precedence over the theme's unused-area color, in the order shown. A grid
			// whose unused area matched its back color still matches after the back color changes.
			if (HasOption(Grid, "Grid.UnusedSameAsBack")) {
				Grid.UnusedAreaColor = Grid.BackColor;
			} else if (HasOption(Grid, "Grid.AlertBack")) {
				Grid.UnusedAreaColor = CurrentColors.AlertBackgroundColor;
			} else {
				Grid.UnusedAreaColor = CurrentColors.GridUnusedAreaColor;
			}

			// A grid that started without a border keeps it hidden. Otherwise, the border shows
			// only when the theme defines a border color.
			if (!HasOption(Grid, "Grid.NoBorder")) {
				if (CurrentColors.GridBorderColor.IsEmpty) {
					Grid.ShowBorder = false;
				} else {
					Grid.ShowBorder = true;
					Grid.BorderColor = CurrentColors.GridBorderColor;
				}
			}
		}

		private void ColorizePropertyGrid(PropertyGrid PropertyGrid, DesktopUI CurrentColors) {
			PropertyGrid.BackColor = CurrentColors.GridBackColor;
			PropertyGrid.CommandsBackColor = CurrentColors.GridBackColor;
			PropertyGrid.CommandsForeColor = CurrentColors.GridTextColor;
			PropertyGrid.CategoryForeColor = CurrentColors.GridFixedTextColor;
			PropertyGrid.HelpBackColor = CurrentColors.GridBackColor;
			PropertyGrid.HelpForeColor = CurrentColors.GridTextColorSecondary;
			PropertyGrid.LineColor = CurrentColors.GridLineColor;
			PropertyGrid.ViewBackColor = CurrentColors.GridBackColor;
			PropertyGrid.ViewForeColor = CurrentColors.GridTextColor;

			Color objBorderColor = CurrentColors.GridBorderColor;
			// An empty theme border color falls back to the back color, so the border blends into
			// the grid.
			if (objBorderColor.IsEmpty) {
				objBorderColor = CurrentColors.GridBackColor;
			}

			// The two border properties are looked up by reflection, and each is set only when the
			// runtime's PropertyGrid has it.
			PropertyInfo objProp = PropertyGrid.GetType().GetProperty("ViewBorderColor");
			if (objProp != null) {
				objProp.SetValue(PropertyGrid, objBorderColor, null);
			}

			objProp = PropertyGrid.GetType().GetProperty("HelpBorderColor");
			if (objProp != null) {
				objProp.SetValue(PropertyGrid, objBorderColor, null);
			}
		}

		/// <summary>
		/// With no option name, the result is true if the control has any flag at all. Names are
		/// matched exactly after splitting on ';', with empty pieces dropped.
		/// </summary>
		private bool HasOption(Control Control, string OptionName = null) {
			if (!styleOptions.ContainsKey(Control)) { return false; }
			if (OptionName == null) { return true; }
			string[] strOptions = styleOptions[Control].Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			foreach (string strCurrent in strOptions) {
				if (strCurrent == OptionName) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Repeated names are not filtered. During the scan, each flag is added at most once per
		/// control.
		/// </summary>
		private void AddOption(Control Control, string OptionName) {
			// if the option already exists then append
			if (styleOptions.ContainsKey(Control)) {
				styleOptions[Control] = styleOptions[Control] + ";" + OptionName;
				// otherwise just add the new option
			} else {
				styleOptions.Add(Control, OptionName);
			}
		}
		#endregion

	}
}
