using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// One page view of a running app inside a RunningAppHost: the view's elements made into step,
	/// grid, shape and group box controls bound to the app's session. Values and events go through
	/// the host, which these controls find as their parent.
	/// </summary>
	internal class PageViewHost : Panel
	{
		private string pageViewID;
		private string sessionID;
		private string currentStepName;
		private Color backColorBlend = Color.Empty;
		private DateTime lastUsed = DateTime.Now;

		public PageViewHost(RunningAppHost Host, PageDisplayInfo PageInfo)
		{
			pageViewID = PageInfo.PageViewID;
			sessionID = PageInfo.SessionID;
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			Visible = false;
			Location = new Point(0, 0);
			if (PageInfo.Layout != null)
			{
				BackColor = PageInfo.Layout.BackColor;
				backColorBlend = PageInfo.Layout.BackColorBlend;
				BackgroundImage = PageInfo.Layout.BackgroundImage;
			}
			Host.Controls.Add(this);
			AddControls(this, PageInfo.PageView.Controls);
			if (PageInfo.Zoom != 1)
				Scale(new SizeF((float)PageInfo.Zoom, (float)PageInfo.Zoom));
			UpdatePageDisplay(PageInfo, null);
		}

		/// <summary>
		/// Makes the controls of the elements, those of a group box inside it.
		/// </summary>
		private void AddControls(Control Parent, MFControls Elements)
		{
			for (uint i = 0; i < Elements.Count; i++)
			{
				MFControl element = Elements.GetControlByIndex(i);
				switch (element.ControlType)
				{
					case TelleRa.ScreenDesign.ControlType.Step:
						ClientStep step = new ClientStep();
						Parent.Controls.Add(step);
						step.Bind(sessionID, element.Name, element);
						break;
					case TelleRa.ScreenDesign.ControlType.Grid:
						ClientGrid grid = new ClientGrid();
						Parent.Controls.Add(grid);
						grid.Bind(sessionID, element.Name, element, false);
						break;
					case TelleRa.ScreenDesign.ControlType.Shape:
						Shape shape = new Shape();
						shape.Name = element.Name;
						Parent.Controls.Add(shape);
						MFControl.CopyAttributesToControl(element, shape);
						break;
					default:
						GroupBox box = new GroupBox();
						box.Name = element.Name;
						Parent.Controls.Add(box);
						MFControl.CopyAttributesToControl(element, box);
						if (element.ChildControls != null)
							AddControls(box, element.ChildControls);
						break;
				}
			}
		}

		public string PageViewID { get { return pageViewID; } }
		public string SessionID { get { return sessionID; } }

		/// <summary>
		/// When the view was last shown, for the host's cache.
		/// </summary>
		public DateTime LastUsed { get { return lastUsed; } }

		/// <summary>
		/// Takes the page's new size and focus step, and shows the values again: of the one step
		/// when StepName is given, else of all (the view may have been hidden while they changed).
		/// </summary>
		public void UpdatePageDisplay(PageDisplayInfo PageInfo, string StepName)
		{
			lastUsed = DateTime.Now;
			Size = new Size(PageInfo.PageWidth, PageInfo.PageHeight);
			currentStepName = PageInfo.CurrentStepName;
			foreach (Control control in AllControls(this))
			{
				if (StepName != null && !string.Equals(control.Name, StepName, StringComparison.OrdinalIgnoreCase))
					continue;
				if (control is ClientStep)
					((ClientStep)control).NotifyStepValueChanged(sessionID, control.Name);
				else if (control is ClientGrid)
					((ClientGrid)control).NotifyCurrentAppValueChanged(TelleRa.AppRuntime.TaskChangeType.StepValueChanged, null);
			}
		}

		public void NotifyCurrentStepChanged(string StepName)
		{
			currentStepName = StepName;
			UpdateFocus();
		}

		public void NotifyStepValueChanged(string StepName, TelleRa.AppRuntime.TaskChangeType ChangeType, GridChangeInfo GridChangeDetails)
		{
			Control control = FindStepControl(StepName);
			if (control is ClientGrid)
				((ClientGrid)control).NotifyCurrentAppValueChanged(ChangeType, GridChangeDetails);
			else if (control is ClientStep)
				((ClientStep)control).NotifyStepValueChanged(sessionID, StepName);
		}

		/// <summary>
		/// Gives the step's control the property's new value, when the control has that property.
		/// </summary>
		public void NotifyStepPropertyChanged(string StepName, string PropertyName)
		{
			Control control = FindStepControl(StepName);
			PropertyInfo property = control == null ? null : control.GetType().GetProperty(PropertyName);
			if (property == null || !property.CanWrite)
				return;
			object value = ((IClientStepEventHandler)Parent).GetStepProperty(sessionID, StepName, PropertyName);
			if (value != null)
				property.SetValue(control, value, null);
		}

		/// <summary>
		/// Puts the focus on the control of the step the app is at.
		/// </summary>
		public void UpdateFocus()
		{
			Control control = FindStepControl(currentStepName);
			if (control != null && control.CanFocus && !control.ContainsFocus)
				control.Focus();
		}

		public void FinishAnyGridEditing(bool Cancel)
		{
			foreach (Control control in AllControls(this))
				if (control is ClientGrid)
					((ClientGrid)control).FinishEditing(Cancel);
		}

		private Control FindStepControl(string StepName)
		{
			if (StepName == null)
				return null;
			foreach (Control control in AllControls(this))
				if ((control is ClientStep || control is ClientGrid) && string.Equals(control.Name, StepName, StringComparison.OrdinalIgnoreCase))
					return control;
			return null;
		}

		private static IEnumerable<Control> AllControls(Control Parent)
		{
			foreach (Control control in Parent.Controls)
			{
				yield return control;
				foreach (Control child in AllControls(control))
					yield return child;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (backColorBlend.IsEmpty || BackgroundImage != null)
				base.OnPaintBackground(e);
			else
				UI.DrawVerticalGradient(e.Graphics, ClientRectangle, BackColor, backColorBlend);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (Control control in new List<Control>(AllControls(this)))
					if (control is ClientGrid)
						((ClientGrid)control).Unbind();
			}
			base.Dispose(disposing);
		}
	}
}
