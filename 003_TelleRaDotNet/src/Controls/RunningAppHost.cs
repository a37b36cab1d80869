using System;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;
using System.Collections.Generic;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.AppRuntime;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// A panel that displays an runtime app, supports AutoScroll.
	/// </summary>
	public class RunningAppHost : Panel, IClientStepEventHandler
	{
		 #region Private fields
		private Dictionary<string, PageViewHost> viewHosts = new Dictionary<string, PageViewHost>();
		private PageViewHost currentViewHost = null;
		private AppRuntime.Client client = null;
		private bool ignoreInput = false;
		private System.Drawing.Size lastSize = System.Drawing.Size.Empty;
		private double zoomRatio = 1;
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private static int MaxViewCache = 25;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// RunningAppHost
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "RunningAppHost";
			this.Size = new System.Drawing.Size(352, 342);
			this.ResumeLayout(false);
		}
		#endregion

		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new instance of the RunningAppHost class.
		/// </summary>
		public RunningAppHost()
		{
			 // This call is required by the Windows.Forms Designer.
			InitializeComponent();

			 // set double buffer
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			 // now paints through double buffer
			 // this avoids the flickering on Vista/W7
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}
		#endregion

		#region Bind Phase
		/// <summary>
		/// Binds the client to create and display a PageView for the current App Step.
		/// </summary>
		/// <param name="Client">Provides the Application Runtime Client through which the App launched in 
		/// this application is accessed.</param>
		public void Bind(AppRuntime.Client Client)
		{
			client = Client;
			 // creates current PageView.
			RefreshLayout(null, null);
		}

		/// <summary>
		/// Unbinds the client to destroy the current PageView object - cleaning up the client step
		///  event handlers.
		/// </summary>
		public void Unbind()
		{
			// Unbind may be called from a runtime thread, so the teardown is marshalled to the UI
			// thread; disposing controls must happen there.
			if (InvokeRequired)
			{
				Invoke(new GenericHandler(Unbind));
				return;
			}

			client = null;
			// viewHosts is locked because the cache is also read and trimmed in GetPageViewHost
			// and ZoomRatio.
			lock (viewHosts)
			{
				foreach (PageViewHost IterView in viewHosts.Values)
					IterView.Dispose();

				viewHosts.Clear();
				currentViewHost = null;
			}
		}
		#endregion

		#region Layout

		/// <summary>
		/// Refreshes the current page view wih new size or new Display for 1 Step.
		/// </summary>
		/// <param name="StepName">When the StepName is not null, only the given Step display needs update. 
		/// But when the PageInfo returned from the client does not equals the current PageViewInfo, the whole 
		/// Page gets refreshed.</param>
		internal void RefreshLayout(String StepName, String PropertyName)
		{
			// Runtime notifications can arrive off the UI thread; the layout work is re-run on the
			// UI thread with the same arguments.
			if (InvokeRequired)
			{
				Invoke(new GenericHandler<String,String>(RefreshLayout), new Object[] { StepName, PropertyName });
				return;
			}

			 // When the client exists, we first check AppInstance display info 
			 // for the current Window size, and see if the cached 
			 // PageView can still be used - if not, a new
			 // PageView gets created. Finally the PageView gets its
			 // display info updated, and it's layout refreshed.

			PageDisplayInfo PageInfo = null;
			// With a zoom below 1 the runtime lays out for the unzoomed area and the result is
			// scaled down. For example, a 352x342 panel at 0.5 asks for a 704x684 page, which is
			// then zoomed by 0.5 to fit.
			if (zoomRatio != 1)
			{
				// Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 351
				// / 0.5 becomes 702.
				PageInfo = client.GetCurrentAppDisplay(Convert.ToInt32(Width / zoomRatio), Convert.ToInt32(Height / zoomRatio));
				PageInfo.ZoomPageInfo(zoomRatio);
			}
			else
				PageInfo = client.GetCurrentAppDisplay(Width, Height);

			 // we use AutoScroll when either the page width or the page height 
			 // exceeds the window.
			AutoScroll = PageInfo.PageWidth > Width || PageInfo.PageHeight > Height;

			// The same page view is kept and only its display is updated; StepName narrows that
			// update to one step.
			if (currentViewHost != null && currentViewHost.PageViewID == PageInfo.PageViewID)
			{
				currentViewHost.UpdatePageDisplay(PageInfo, StepName);
			}
			else
			{
				// The old host stays visible until the new one is in front, then gets hidden,
				// which avoids a blank frame between pages.
				PageViewHost OldPageViewHost = currentViewHost;
				PageViewHost ViewHost = GetPageViewHost(PageInfo);
				ViewHost.Visible = true;
				ViewHost.BringToFront();
				currentViewHost = ViewHost;

				// Toggling AutoScroll around the move to 0,0 resets the scroll position for the
				// new page without leaving a stale scroll bar.
				if (AutoScroll)
				{ 
					 // only auto-scroll after there's already a scroll box present - this fixes 
					 // the problem of sometimes a scroll panel being shown when none is needed.
					AutoScroll = false;
					currentViewHost.Location = new System.Drawing.Point(0, 0);
					AutoScroll = true;
				}

				if (OldPageViewHost != null) 
					OldPageViewHost.Visible = false;

				// Focus goes to the new host so keyboard input reaches the page that is now shown.
				if (currentViewHost != null)
					currentViewHost.Focus();
			}
		}

		private PageViewHost GetPageViewHost(PageDisplayInfo PageInfo)
		{
			 // See if a cached page view is available
			PageViewHost PageView;
			lock (viewHosts)
			{
				if (viewHosts.ContainsKey(PageInfo.PageViewID))
				{
					PageView = viewHosts[PageInfo.PageViewID];
					// A cached host is refreshed with the new display info for the whole page,
					// because its size or zoom may differ from when it was cached.
					PageView.UpdatePageDisplay(PageInfo, null);
					return PageView;
				}
				else
				{
					 //Create a new pageViewIHost.
					PageView = new PageViewHost(this, PageInfo);
					viewHosts.Add(PageView.PageViewID, PageView);

					// Trims the cache back to MaxViewCache by repeatedly dropping the least
					// recently used host, never the new one or the current one. If every other
					// host is excluded, ViewID stays null and nothing is removed, so the loop
					// relies on a candidate always existing. Evicted hosts are removed from the
					// dictionary here and disposed.
					while (viewHosts.Count > MaxViewCache)
					{
						DateTime Time = DateTime.Now;
						String ViewID = null;
						foreach (PageViewHost Host in viewHosts.Values)
						{
							// Time starts at DateTime.Now, so only hosts whose LastUsed is
							// strictly earlier qualify; the smallest LastUsed found wins.
							if (Host != PageView && Host != currentViewHost && Host.LastUsed < Time)
							{
								Time = Host.LastUsed;
								ViewID = Host.PageViewID;
							}
						}

						if (ViewID != null)
						{
							PageViewHost Evicted = viewHosts[ViewID];
							viewHosts.Remove(ViewID);
							Evicted.Dispose();
						}
					}

					return PageView;
				}
			}
		}

		#endregion
		#region Attributes

		/// <summary>
		/// Gets or sets the Zoom Ratio of the displayed Client App runtime. Zoom ratio is between 0.25 ~ 1.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Gets or sets the Zoom Ratio of the displayed Client App runtime. Zoom ratio is between 0.25 ~ 1.")]
		[System.ComponentModel.Category("Appearance")]
		public double ZoomRatio
		{
			get { return zoomRatio; }
			set
			{
				double NewZoom = value;
				// The value is clamped to 0.25..1, so 0.1 becomes 0.25 and 2 becomes 1.
				if (NewZoom < 0.25)
					NewZoom = 0.25;
				if (NewZoom > 1)
					NewZoom = 1;

				if (NewZoom != zoomRatio)
				{
					// Every cached view was built at the old zoom, so all of them are disposed
					// instead of rescaled and are rebuilt on the next refresh.
					lock (viewHosts)
					{
						foreach (PageViewHost IterView in viewHosts.Values)
							IterView.Dispose();

						viewHosts.Clear();
						currentViewHost = null;
					}

					zoomRatio = NewZoom;

					 // recreate Page Display With Zoom.
					if (client != null)
						RefreshLayout(null, null);
				}
			}
		}
		#endregion

		#region Client Event Handling

		/// <summary>
		/// Update the specific StepControl on Current Display Page for CurrentStepChange.
		/// </summary>
		/// <param name="StepName">Step Name</param>
		public void NotifyCurrentStepChanged(String StepName)
		{
			if (currentViewHost != null)
				currentViewHost.NotifyCurrentStepChanged(StepName);
		}

		/// <summary>
		/// Notify StepValueChange for a specific Step on Current Display Page
		/// </summary>
		/// <param name="StepName">Step Name</param>
		/// <param name="ChangeType">TaskChangeType - Errors or Content Changed</param>
		/// <param name="GridChangeDetails">For grids, the added and deleted rows.</param>
		public void NotifyStepValueChanged(String StepName, TelleRa.AppRuntime.TaskChangeType ChangeType, GridChangeInfo GridChangeDetails)
		{
			// A BeforeStepValueChange notice carries nothing to show; it is not forwarded to the page view.
			if (currentViewHost != null && ChangeType != TelleRa.AppRuntime.TaskChangeType.BeforeStepValueChange)
				currentViewHost.NotifyStepValueChanged(StepName, ChangeType, GridChangeDetails);
		}

		/// <summary>
		/// Notify StepPropertyChange for a specific Step on Current Display Page.
		/// </summary>
		/// <param name="StepName"></param>
		/// <param name="PropertyName"></param>
		public void NotifyStepPropertyChanged(String StepName, String PropertyName)
		{
			if (currentViewHost != null)
				currentViewHost.NotifyStepPropertyChanged(StepName, PropertyName);
		}
		#endregion
		#region Keyboard and Mouse

		/// <summary>
		/// Forces Current ViewHost to get focus when the panel get focus.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			if (currentViewHost != null)
				currentViewHost.Focus();
		}

		/// <summary>
		/// Handles client window size change.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// lastSize filters out resize events where the size did not actually change, which
			// avoids needless runtime layout calls.
			if (client != null && lastSize != Size)
			{
				// Any grid edit that is open is finished with false before the layout is rebuilt,
				// so its editor does not outlive the page it belongs to.
				if (currentViewHost != null)
					currentViewHost.FinishAnyGridEditing(false);

				RefreshLayout(null, null);
				lastSize = Size;
			}
		}

		private void ComboListSelectNextFromKey(ClientStep ClientStep, TextBox TextBox, KeyPressEventArgs e, string SessionID, string StepName)
		{
			object StepValue = client.GetStepEditValue(SessionID, StepName);
			String Keyword = e.KeyChar.ToString();
			List<RunningListEntry> Data = client.GetStepListValues(SessionID, StepName);
			// Index is where the search starts: one past the current value, or 0 when there is no
			// value or the value is not in the list.
			int Index = -1;
			if (StepValue != null)
			{
				for (int i = 0; i < Data.Count; i++)
				{
					Object Value = Data[i].Value;
					if (StepValue == Value || StepValue.Equals(Value))
					{
						Index = i + 1;
						break;
					}
				}
			}
			else
			{
				Index = 0;
			}

			if (Index == -1)
				Index = 0;

			for (int i = Index; i < Data.Count; i++)
			{
				RunningListEntry E = Data[i];
				if (E.DisplayName.StartsWith(Keyword, StringComparison.OrdinalIgnoreCase))
				{
					ClientStep.DropDownListItemSelected(E, 0);
					return;
				}
			}

			// The search wraps around to the entries before the start point, so pressing the same
			// letter cycles through matches.
			if (Index > 0)
			{
				for (int i = 0; i < Index; i++)
				{
					RunningListEntry E = Data[i];
					if (E.DisplayName.StartsWith(Keyword, StringComparison.OrdinalIgnoreCase))
					{
						ClientStep.DropDownListItemSelected(E, 0);
						return;
					}
				}
			}
		}

		#region IClientStepEventHandler Members
		/// <summary>
		/// Notifies the client that a function step button was pressed.
		/// </summary>
		/// <param name="SessionID">SessionID to indentify the step.</param>
		/// <param name="StepName">Step Name to indentfy the step.</param>
		public void ButtonClick(String SessionID, String StepName)
		{
			if (client != null && !ignoreInput)
				client.FunctionStepPressed(SessionID, StepName);
		}

		/// <summary>
		/// Notifies the client that a step link was pressed.
		/// </summary>
		/// <param name="SessionID">SessionID to indentify the step.</param>
		/// <param name="StepName">Step Name to indentfy the step.</param>
		public void LinkClick(String SessionID, String StepName)
		{
			if (client != null && !ignoreInput)
				client.StepLinkPressed(SessionID, StepName);
		}

		/// <summary>
		/// Handles the keyboard events to change current focus when tab key is pressed
		/// and to render combobox items.
		/// </summary>
		/// <param name="StepOrGrid">Sender</param>
		/// <param name="e">KeyEventArg</param>
		public void KeyNavigation(Control StepOrGrid, KeyEventArgs e)
		{
			if (client != null && !ignoreInput && currentViewHost != null)
			{
				// Tab moves to the next step and Shift+Tab to the previous one. Up moves back, and
				// Down moves forward.
				if (e.KeyCode == Keys.Tab)
				{
					client.NextStepChangeRequest(currentViewHost.SessionID, e.Shift);
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
				{
					client.NextStepChangeRequest(currentViewHost.SessionID, e.KeyCode == Keys.Up);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Passes a grid action request to the client.
		/// </summary>
		/// <param name="SessionID">SessionID to indentify the step.</param>
		/// <param name="StepName">Step Name to indentfy the step.</param>
		/// <param name="Request">The requested grid action.</param>
		public void GridActionRequest(String SessionID, String StepName, AppRuntime.GridActionRequest Request)
		{
			if (client != null && !ignoreInput)
				client.GridActionRequest(SessionID, StepName, Request);
		}

		/// <summary>
		/// Raised when a client step receives KeyPress messages.
		/// </summary>
		/// <param name="ClientStep">Raised by which StepControl</param>
		/// <param name="TextBox">The TextBox in the sender StepControl for incremental text.</param>
		/// <param name="e">KeyPressEventArgs</param>
		public void ClientStepKeyPressed(ClientStep ClientStep, TextBox TextBox, KeyPressEventArgs e)
		{
			if (client != null && !ignoreInput)
			{
				String SessionID = ClientStep.SessionID;
				String StepName = ClientStep.StepName;
				if (SessionID == null || SessionID.Length == 0 || StepName == null || StepName.Length == 0)
					return;

				if (ClientStep.Style == StepStyle.ComboList)
				{
					// Errors from the combo lookup are swallowed, and the key is marked handled
					// either way, so the key press is never typed into the text.
					try
					{
						ComboListSelectNextFromKey(ClientStep, TextBox, e, SessionID, StepName);
					}
					catch { }
					
					e.Handled = true;
					return;
				}

				String OriginalText = client.GetStepDisplayInfo(SessionID, StepName).DisplayText.ToLower();

				String Text = e.KeyChar.ToString().ToLower();
				int Index = 1;
				if (TextBox != null)
				{
					// With a selection that starts after the first character, the typed prefix
					// plus the new key is matched, and Index marks how much text has been typed.
					if (TextBox.SelectionStart > 0 && TextBox.SelectionLength > 0)
					{
						 // If some of the Text is selected, use a substring up to where the Selection begins.
						String Part1 = TextBox.Text.Substring(0, TextBox.SelectionStart);
						Text = Part1.ToLower() + Text;
						Index = Text.Length;
					}
					else
					{
						 // If Nothing is selected, and the String is not empty:
						if (TextBox.Text.Length > 0 && TextBox.SelectionLength == 0)
							return;
					}
				}
				List<RunningListEntry> ListValues = client.GetStepListValues(SessionID, StepName);

				 // Check if the new text starts with any of the display values
				foreach (RunningListEntry Item in ListValues)
				{
					String Val = Item.DisplayName.ToLower();  // display name is non case-sensitive, like TextStyle list.

					if (Val.StartsWith(Text))
					{
						ClientStep.DropDownListItemSelected(Item, Index);
						e.Handled = true;
						return;
					}
				}

				 // If that cannot be found, check also the values
				foreach (RunningListEntry Item in ListValues)
				{
					if (Item.Value != null)
					{
						String Val = Item.Value.ToString().ToLower();
						// A match on the raw value is skipped when it equals the current display
						// text, so that value is not selected again.
						if (Val.StartsWith(Text) && Val != OriginalText)
						{
							ClientStep.DropDownListItemSelected(Item, Index);
							e.Handled = true;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets focus on the current Client Step that has changed.
		/// </summary>
		/// <param name="SessionID">SessionID to indentify the step.</param>
		/// <param name="StepName">Step Name to indentfy the step.</param>
		public void FocusChanged(String SessionID, String StepName)
		{
			if (client != null)
			{
				// While input is locked, a focus move from the user is undone and not sent to the
				// runtime.
				if (ignoreInput)
				{
					 // Don't change focus if we are ignoring input - instead,
					 // restore focus to what it should be on.
					if (currentViewHost != null)
						currentViewHost.UpdateFocus();
				}
				else
					// If input is enabled, notify the client that we changed the step focus.
					client.CurrentStepChangeRequest(SessionID, StepName);
			}
		}

		/// <summary>
		/// Gets the GridCell Display info to edit a cell.
		/// </summary>
		/// <param name="SessionID">SessionID to indentify the step.</param>
		/// <param name="StepName">Step Name to indentfy the step.</param>
		/// <param name="Style">Grid Style</param>
		/// <param name="Row">Row</param>
		/// <param name="Column">Column</param>
		/// <returns></returns>
		public GridDisplayInfo GetGridCellDisplayInfo(String SessionID, String StepName, GridStyle Style, int Row, int Column)
		{
			 // if the client isn't available, the design-time setting will be used
			if (client != null)
				return (GridDisplayInfo)client.GetGridCellDisplayInfo(SessionID, 
					StepName, Style, (UInt32)Row, (UInt32)Column);     

			return null;
		}

		/// <summary>
		/// Gets the Step Display Info to show the Step
		/// </summary>
		/// <param name="SessionID"></param>
		/// <param name="StepName"></param>
		/// <returns></returns>
		public StepDisplayInfo GetStepDisplayValue(String SessionID, String StepName)
		{
			if (client != null)
				return client.GetStepDisplayInfo(SessionID, StepName);
			return null;
		}
		
		/// <summary>
		/// Gets Step Properties such as Location, Size, Title etc, via the client.
		/// </summary>
		/// <param name="SessionID"></param>
		/// <param name="StepName"></param>
		/// <param name="PropertyName"></param>
		/// <returns></returns>
		public object GetStepProperty(String SessionID, String StepName, string PropertyName)
		{
			if (client != null)
				return client.GetStepProperty(SessionID, StepName, PropertyName, null);

			return null;
		}

		/// <summary>
		/// Gets all the elements in the combo box for the given Session ID and StepName.
		/// </summary>
		/// <param name="SessionID">SessionID</param>
		/// <param name="StepName">Step Name</param>
		/// <returns></returns>
		public List<RunningListEntry> GetStepListValues(String SessionID, String StepName)
		{
			if (client != null)
				return client.GetStepListValues(SessionID, StepName);

			return null;
		}

		/// <summary>
		/// Sets Step property via client.
		/// </summary>
		/// <param name="SessionID"></param>
		/// <param name="StepName"></param>
		/// <param name="PropertyName"></param>
		/// <param name="Value"></param>
		public void SetStepProperty(String SessionID, String StepName, String PropertyName, object Value)
		{
			if (client != null)
				client.SetStepProperty(SessionID, StepName, PropertyName, Value);
		}

		/// <summary>
		/// Sets the value while editing a client step.
		/// </summary>
		/// <param name="SessionID"></param>
		/// <param name="StepName"></param>
		/// <param name="Value"></param>
		public void SetStepValue(String SessionID, String StepName, object Value)
		{
			if (client != null && !ignoreInput)
			{
				ResultValue StepValue = null;
				// Strings are always sent as Text results; other values use the result type the
				// runtime declares for the step.
				if (Value is String)
					StepValue = new ResultValue(Value, TelleRa.AppRuntime.ResultType.String);
				else
					StepValue = new ResultValue(Value, client.GetStepResultType(SessionID, StepName));
				// A value the step refuses is shown as a message; the app goes on.
				try
				{
					client.SetStepValue(SessionID, StepName, StepValue);
				}
				catch (Exception ex)
				{
					Err.ShowError(this, ex.Message, MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Gets Step Edit Value.
		/// </summary>
		/// <param name="SessionID"></param>
		/// <param name="StepName"></param>
		/// <returns></returns>
		public object GetStepEditValue(String SessionID, String StepName)
		{
			if (client != null)
				return client.GetStepEditValue(SessionID, StepName);

			return null;
		}

		/// <summary>
		/// Gets whether the AppHost allows input.
		/// </summary>
		public bool InputEnabled
		{
			get { return !ignoreInput; }
		}

		/// <summary>
		/// Gets or sets whether input is ignored; while set, a wait cursor is shown.
		/// </summary>
		public bool IgnoreInput
		{
			get { return ignoreInput; }
			set
			{
				if (ignoreInput != value)
				{
					ignoreInput = value;
					// The wait cursor only signals the lock; what actually blocks input is the
					// ignoreInput checks in the handlers.
					if (ignoreInput)
						Cursor = Cursors.WaitCursor;
					else 
					{
						// When input is unlocked, focus is restored to the step the runtime
						// considers current.
						if (currentViewHost != null)
							  // Return the input focus to what it was.
							currentViewHost.UpdateFocus();
						Cursor = Cursors.Default;
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
