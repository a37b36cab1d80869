/*
 * Shows the live state of one server: a background thread asks the server for a full state
 * snapshot about once a second, keeps it in currentState under a lock, and redraws a meters grid
 * and one detail grid (channels for normal servers, web sessions for thin-client servers). A
 * UI-thread timer advances a local copy of the server clock by one second per tick between polls.
 * Bind starts the thread through CreateMonitor, and Unbind and Dispose stop it through
 * DestroyMonitor, which signals events and waits for the thread to leave. Freezing stops the
 * requests while the thread keeps redrawing from the last snapshot. Host code reacts through the
 * size, toggle and web-session events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using TelleRa.Communication;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.ServerMonitoring
{
    /// <summary>
    /// Control for monitoring a server.
    /// </summary>
    public partial class ServerMonitor : UserControl
	{
        #region Constructor Dispose

        /// <summary>
        /// Create a new instance of the Monitor User Control.
        /// </summary>
        public ServerMonitor()
        {
            // Must run first, because every following line uses controls that the designer code
            // creates.
            InitializeComponent();

            // Stays blank until Bind supplies the server's display name; Unbind later shows "(No
            // server)".
            lblServerName.Text = "";

            // These items are kept in fields so that gridWebSessions_CustomContextMenuClicked can
            // tell which one was clicked by comparing references.
            webLogoffUser = new ToolStripMenuItem("Logoff User Session");
            webInspectSession = new ToolStripMenuItem("Inspect Web Session");
            gridWebSessions.AddCustomContextMenuItem(webLogoffUser, true);

            gridWebSessions.AddCustomContextMenuItem(webInspectSession, false);

            gridWebSessions.CustomContextMenuClicked += gridWebSessions_CustomContextMenuClicked;

            // Computed once here and appended to every clock label the timer writes.
            timeZoneAbbreviation = UI.GetLocalTimeZoneName(true);

            // NullDate means no server time is known yet; the tick handler shows "(Retrieving)"
            // until the monitor thread stores the first snapshot's ServerDate.
            serverTime = Utility.NullDate;

            // A Windows Forms timer raises Tick on the UI thread, so the handler can write the
            // label directly.
            serverTimer = new System.Windows.Forms.Timer();
            // One second, matching the AddSeconds(1) step in serverTimer_Tick.
            serverTimer.Interval = 1000;
            serverTimer.Tick += serverTimer_Tick;

            // The cached images replace the bitmaps the designer loaded from resources.
            btnFreeze.ImageChecked = GraphicCache.ImageFreezeOn;
            btnFreeze.ImageUnchecked = GraphicCache.ImageFreezeOff;
            btnShowChannels.ImageChecked = GraphicCache.ImageShowChannelsOn;
            btnShowChannels.ImageUnchecked = GraphicCache.ImageShowChannelsOff;
        }

        /// <summary>
        /// Refresh the clock, showing the server time and time zone abbreviation.
        /// </summary>
        private void serverTimer_Tick(object sender, EventArgs e)
        {
            // True only before the first successful poll, because Bind and Unbind never reset
            // serverTime.
            if (Utility.IsNullDate(serverTime))
            {
                lblServerTime.Text = "Server Time: (Retrieving)";
            }
            else
            {
                // Between polls the clock counts on locally, and each successful poll overwrites
                // serverTime with the server's own date. For example, a poll storing 12:00:00 is
                // shown as 12:00:01 on the next tick.
                serverTime = serverTime.AddSeconds(1);

                // ToLocalTime converts the value for display, and the date uses the default string
                // format of the current culture.
                lblServerTime.Text = "Server Time: " + serverTime.ToLocalTime() + " (" + timeZoneAbbreviation + ")";
            }

            // Repaints the label at once instead of waiting for the next paint message.
            lblServerTime.Update();
        }

        /// <summary>
        /// Cleanup, including killing the monitor thread, controlling dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The polling thread is stopped before the components and base control are disposed,
            // so it is no longer running while the controls it updates are torn down.
            if (disposing)
            {
                DestroyMonitor();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Constructor Dispose

        #region Bind/Unbind

        /// <summary>
        /// Bind this monitor to a given server.
        /// </summary>
        public void Bind(Server Server)
        {
            // Stops any previous thread first: CreateMonitor returns early while monitorThread is
            // set, so without this a rebind would leave the old thread running against the old
            // URL.
            DestroyMonitor();

            serverID = Server.ServerID;
            serverName = Server.DisplayName;
            lblServerName.Text = serverName;
            // The monitor thread reads serverURL in GetLatestState on each pass.
            serverURL = Server.InternalRequestURL;
            // Decides which detail grid UpdateDetailsGrid, GetDetailGrid and ChannelsVisible use.
            thinClient = Server.IsThinClientServer;

            // Drops the previous server's snapshot so the grids show nothing from it; the lock
            // matches the thread and the paint handlers.
            lock (currentStateLock)
            {
                currentState = null;
            }

            if (btnShowChannels.Checked)
                btnShowChannels.Checked = false;

            // CreateMonitor also unchecks the freeze button, so a new bind always starts polling.
            CreateMonitor();

            // The message stays up until the thread completes a pass without an exception and
            // calls HideErrors.
            ShowErrors("Starting the monitor...");
        }

        /// <summary>
        /// Unbind this monitor from the bound server.
        /// </summary>
        public void Unbind()
        {
            // serverID is -1 only when nothing is bound, which is the field's start value and the
            // value Unbind restores.
            if (serverID == -1)
            {
                return;
            }

            DestroyMonitor();

            lock (currentStateLock)
            {
                currentState = null;
            }

            // With currentState now null, both calls empty their grids.
            UpdateMetersGrid();
            UpdateDetailsGrid();

            serverID = -1;
            serverName = "";
            lblServerName.Text = "(No server)";
            // thinClient keeps its last value, so the same detail grid stays selected until the
            // next Bind.
            serverURL = null;
        }

        #endregion Bind/Unbind

        #region Monitor Thread

        /// <summary>
        /// Create and start the monitor thread. The monitor will be active/updating and serverTimer going.
        /// </summary>
        private void CreateMonitor()
        {
            // At most one monitor thread runs; a second call while one exists does nothing.
            if (monitorThread != null)
            {
                return;
            }

            if (btnFreeze.Checked)
                btnFreeze.Checked = false;

            // Cleared before the start; a value left true by DestroyMonitor would make the new
            // thread's loop exit before its first pass.
            abortThread = false;
            monitoring = true;
            monitorThread = new Thread(MonitorServerThread);
            monitorThread.Name = "Server Monitor Thread: " + serverName;
            // A background thread does not keep the process alive on exit.
            monitorThread.IsBackground = true;
            monitorThread.Start();
            // Releases the thread's first WaitOne right away, so the first poll does not wait for
            // the one-second timeout.
            monitorWait.Set();
            serverTimer.Start();
        }

        /// <summary>
        /// Stop the clock, waiting for the thread to die, then aborting it.
        /// </summary>
        private void DestroyMonitor()
        {
            if (monitorThread == null)
            {
                return;
            }

            // The clock stops first so it no longer counts on while the thread winds down.
            serverTimer.Stop();

            // abortThread ends the loop and monitoring stops requests; Set wakes the thread from
            // WaitOne so it sees the flags without waiting out the second.
            abortThread = true;
            monitoring = false;
            monitorWait.Set();
            // Waits up to ten seconds for the thread to signal monitorDead as it leaves its loop;
            // a pass busy in a server request holds this wait until the request returns.
            monitorDead.WaitOne(10000);

            // Still set here only when the thread did not clear monitorThread itself before the
            // wait ended.
            if (monitorThread != null)
            {
                // Any exception from Abort is ignored, and the field is cleared either way so that
                // a later CreateMonitor can start a fresh thread.
                try
                {
                    monitorThread.Abort();
                }

                catch
                {
                }

                monitorThread = null;
            }
        }

        /// <summary>
        /// Thread while we're monitoring the server.
        /// </summary>
        private void MonitorServerThread()
        {
            // Each pass waits up to a second and then polls, so the rate is about one request per
            // second plus the request's own time.
            while (!abortThread)
            {
                try
                {
                    // Returns when one second passes or when CreateMonitor or DestroyMonitor sets
                    // the event; an AutoResetEvent resets itself after releasing one waiter.
                    monitorWait.WaitOne(1000);

                    // Woken by DestroyMonitor: leave without touching the controls, whose window
                    // may be gone already.
                    if (abortThread)
                        break;

                    // monitoring is false while frozen: no request is made, but the grids below
                    // are still refreshed from the last snapshot on every pass.
                    if (monitoring)
                    {
                        // The request runs outside the lock, so paint handlers that take
                        // currentStateLock are not held up while the server answers.
                        ServerMonitorState latestState = GetLatestState();

                        // Resets the clock to the server's date; serverTimer_Tick then counts on
                        // from here.
                        serverTime = latestState.ServerDate;

                        lock (currentStateLock)
                        {
                            // The whole snapshot reference is swapped under the lock, so a reader
                            // sees either the old snapshot or the new one, never a mix.
                            currentState = latestState;
                        }
                    }

                    // These run on the monitor thread; AutoSizeMeterGrid, when the row count
                    // changes, posts itself to the UI thread.
                    UpdateMetersGrid();
                    UpdateDetailsGrid();

                    // Reached only after a pass with no exception, so a single good pass clears an
                    // earlier error message.
                    HideErrors();
                }

                catch (ThreadAbortException)
                {
                    // A monitor started since the abort keeps its own thread.
                    if (monitorThread == Thread.CurrentThread)
                        monitorThread = null;
                    return;
                }

                catch (Exception ex)
                {
                    // A pass cut short by closing the monitor (its window gone) reports nothing.
                    if (!abortThread)
                        ShowErrors("Error retrieving server status: " + ex.Message);
                }
            }

            // Cleared before the signal, so when DestroyMonitor wakes and checks monitorThread it
            // finds null and skips the Abort.
            monitorThread = null;
            monitorDead.Set();
        }

        /// <summary>
        /// Contact the server and get the latest stats.
        /// </summary>
        private ServerMonitorState GetLatestState()
        {
            DateTime ComparisonDate = Utility.NullDate;

            // Any exception from the request or from parsing below goes up to MonitorServerThread,
            // which shows its message in lblErrors.
            byte[] StateBytes = (byte[])ServerRequest.SendServerRequest(RequestType.CommonGetFullServerState,
                serverURL, ComparisonDate, 10);

            return ServerMonitorState.LoadFromBytes(StateBytes);
        }

        /// <summary>
        /// Make the error label invisible.
        /// </summary>
        private void HideErrors()
        {
            // Called from the monitor thread; BeginInvoke posts the call to the UI thread and
            // returns without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new GenericHandler(HideErrors));
                return;
            }

            // Visible is only written on a change, so a healthy monitor does not touch the label
            // every second.
            if (lblErrors.Visible)
            {
                lblErrors.Visible = false;
            }
        }

        /// <summary>
        /// Show the error.
        /// </summary>
        private void ShowErrors(string Errors)
        {
            // Called from the UI thread by Bind and from the monitor thread on errors; the second
            // case is posted to the UI thread the same way.
            if (InvokeRequired)
            {
                BeginInvoke(new GenericHandler<string>(ShowErrors), Errors);
                return;
            }

            lblErrors.Text = Errors;

            if (!lblErrors.Visible)
            {
                lblErrors.Visible = true;
            }
        }

        #endregion Monitor Thread

        #region The Meters Grid

        /// <summary>
        /// Update the grid, with each row containing a monitor (attribute + meter).
        /// </summary>
        private void UpdateMetersGrid()
        {
            // Each row is {count pair or null, label, percent}; gridMeters_DrawGridCell reads
            // those three slots by index.
            List<object[]> Rows = new List<object[]>();
            bool RowCountChanged;

            lock (currentStateLock)
            {
                // A missing snapshot empties the grid and returns while still inside the lock,
                // with no resize.
                if (currentState == null)
                {
                    gridMeters.ChangeData(null);

                    return;
                }

                // Thin-client servers get one web-sessions row; other servers get channel and DB
                // connection rows only for the channel kinds they have.
                if (currentState.IsThinClientServer == false)
                {
                    // For example, 8 sync channels and no dedicated results channels give two rows
                    // here plus the three machine rows, five in all.
                    if (currentState.TotalSyncChannels > 0)
                    {
                        Rows.Add(new object[] { new object[]{ currentState.TotalSyncChannelsInUse,
                            currentState.TotalSyncChannels }, "Sync Channels In Use",
                            currentState.PercentSyncChannelsInUse });

                        Rows.Add(new object[] { new object[]{ currentState.TotalDBConnectionsInUse,
                            currentState.TotalDBConnections }, "DB Connections In Use",
                            currentState.PercentDBConnectionsInUse });
                    }

                    if (currentState.TotalDedicatedResultsChannels > 0)
                    {
                        Rows.Add(new object[] { new object[]{ currentState.TotalDedicatedResultsChannelsInUse,
                            currentState.TotalDedicatedResultsChannels }, "Results-Only Channels In Use",
                            currentState.PercentDedicatedResultsChannelsInUse });

                        Rows.Add(new object[] { new object[]{ currentState.TotalDedicatedResultsDBConnectionsInUse,
                            currentState.TotalDedicatedResultsDBConnections }, "Results-Only DB Connections In Use",
                            currentState.PercentDedicatedResultsDBConnectionsInUse });
                    }
                }
                else
                {
                    Rows.Add(new object[]{ new object[]{ currentState.TotalWebSessionsInUse,
                            currentState.TotalWebSessions }, "Web Sessions Active",
                            currentState.PercentWebSessionsInUse });
                }

                // Machine rows have no count pair, so the draw handler shows the percent and the
                // meter but no "x of y" text.
                Rows.Add(new object[] { null, "Machine CPU %", currentState.PercentCPUInUse });
                Rows.Add(new object[] { null, "Memory %", currentState.PercentMemoryInUse });
                Rows.Add(new object[] { null, "Machine Disk IO %", currentState.PercentDiskIOInUse });
            }

            // Read before ChangeData replaces the rows. On the first poll TotalRows 0 against 5
            // triggers a resize; later polls with the same 5 rows skip it.
            RowCountChanged = (gridMeters.TotalRows != Rows.Count);

            gridMeters.ChangeData(Rows);

            // it looks bad when the row count doesn't change but the column widths do, so only
            // auto-resize when necessary.

            if (RowCountChanged)
                AutoSizeMeterGrid();
        }

        /// <summary>
        /// Auto-size the meters grid, accounting for our up pseudo-control.
        /// </summary>
        private void AutoSizeMeterGrid()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GenericHandler(AutoSizeMeterGrid));
                return;
            }

            gridMeters.AutoSizeColumn(1, 0.5, 2);

            // Sizes the grid to fit every row exactly, with no scroll bars or header row shown;
            // for example 5 rows of 20 pixels give 5 × 20 + 2 = 102.
            int NewHeight = gridMeters.TotalRows * gridMeters.DisplayRowHeight + 2;

            if (NewHeight != gridMeters.Height)
            {
                gridMeters.Height = NewHeight;
            }

            // MeterSizeChanged is raised even when the height was already right, and any exception
            // from a listener is ignored.
            try
            {
                if (MeterSizeChanged != null)
                    MeterSizeChanged(this, null);
            }

            catch
            {
            }
        }

        /// <summary>
        /// Fill the cell, with percentages and text because we're fancy.
        /// </summary>
        private bool gridMeters_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col,
            Rectangle DisplayRectangle, bool Fixed)
        {
            // Row 0 is the fixed header row, so grid row N holds data row N - 1. Cells this
            // handler paints return true; the rest fall through to false at the end.
            if (Col == 1 && Row > 0)
            {
                object[] Row_Data = Grid.GetRowDataAt(Row - 1);
                string MeterName = Row_Data[1] == null ? "" : Row_Data[1].ToString();

                Graphics.FillRectangle(GraphicCache.GetBrush(Grid.BackColor), DisplayRectangle);

                Graphics.DrawString(MeterName, Grid.Font, GraphicCache.GetBrush(Grid.ForeColor),
                    DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);

                return true;
            }

            if (Col == 2 && Row > 0)
            {
                // Measured on the first paint and cached in percentAreaWidth, where -1 means not
                // measured. The gap is 1/32 of the DPI width: at 96 DPI, 96 × 0.03125 = 3 pixels.
                if (percentAreaWidth < 0)
                {
                    percentAreaWidth = Graphics.MeasureString("100%", Grid.Font, 500,
                        GraphicCache.LeftCenterSingleLineFormat).ToSize().Width +
                        Convert.ToInt32(UI.CurrentDPI.Width * .03125);
                }

                // The cell is split into a left part for the "NN%" text and a right part for the
                // meter bar.
                Rectangle PercentRectangle = new Rectangle(DisplayRectangle.Left, DisplayRectangle.Top,
                    percentAreaWidth, DisplayRectangle.Height);

                Rectangle ValueRectangle = new Rectangle(DisplayRectangle.Left + percentAreaWidth,
                    DisplayRectangle.Top, DisplayRectangle.Width - percentAreaWidth - 1,
                    DisplayRectangle.Height);

                // Leaves 2 pixels on each side and 3 above and below the bar.
                ValueRectangle.Inflate(-2, -3);

                object[] Row_Data = Grid.GetRowDataAt(Row - 1);
                // Only a boxed int is accepted; null or any other type gives -1, which skips the
                // percent text and is what the meter is drawn with.
                int PercentInUse = Row_Data[2] != null && Row_Data[2] is int ?
                    Convert.ToInt32(Row_Data[2]) : -1;

                // clear

                Graphics.FillRectangle(GraphicCache.GetBrush(Grid.BackColor), DisplayRectangle);

                // write percentage

                if (PercentInUse >= 0)
                {
                    Graphics.DrawString(PercentInUse.ToString() + "%", Grid.Font,
                        GraphicCache.GetBrush(GraphicCache.SecondaryTextColor), PercentRectangle,
                        GraphicCache.RightCenterFormat);
                }

                // draw meter

                UI.DrawPercentMeter(Graphics, ValueRectangle, PercentInUse, false, null, Grid.Font, 2);

                // draw count

                if (Row_Data[0] is object[])
                {
                    // The pair built in UpdateMetersGrid: slot 0 is the count in use, slot 1 the
                    // total.
                    int Value = Convert.ToInt32(((object[])Row_Data[0])[0]);
                    int Total = Convert.ToInt32(((object[])Row_Data[0])[1]);
                    string Text = "";

                    // A total of zero shows "3 active"; otherwise the text is "3 of 8".
                    if (Total == 0)
                    {
                        Text = Value.ToString() + " active";
                    }
                    else
                    {
                        Text = Value.ToString() + " of " + Total.ToString();
                    }

                    Graphics.DrawString(Text, Grid.Font, GraphicCache.GetBrush(Grid.ForeColor), ValueRectangle,
                        GraphicCache.CenterCenterFormat);
                }

                return true;
            }

            return false;
        }

        #endregion The Meters Grid

        #region The Channels Grid

        /// <summary>
        /// Show the channels in use.
        /// </summary>
        private void UpdateChannelsGrid()
        {
            // Rows hold {unused, channel index, type, device id, activity text}; the cells are
            // painted from currentState, and slots 3 and 4 are written back by
            // gridChannels_DrawGridCell.
            List<object[]> Rows = new List<object[]>();
            int TotalSyncChannels = 0;
            int TotalDedicatedResultsChannels = 0;

            lock (currentStateLock)
            {
                if (currentState == null)
                {
                    gridChannels.ChangeData(null);
                    gridChannels.Tag = null;

                    return;
                }

                // Only the two counts are read under the lock, because the row list is rebuilt
                // only when they change.
                TotalSyncChannels = currentState.TotalSyncChannels;
                TotalDedicatedResultsChannels = currentState.TotalDedicatedResultsChannels;
            }

            int PreviousTotalSyncChannels = -1;
            int PreviousTotalDedicatedResultsChannels = -1;

            // Tag holds the counts the current rows were built from; when it is absent, as on the
            // first call or after a clear, the -1 defaults force a rebuild.
            if (gridChannels.Tag is int[])
            {
                PreviousTotalSyncChannels = ((int[])gridChannels.Tag)[0];
                PreviousTotalDedicatedResultsChannels = ((int[])gridChannels.Tag)[1];
            }

            if (PreviousTotalSyncChannels != TotalSyncChannels ||
                PreviousTotalDedicatedResultsChannels != TotalDedicatedResultsChannels)
            {
                // For example, 3 sync and 2 dedicated results channels give rows S0, S1, S2, a
                // separator, R0 and R1, six in all.
                for (int i = 0; i < TotalSyncChannels; i++)
                {
                    Rows.Add(new object[] { null, i, "S", null, null });
                }

                if (TotalDedicatedResultsChannels > 0)
                {
                    // The separator row has a null index; gridChannels_DrawGridCell paints it as a
                    // full-width header.
                    Rows.Add(new object[] { null, null, "RESULTSECTION", null, null });

                    for (int i = 0; i < TotalDedicatedResultsChannels; i++)
                    {
                        Rows.Add(new object[] { null, i, "R", null, null });
                    }
                }

                gridChannels.ChangeData(Rows);
                gridChannels.AutoSizeColumn(1, 0.25, 0);
                gridChannels.Tag = new int[] { TotalSyncChannels, TotalDedicatedResultsChannels };
            }
            else
            {
                // Same counts: the rows are kept and the grid is just repainted, so the draw
                // handler reads fresh channel state for each cell.
                gridChannels.Invalidate();
            }
        }

        /// <summary>
        /// Get the display value for the ID column.
        /// </summary>
        private string gridChannels_GetDisplayValue(int Row, int Column, object CellValue)
        {
            // The ID column holds a zero-based index that is shown one-based, so index 0 displays
            // as "1"; a value that fails to convert falls through to null.
            if (Row >= 0 && Column == 1)
            {
                try
                {
                    return (Convert.ToInt32(CellValue) + 1).ToString();
                }

                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Handle drawing the cell.
        /// </summary>
        private bool gridChannels_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col,
            Rectangle DisplayRectangle, bool Fixed)
        {
            // Header cells are left to the grid.
            if (Fixed)
                return false;

            // Row - 1 turns the grid row, with the header at 0, into the data row index.
            object[] Row_Data = gridChannels.GetRowDataAt(Row - 1);
            string ChannelType = Row_Data[2].ToString();

            // if it's a separator, speciall-case it up.

            if (ChannelType == "RESULTSECTION")
            {
                // The separator spans the grid's full width from x = 1, not just the current cell,
                // and the same text is drawn for every column of that row.
                Rectangle OuterRectangle = new Rectangle(1, DisplayRectangle.Top, Grid.Width - 2,
                    DisplayRectangle.Height);

                Graphics.FillRectangle(GraphicCache.GetBrush(Grid.FixedBackColorStart), OuterRectangle);

                Graphics.DrawString("DEDICATED RESULTS CHANNELS", Grid.Font,
                    GraphicCache.GetBrush(Grid.FixedTextColor), OuterRectangle,
                    GraphicCache.CenterCenterFormat);

                return true;
            }

            int ChannelNumber = (int)Row_Data[1];

            // clear the area to initialize

            Graphics.FillRectangle(GraphicCache.GetBrush(Grid.BackColor), DisplayRectangle);

            // get the channel state and write info

            if (Col == 1)
            {
                // Numbers of results-only channels use the secondary text color to set them apart
                // from sync channels.
                Graphics.DrawString(Convert.ToInt32(ChannelNumber + 1).ToString(), Grid.Font,
                    ChannelType == "R" ? GraphicCache.GetBrush(GraphicCache.SecondaryTextColor) :
                    GraphicCache.GetBrush(Grid.ForeColor),
                    DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
            }
            else
            {
                SyncChannelState State = null;
                DateTime ServerTime;

                lock (currentStateLock)
                {
                    // The server time and channel state are read under one lock so the age shown
                    // matches the same snapshot; a cleared state leaves the cell empty.
                    if (currentState == null)
                        return true;
                    // The channel state is looked up by the zero-based index from slot 1 in the
                    // list that matches the row's type.
                    ServerTime = currentState.ServerDate;

                    if (ChannelType == "S")
                        State = currentState.GetSyncChannelState((int)Row_Data[1]);
                    else if (ChannelType == "R")
                        State = currentState.GetDedicatedResultsChannelState((int)Row_Data[1]);
                }

                // state

                if (Col == 2)
                {
                    Bitmap StateBitmap = null;

                    // Each known state maps to a ball image; any other state leaves StateBitmap
                    // null and the cell empty.
                    switch (State.State)
                    {
                        case ChannelState.Idle:
                            StateBitmap = GraphicCache.ImageBallIdle;
                            break;

                        case ChannelState.BeginTransaction:
                            StateBitmap = GraphicCache.ImageBallPending;
                            break;

                        case ChannelState.Chunking:
                            StateBitmap = GraphicCache.ImageBallActive;
                            break;

                        case ChannelState.EndTransaction:
                            StateBitmap = GraphicCache.ImageBallSuccess;
                            break;
                    }

                    Rectangle DestinationRectangle = DisplayRectangle;
                    DestinationRectangle.Inflate(-1, -1);

                    // Scales the bitmap to the row height: a 20-pixel row and a 16-pixel image
                    // give 1.25.
                    double Ratio = Grid.DisplayRowHeight / (double)StateBitmap.Height;

                    if (StateBitmap != null)
                    {
                        UI.DrawPictureZoomed(Graphics, StateBitmap, DestinationRectangle,
                            System.Drawing.StringAlignment.Center,
                            System.Drawing.StringAlignment.Center, Ratio);
                    }
                }

                // device id

                else if (Col == 3)
                {
                    if (State.DeviceID != null && State.DeviceID.Length > 0)
                    {
                        Graphics.DrawString(State.DeviceID, Grid.Font,
                            GraphicCache.GetBrush(GraphicCache.TertiaryTextColor), DisplayRectangle,
                            GraphicCache.LeftCenterSingleLineFormat);
                    }

                    // Storing the drawn values back into the row keeps its data slots in step with
                    // what was painted.
                    Row_Data[3] = State.DeviceID;
                }

                // activity info

                else if (Col == 4)
                {
                    // An idle channel puts the row height back to -1, undoing any taller height
                    // set while the channel showed details.
                    if (State.State == ChannelState.Idle)
                    {
                        Graphics.DrawString("(Channel Idle)", Grid.Font,
                            GraphicCache.GetBrush(GraphicCache.SecondaryTextColor), DisplayRectangle,
                            GraphicCache.LeftCenterSingleLineFormat);

                        if (Grid.GetRowHeight(Row - 1) != -1)
                        {
                            Grid.SetRowHeight(Row - 1, -1);
                        }

                        Row_Data[4] = "";
                    }
                    else
                    {
                        Bitmap ArrowBitmap = null;
                        string Text = "";

                        // Only BeginTransaction and EndTransaction get a prefix; Chunking shows
                        // the operation text alone.
                        if (State.State == ChannelState.BeginTransaction)
                        {
                            Text = "Processing: ";
                        }
                        else if (State.State == ChannelState.EndTransaction)
                        {
                            Text = "Finishing: ";
                        }

                        // An operation not listed here adds no text and no arrow.
                        switch(State.Operation)
                        {
                            case ChannelOperation.ReceivingResponseFile:
                                Text += "Receiving change confirmations";
                                ArrowBitmap = Utility.GetImageResource("ARROWDOWN.PNG");
                                break;

                            case ChannelOperation.ReceivingResultsFromClient:
                                Text += "Receiving results";
                                ArrowBitmap = Utility.GetImageResource("ARROWDOWN.PNG");
                                break;

                            case ChannelOperation.SendingChangesToClient:
                                Text += "Send client database changes request";
                                ArrowBitmap = Utility.GetImageResource("ARROWUP.PNG");
                                break;

                            case ChannelOperation.ProcessingRemoteRequest:
                                Text += "Remote database query request for client";
                                ArrowBitmap = GraphicCache.ImageWorkflow;
                                break;
                        }

                        // The age is measured against ServerTime read from the same snapshot as
                        // the channel state.
                        Text = Text + " (" + State.GetStateAgeDisplay(ServerTime) + ")";

                        int RowHeight = -1;

                        // Details go on a second line, and the row is made tall enough for the
                        // measured text; without details the height stays -1.
                        if (State.Details != null && State.Details.Length > 0)
                        {
                            Text = Text + "\r\n" + State.Details;

                            RowHeight = Convert.ToInt32(
                                Graphics.MeasureString(Text, Grid.Font).Height);
                        }

                        // The height is set only on a change, so repeated repaints do not resize
                        // the row each time.
                        if (Grid.GetRowHeight(Row - 1) != RowHeight)
                        {
                            Grid.SetRowHeight(Row - 1, RowHeight);
                        }

                        Rectangle DestinationRectangle = DisplayRectangle;
                        DestinationRectangle.Inflate(-1, -1);

                        double Ratio = 1;

                        if (ArrowBitmap != null)
                        {
                            // The arrow is scaled to the row height; with no arrow the ratio stays
                            // 1 and is not used.
                            Ratio = Grid.DisplayRowHeight / (double)ArrowBitmap.Height;
                        }

                        Rectangle TextRectangle = DisplayRectangle;

                        if (ArrowBitmap != null)
                        {
                            // DrawPictureZoomed returns the rectangle it drew into, and the text
                            // starts 2 pixels to the right of it.
                            Rectangle ArrowRectangle = UI.DrawPictureZoomed(Graphics, ArrowBitmap,
                                DestinationRectangle, System.Drawing.StringAlignment.Near,
                                System.Drawing.StringAlignment.Center, Ratio);

                            TextRectangle = new Rectangle(DisplayRectangle.Left +
                                ArrowRectangle.Width + 2, DisplayRectangle.Top,
                                DisplayRectangle.Width - ArrowRectangle.Width - 2,
                                DisplayRectangle.Height);
                        }

                        Graphics.DrawString(Text, Grid.Font, GraphicCache.GetBrush(Grid.ForeColor),
                            TextRectangle, GraphicCache.LeftCenterSingleLineFormat);

                        Row_Data[4] = Text;
                    }
                }
            }

            return true;
        }

        #endregion The Channels Grid

        #region The Web Sessions Grid

        /// <summary>
        /// Update the web sessions grid, which shows active connections and logins.
        /// </summary>
        private void UpdateWebSessionsGrid()
        {
            List<object[]> Rows = new List<object[]>();
            WebSessions Sessions = null;

            lock (currentStateLock)
            {
                if (currentState == null)
                {
                    gridWebSessions.ChangeData(null);

                    return;
                }

                Sessions = currentState.WebSessions;
            }

            // A null session list gives zero rows, which still replaces the grid's data.
            int Total = Sessions == null ? 0 : Sessions.Count;

            for (int i = 0; i < Total; i ++)
            {
                WebSessions.WebSessionInfo Session = Sessions[i];
                // Ages are measured against the server time carried in the sessions list, not the
                // local clock. For example, a session last active 90 seconds before ServerTime
                // gives SecondsToText(90, true) followed by " ago".
                DateTime Now = Sessions.ServerTime;

                TimeSpan Ago = Now.Subtract(Session.LastActive);

                string Other = "Started: " + Session.SessionStarted.ToLocalTime() + ", Last Activity: " +
                    UI.SecondsToText(Convert.ToInt32(Ago.TotalSeconds), true) + " ago";

                // The login fills the first slot as well as the login column; the context menu
                // handler needs TargetItem to be a login string.
                Rows.Add(new object[] { Session.UserLogin, Session.UserLogin, Session.BrowserIPAddress,
                    Other });
            }

            gridWebSessions.ChangeData(Rows);
        }

        /// <summary>
        /// A custom context menu item was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void gridWebSessions_CustomContextMenuClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicks whose target item is not a string are ignored.
            object o = gridWebSessions.TargetItem;

            if (o is string)
            {
                string UserLogin = o.ToString();

                if (e.ClickedItem == webLogoffUser)
                {
                    // With YesNo buttons the only other answer is Yes, which continues to the
                    // logoff request.
                    if (Err.AskQuestion(FindForm(),
                        "Are you sure you want to forcibly logoff the web session for \"" + UserLogin + "\"?",
                        MessageBoxButtons.YesNo, "TelleRa", null, null) == DialogResult.No)
                    {
                        return;
                    }

                    // The logoff itself is left to the host's handler; with none attached the
                    // confirmed click does nothing, and exceptions from the handler are ignored.
                    if (WebLogoffRequest != null)
                    {
                        try
                        {
                            WebLogoffRequest(serverID, UserLogin);
                        }

                        catch
                        {
                        }
                    }
                }
                else if (e.ClickedItem == webInspectSession)
                {
                    if (WebInspectWebSession != null)
                    {
                        try
                        {
                            // The session is passed in the DeviceID parameter as the login with a
                            // "WEB:" prefix.
                            WebInspectWebSession(serverID, "WEB:" + UserLogin);
                        }

                        catch
                        {
                        }
                    }
                }
            }
        }

        #endregion The Web Sessions Grid

        #region Monitoring A Still Server

        /// <summary>
        /// Uncheck the freeze button, which resumes monitoring.
        /// </summary>
        public void UnfreezeMonitoring()
        {
            // Checked is written only when it differs from the wanted value.
            if (btnFreeze.Checked)
                btnFreeze.Checked = false;
        }

        /// <summary>
        /// Check the freeze button, which pauses monitoring.
        /// </summary>
        public void FreezeMonitoring()
        {
            if (!btnFreeze.Checked)
                btnFreeze.Checked = true;
        }

        /// <summary>
        /// Freeze or unfreeze the monitoring.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void btnFreeze_ToggleChanged(object sender, EventArgs e)
        {
            // Only the flag changes; the thread keeps running and redrawing, but skips server
            // requests while monitoring is false.
            monitoring = !btnFreeze.Checked;

            // Refreshes at once on the UI thread instead of waiting for the thread's next pass.
            UpdateMetersGrid();
            UpdateDetailsGrid();
        }

        #endregion Monitoring A Still Server

        #region The Details Grid

        /// <summary>
        /// Update the details grid, showing channels or web sessions.
        /// </summary>
        private void UpdateDetailsGrid()
        {
            if (thinClient)
                UpdateWebSessionsGrid();
            else
                UpdateChannelsGrid();
        }

        /// <summary>
        /// Get the details grid, either channels or web sessions.
        /// </summary>
        private GeneralDesktopList GetDetailGrid()
        {
            // Also switches which of table rows 2 and 3 takes percent height: the chosen grid's
            // row gets Percent and the other row AutoSize. This happens on every call, including
            // from the MinimumHeight getter.
            GeneralDesktopList Result = null;

            if (thinClient)
            {
                Result = gridWebSessions;

                tableLayoutPanel1.RowStyles[2].SizeType = SizeType.AutoSize;
                tableLayoutPanel1.RowStyles[3].SizeType = SizeType.Percent;
            }
            else
            {
                Result = gridChannels;

                tableLayoutPanel1.RowStyles[2].SizeType = SizeType.Percent;
                tableLayoutPanel1.RowStyles[3].SizeType = SizeType.AutoSize;
            }

            return Result;
        }

        /// <summary>
        /// Show or hide the grid of channels.
        /// </summary>
        private void btnShowChannels_ToggleChanged(object sender, EventArgs e)
        {
            GeneralDesktopList DetailGrid = GetDetailGrid();

            // Acts only on a real change, so ChannelsToggled fires only when the grid's visibility
            // flips; exceptions from listeners are ignored.
            if (DetailGrid.Visible != btnShowChannels.Checked)
            {
                DetailGrid.Visible = btnShowChannels.Checked;

                try
                {
                    if (ChannelsToggled != null)
                        ChannelsToggled(this, null);
                }

                catch
                {
                }
            }
        }

        /// <summary>
        /// Return whether or not the channels grid is currently visible.
        /// </summary>
        public bool ChannelsVisible
        {
            get
            {
                // Same choice as GetDetailGrid, but without changing the table's row styles.
                InfoGrid DetailGrid = thinClient ? (InfoGrid)gridWebSessions : gridChannels;

                return DetailGrid.Visible;
            }
        }

        #endregion The Details Grid

        #region Sizing And Data Status

        /// <summary>
        /// Return the height of the control with meters showing.
        /// </summary>
        public int MinimumHeight
        {
            get
            {
                // Rows 0 and 1 are the name bar and the meters grid.
                int[] HeightArray = tableLayoutPanel1.GetRowHeights();

                int Result = HeightArray[0] + HeightArray[1] + Padding.Vertical;
                
                GeneralDesktopList DetailGrid = GetDetailGrid();

                if (DetailGrid.Visible)
                {
                    // Leaves room for five detail rows, the header and 3 pixels; for example rows
                    // of 18 and a 20-pixel header add 90 + 20 + 3 = 113.
                    Result += DetailGrid.DisplayRowHeight * 5 + DetailGrid.FixedRowArea.Height + 3;
                }

                return Result;
            }
        }

        /// <summary>
        /// Return whether or not the meters grid currently has anything to show.
        /// </summary>
        public bool HasData
        {
            get
            {
                lock (currentStateLock)
                {
                    // Needs both a snapshot and at least one meter row.
                    return currentState != null && gridMeters.TotalRows > 0;
                }
            }
        }

        #endregion Sizing And Data Status

        /// <summary>
        /// -1 until gridMeters_DrawGridCell measures it on the first paint; the measured width is
        /// reused afterwards.
        /// </summary>
        private int percentAreaWidth = -1;

        /// <summary>
        /// Locked around every read and write of currentState by the monitor thread, the update
        /// methods, the paint handlers and HasData.
        /// </summary>
        private string currentStateLock = "SERVERMONITOR_LOCKSTATE";
        /// <summary>
        /// The latest snapshot; null before the first poll, after Bind and after Unbind.
        /// </summary>
        private ServerMonitorState currentState;

        /// <summary>
        /// True after CreateMonitor; false while frozen and after DestroyMonitor.
        /// </summary>
        private bool monitoring;
        /// <summary>
        /// Set by DestroyMonitor and checked by the monitor loop on each pass and after each wake.
        /// </summary>
        private bool abortThread;
        /// <summary>
        /// Paces the monitor loop and lets CreateMonitor and DestroyMonitor wake it early.
        /// </summary>
        private AutoResetEvent monitorWait = new AutoResetEvent(false);
        /// <summary>
        /// Set by the monitor thread when it leaves its loop; DestroyMonitor waits on it.
        /// </summary>
        private AutoResetEvent monitorDead = new AutoResetEvent(false);

        private Thread monitorThread;

        /// <summary>
        /// -1 means no server is bound; Unbind returns early in that case.
        /// </summary>
        private long serverID = -1;
        private string serverName;
        private string serverURL;
        private bool thinClient;

        private ToolStripMenuItem webLogoffUser;
        private ToolStripMenuItem webInspectSession;

        /// <summary>
        /// Written by the monitor thread on each poll and advanced by the timer on the UI thread.
        /// </summary>
        private DateTime serverTime;
        private System.Windows.Forms.Timer serverTimer;
        private string timeZoneAbbreviation;

        /// <summary>
        /// Raised only when the detail grid's visibility actually changes.
        /// </summary>
        public event EventHandler ChannelsToggled;

        /// <summary>
        /// Raised after each meter grid auto-size, which happens when the meter row count changes.
        /// </summary>
        public event EventHandler MeterSizeChanged;

        /// <summary>
        /// Raised after the user confirms a forced logoff from the web sessions context menu.
        /// </summary>
        public event WebLogoffUserHandler WebLogoffRequest;
        public delegate void WebLogoffUserHandler(long ServerID, string UserLogin);

        /// <summary>
        /// Raised when the user chooses to inspect a web session from the context menu.
        /// </summary>
        public event WebInspectWebSessionhandler WebInspectWebSession;
        /// <summary>
        /// DeviceID receives the selected login with a "WEB:" prefix.
        /// </summary>
        public delegate void WebInspectWebSessionhandler(long ServerID, string DeviceID);
    }
}
