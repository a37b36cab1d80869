/*
 * Shows a Windows Forms window that plots tracked devices and static markers on a Google map, with
 * a side grid listing the map's markers. Static markers and per-user device overrides are read
 * from workflow grid steps, device positions come from statistics requested from the device
 * monitor, and RefreshMarkers merges the two through CreateMarker. Two background threads share
 * the form's state: one pulls incremental statistics every RefreshRate seconds, and the other
 * re-runs a reload step every ReloadRate seconds through RefreshNow on the UI thread. googleMap is
 * the lock for passes over the marker list, and stats is locked while the statistics list is read
 * or patched. Marker edits made in the grid (visibility, color, style) are written back to the
 * steps before a reload and when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.DotNet.Communication;

namespace TelleRa.DotNet.Workflow
{
    public class frmGPSTracking : Form
    {
        #region Private Variables

        /// <summary>
        /// Map API key and signing secret passed to googleMap.SetGoogleKey. The constructor sets
        /// them, and VerifyMapLicensing overwrites them from system settings on each RefreshMarkers
        /// pass.
        /// </summary>
        private string googleKey = "";
        private string googleSecretKey = "";
        /// <summary>
        /// Header and style icons keyed COLORWHEEL, VISIBLE, DOT, SMALL and LARGE. The field is
        /// static, so the first form constructed loads the bitmaps and later instances reuse them.
        /// </summary>
        private static Dictionary<string, Bitmap> mapIcons;

        private WorkflowExecuteInfo executeInfo;
        private GPSTrackingConfig config;

        /// <summary>
        /// Device grid rows keyed by the user ID held in the device key column;
        /// LoadCurrentMarkersFromSteps rebuilds it. RefreshMarkers shows a device only when its
        /// LastUserID is a key here, and CreateMarker reads the per-user name, description, color,
        /// visibility, style and image from the matching row.
        /// </summary>
        private Dictionary<long, object[]> currentUsers = new Dictionary<long, object[]>();

        /// <summary>
        /// Context item added to the marker grid. Its text is rewritten to name the target marker
        /// each time the menu opens.
        /// </summary>
        ToolStripMenuItem cmdCenterDevice;

        /// <summary>
        /// Newest LastUpdate seen in stats, so incremental requests ask only for statistics after
        /// this date. Utility.NullDate means no full pull has succeeded yet, and that forces the
        /// next RefreshStatistics call to fetch everything.
        /// </summary>
        private DateTime lastStatsDate = Utility.NullDate;
        /// <summary>
        /// Latest statistics per device. RefreshStatistics writes it from both the UI thread and
        /// the auto refresh thread, and readers enumerate it under lock(stats).
        /// </summary>
        private List<DeviceStatistics> stats;
        /// <summary>
        /// Background thread looping in runAutoRefresh; null while stopped.
        /// </summary>
        private System.Threading.Thread autoRefreshThread;
        /// <summary>
        /// Background thread looping in runAutoReload; null while stopped.
        /// </summary>
        private System.Threading.Thread autoReloadThread;
        /// <summary>
        /// Set while RefreshNow runs, so runAutoReload skips a cycle instead of queuing a second
        /// refresh.
        /// </summary>
        private bool inRefresh;

        /// <summary>
        /// Shared color chooser opened from the color column. It hands the chosen color back to
        /// colorPopup_ColorChanged together with the target marker.
        /// </summary>
        private MFColorPopup colorPopup = new MFColorPopup();

        /// <summary>
        /// Zero-based positions of the static grid's columns inside the object[] returned by
        /// GetRowValues, or -1 when the column is unset or absent. GridDefinition.GetColumnIndex is
        /// one-based, so GetColumnIndexes subtracts 1 and every SetRowValue call adds it back.
        /// </summary>
        private int skeyColumnIndex = -1;
        private int slatColumnIndex = -1;
        private int slngColumnIndex = -1;
        private int scolorColumnIndex = -1;
        private int snameColumnIndex = -1;
        private int sdescColumnIndex = -1;
        private int svisibleColumnIndex = -1;
        private int sstyleColumnIndex = -1;
        private int simageColumnIndex = -1;

        /// <summary>
        /// The same zero-based positions for the device grid. The key column holds the user ID that
        /// links a row to a device's LastUserID.
        /// </summary>
        private int dkeyColumnIndex = -1;
        private int dlatColumnIndex = -1;
        private int dlngColumnIndex = -1;
        private int dcolorColumnIndex = -1;
        private int dnameColumnIndex = -1;
        private int ddescColumnIndex = -1;
        private int dvisibleColumnIndex = -1;
        private int dstyleColumnIndex = -1;
        private int dimageColumnIndex = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Resolves the map key, restores the saved map type, center and zoom, maps the configured
        /// grid columns and loads the static markers, all before the form is shown.
        /// GetColumnIndexes has to run before LoadCurrentMarkersFromSteps, which reads the indexes.
        /// stats is still null at that point, so the device pass only fills currentUsers and
        /// adjusts no device markers.
        /// </summary>
        public frmGPSTracking(GPSTrackingConfig Config, WorkflowExecuteInfo ExecuteInfo)
        {
            InitializeComponent();

            // mapIcons is shared by every instance, so the bitmaps are loaded only when the first
            // form is constructed.
            if (mapIcons == null)
            {
                mapIcons = new Dictionary<string, Bitmap>();
                mapIcons.Add("COLORWHEEL", UI.GetAPIBitmap("colorwheel.png"));
                mapIcons.Add("VISIBLE", UI.GetAPIBitmap("visible.png"));
                mapIcons.Add("DOT", UI.GetAPIBitmap("style_dot.png"));
                mapIcons.Add("SMALL", UI.GetAPIBitmap("style_small.png"));
                mapIcons.Add("LARGE", UI.GetAPIBitmap("style_large.png"));
            }

            executeInfo = ExecuteInfo;
            config = Config;

            googleKey = "";
            googleSecretKey = "";
            // With UseSystemSettings the key and secret come from the system settings. Otherwise
            // they come from the config, and a value that is a step reference is first replaced
            // with that step's text through ConvertStepReferencesOnText.
            if (config.UseSystemSettings)
            {
                googleKey = ExecuteInfo.GetSystemSetting<string>("GOOGLE_MAPS_KEY", "");
                googleSecretKey = ExecuteInfo.GetSystemSetting<string>("GOOGLE_MAPS_SIGNING_SECRET", "");
            }
            else
            {
                googleKey = config.GoogleAPIKey;
                googleSecretKey = config.GoogleSecretSigningKey;
                if (Utility.IsStep(googleKey)) googleKey = ExecuteInfo.ConvertStepReferencesOnText(googleKey, false);
                if (Utility.IsStep(googleSecretKey)) googleSecretKey = ExecuteInfo.ConvertStepReferencesOnText(googleSecretKey, false);
            }

            // A null or zero-length key stops construction with an exception, so the form is never
            // shown without a key.
            if (googleKey == null || googleKey.Length == 0)
                throw new Exception("The View Device Tracking Map function cannot be used without a Google Maps API key.  Your Administrator must set this key in your system settings.");

            googleMap.SetGoogleKey(googleKey, googleSecretKey);

            //have the google map pull the map type and center from last time this user was here
            cmbMapType.SelectedIndex = Utility.AppSettings.GetSetting<int>("MAPPING_MAPTYPE", 0);
            // Restores the center saved as MAPPING_CENTER when a previous form closed. The
            // fallback is the map's current center, serialized, so the first use keeps the
            // designer default.
            googleMap.CenterCoordinates = MFSerializer.Deserialize<Coordinates>(Utility.AppSettings.GetSetting<byte[]>("MAPPING_CENTER", MFSerializer.Serialize(googleMap.CenterCoordinates)));

            //override the center if any custom settings specified
            if (config.CenterLatitude.Length > 0 && config.CenterLongitude.Length > 0)
            {
                double latitude = -999, longitude = -999;

                try
                {
                    if (Utility.IsStep(config.CenterLatitude))
                        latitude = Convert.ToDouble(executeInfo.GetResultValue(Utility.ConvertStepName(config.CenterLatitude)).GetValueAsObject());
                    else
                        latitude = Convert.ToDouble(config.CenterLatitude);

                    if (Utility.IsStep(config.CenterLongitude))
                        longitude = Convert.ToDouble(executeInfo.GetResultValue(Utility.ConvertStepName(config.CenterLongitude)).GetValueAsObject());
                    else
                        longitude = Convert.ToDouble(config.CenterLongitude);

                    googleMap.CenterCoordinates = new Coordinates(latitude, longitude);
                }
                catch //center is same as what they have assigned.
                { }
            }

            googleMap.MapSize = config.MapSize;

            // Zoom falls back to the map's current zoom, 16 as set in InitializeComponent, when no
            // MAPPING_ZOOM has been saved.
            googleMap.Zoom = Utility.AppSettings.GetSetting<int>("MAPPING_ZOOM", googleMap.Zoom);

            GetColumnIndexes();

            // Adds the center command to the grid's own context menu. The handlers relabel it on
            // opening and center the map on the target marker when it is clicked.
            cmdCenterDevice = new ToolStripMenuItem("&Center on device", GoogleMap.CenterCrossHairs);
            cmdCenterDevice.Name = "cmdCenterDevice";
            gridMarkers.AddCustomContextMenuItem(cmdCenterDevice, true);

            colorPopup.ColorChanged += new MFColorPopup.ColorChangedHandler(colorPopup_ColorChanged);

            // Builds the static markers and currentUsers now, so the Load handler's first
            // RefreshMarkers can already filter devices by logged-in user.
            LoadCurrentMarkersFromSteps();
        }

        /// <summary>
        /// Looks up each configured column name in the device and static grid definitions and
        /// stores its zero-based position. A column that is null in the config or missing from the
        /// grid leaves its index at -1, and every reader checks for -1 before indexing a row.
        /// Example: a LatColumn that GetColumnIndex reports as 3 is stored as 2, the third element
        /// of the GetRowValues array.
        /// </summary>
        private void GetColumnIndexes()
        {
            if (config.DeviceMarkerSettings != null)
            {
                // The device step must hold a ResultGrid. Otherwise the cast throws, and the
                // exception propagates out of the constructor.
                ResultGrid rg = (ResultGrid)executeInfo.GetResultValue(config.DeviceMarkerSettings.GridStep).GetValueAsObject();

                GridDefinition gd = rg.GridDefinition;

                if (config.DeviceMarkerSettings.KeyColumn != null && gd.HasColumn(config.DeviceMarkerSettings.KeyColumn))
                    dkeyColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.KeyColumn) - 1;

                if (config.DeviceMarkerSettings.VisibleColumn != null && gd.HasColumn(config.DeviceMarkerSettings.VisibleColumn))
                    dvisibleColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.VisibleColumn) - 1;

                if (config.DeviceMarkerSettings.ColorColumn != null && gd.HasColumn(config.DeviceMarkerSettings.ColorColumn))
                    dcolorColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.ColorColumn) - 1;

                if (config.DeviceMarkerSettings.StyleColumn != null && gd.HasColumn(config.DeviceMarkerSettings.StyleColumn))
                    dstyleColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.StyleColumn) - 1;

                if (config.DeviceMarkerSettings.LatColumn != null && gd.HasColumn(config.DeviceMarkerSettings.LatColumn))
                    dlatColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.LatColumn) - 1;

                if (config.DeviceMarkerSettings.LongColumn != null && gd.HasColumn(config.DeviceMarkerSettings.LongColumn))
                    dlngColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.LongColumn) - 1;

                if (config.DeviceMarkerSettings.DescriptionColumn != null && gd.HasColumn(config.DeviceMarkerSettings.DescriptionColumn))
                    ddescColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.DescriptionColumn) - 1;

                if (config.DeviceMarkerSettings.ImageColumn != null && gd.HasColumn(config.DeviceMarkerSettings.ImageColumn))
                    dimageColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.ImageColumn) - 1;

                if (config.DeviceMarkerSettings.TextColumn != null && gd.HasColumn(config.DeviceMarkerSettings.TextColumn))
                    dnameColumnIndex = gd.GetColumnIndex(config.DeviceMarkerSettings.TextColumn) - 1;
            }

            if (config.StaticMarkerSettings != null)
            {
                // Same cast for the static marker step, with the same effect if it does not hold a
                // ResultGrid.
                ResultGrid rg = (ResultGrid)executeInfo.GetResultValue(config.StaticMarkerSettings.GridStep).GetValueAsObject();

                GridDefinition gd = rg.GridDefinition;

                if (config.StaticMarkerSettings.KeyColumn != null && gd.HasColumn(config.StaticMarkerSettings.KeyColumn))
                    skeyColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.KeyColumn) - 1;

                if (config.StaticMarkerSettings.VisibleColumn != null && gd.HasColumn(config.StaticMarkerSettings.VisibleColumn))
                    svisibleColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.VisibleColumn) - 1;

                if (config.StaticMarkerSettings.ColorColumn != null && gd.HasColumn(config.StaticMarkerSettings.ColorColumn))
                    scolorColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.ColorColumn) - 1;

                if (config.StaticMarkerSettings.StyleColumn != null && gd.HasColumn(config.StaticMarkerSettings.StyleColumn))
                    sstyleColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.StyleColumn) - 1;

                if (config.StaticMarkerSettings.LatColumn != null && gd.HasColumn(config.StaticMarkerSettings.LatColumn))
                    slatColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.LatColumn) - 1;

                if (config.StaticMarkerSettings.LongColumn != null && gd.HasColumn(config.StaticMarkerSettings.LongColumn))
                    slngColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.LongColumn) - 1;

                if (config.StaticMarkerSettings.DescriptionColumn != null && gd.HasColumn(config.StaticMarkerSettings.DescriptionColumn))
                    sdescColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.DescriptionColumn) - 1;

                if (config.StaticMarkerSettings.ImageColumn != null && gd.HasColumn(config.StaticMarkerSettings.ImageColumn))
                    simageColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.ImageColumn) - 1;

                if (config.StaticMarkerSettings.TextColumn != null && gd.HasColumn(config.StaticMarkerSettings.TextColumn))
                    snameColumnIndex = gd.GetColumnIndex(config.StaticMarkerSettings.TextColumn) - 1;
            }
        }

        /// <summary>
        /// Runs one full refresh on the UI thread. It stops auto refresh, optionally re-runs the
        /// reload step, pulls all statistics and rebuilds the markers, then reloads the map when
        /// ReloadMap is true. The Refresh Now button calls it with true and runAutoReload with
        /// false. Errors are shown in a message box, and the finally block restarts auto refresh
        /// unless the form was closed.
        /// </summary>
        private void RefreshNow(bool ReloadMap)
        {
            // Cleared only on the path that closes the form, so the finally block does not start a
            // new thread for a closed window.
            bool startAutoRefreshOnExit = true;

            try
            {
                // A call made while another refresh is in progress returns before doing any
                // refresh work.
                if (inRefresh)
                    return;

                inRefresh = true;

                toolbarRefreshNow.Enabled = false;
                UpdateStatus("Refreshing everything...");
                Cursor.Current = Cursors.WaitCursor;

                // Stops the background refresh so it does not touch stats or the markers while the
                // workflow runs and the markers are rebuilt.
                StopAutoRefresh();

                if (config.ReloadStep.Length > 0)
                {
                    // Writes the current marker visibility, color and style into the steps first.
                    // That way the reload step sees the edits, and LoadCurrentMarkersFromSteps
                    // reads them back afterwards.
                    SaveCurrentMarkersToSteps();

                    try
                    {
                        UpdateStatus("Running workflow...");
                        // Failures of the reload step are swallowed, and the refresh continues
                        // with the step data as it stands.
                        executeInfo.ExecuteFunction(config.ReloadStep);
                    }
                    catch //allow device to remain restricted if something goes wrong
                    { }

                    // A changed session ID after the step means the running session was replaced.
                    // Both threads are stopped and the form closes instead of reading the step
                    // data.
                    if (executeInfo.CurrentRunningAppSessionID != executeInfo.RunningAppSessionID)
                    {
                        //the device requested was destroyed.  close this form out
                        startAutoRefreshOnExit = false;
                        StopAutoRefresh();
                        StopAutoReload();
                        this.Close();
                        return;
                    }
                    else
                        LoadCurrentMarkersFromSteps();
                }

                // The full pull has to come before RefreshMarkers, which filters on the new stats
                // and on the currentUsers built just above.
                RefreshStatistics(true);
                RefreshMarkers();

                if (ReloadMap)
                {
                    //has to be done after we set all the device markers so that google takes into account the markers intended to be shown
                    UpdateStatus("Loading map...");
                    googleMap.RefreshMap();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("An error occurred while refreshing: " + e.Message, "TelleRa", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                if (startAutoRefreshOnExit)
                    StartAutoRefresh();

                UpdateStatus("");
                toolbarRefreshNow.Enabled = true;
                inRefresh = false;

                Cursor.Current = Cursors.Default;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Refreshes the google map icons to reflect the latest device data
        /// </summary>
        private void RefreshMarkers()
        {
            // Re-reads the map key from system settings and posts the license label update before
            // any markers change.
            VerifyMapLicensing();

            //see if any devices have new data
            if (stats != null)
            {
                Dictionary<string, DeviceStatistics> currentStats = new Dictionary<string, DeviceStatistics>();
                // A device is kept only when its statistics exist, its last status is not
                // SoftReset, GPS is Available, the fix is between 0 and GPSAge minutes old
                // measured against the current UTC time, and its LastUserID is in currentUsers.
                // Example: with GPSAge 30, a fix 29.6 minutes old rounds to 30 and is kept, while
                // one 31 minutes old is dropped. A fix dated ahead of now gives a negative age and
                // is dropped too.
                lock (stats) { foreach (DeviceStatistics ds in stats) if (ds != null
                                                                              && ds.LastStatus != DeviceStatus.SoftReset
                                                                              && ds.GPSState == GPSState.Available
                                                                              //ensure we don't go off in the future somehow
                                                                              && Convert.ToInt32((DateTime.Now.ToUniversalTime() - ds.LastGPSCapturedDate).TotalMinutes) >= 0
                                                                              //if too old, don't show it
                                                                              && Convert.ToInt32((DateTime.Now.ToUniversalTime() - ds.LastGPSCapturedDate).TotalMinutes) <= config.GPSAge
                                                                              //user not logged in, don't show it
                                                                              && ds.LastUserID != -1 && currentUsers.ContainsKey(ds.LastUserID))
                                                         currentStats.Add(ds.DeviceID, ds); }

                //delete any existing device markers that should not be displayed, or are no longer there
                lock (googleMap)
                {
                // Only device markers (non-null Tag) missing from the kept set are removed; static
                // markers have a null Tag and are never touched here. Removal waits until the scan
                // ends so the indexes used by GetMarker stay valid during the loop.
                List<string> markersToRemove = new List<string>();
                int googleMarkerCount = googleMap.MarkerCount;
                GoogleMapMarker marker = null;
                for (int x = 0; x < googleMarkerCount; x++)
                {
                    marker = googleMap.GetMarker(x);

                    if (marker.Tag != null && !currentStats.ContainsKey(marker.UniqueID))
                        markersToRemove.Add(marker.UniqueID);
                }

                foreach (string deviceID in markersToRemove)
                {
                    googleMap.RemoveMarker(deviceID);
                }

                // Each kept device gets a fresh marker from CreateMarker, which carries over
                // color, visibility and style from the existing marker when the user row leaves
                // them unset. UpdateMarkers then applies the whole list.
                List<GoogleMapMarker> markers = new List<GoogleMapMarker>();

                //now update all the current statistics
                lock (stats) { foreach (string deviceID in currentStats.Keys) markers.Add(CreateMarker(currentStats[deviceID])); }

                //update all markers...if any combination of device ID, lat, lng does not match, it'll get updated
                googleMap.UpdateMarkers(markers);
                }
            }

            //in case things changed
            googleMap.SetGoogleKey(googleKey, googleSecretKey);

            // The grid is rebuilt after every marker pass so its rows follow the map's marker
            // list.
            RefreshMarkersGrid();
        }

        /// <summary>
        /// Rebuilds the marker list as a Devices / Users group followed by a Static Markers group,
        /// keeping each group's expanded state across rebuilds. Each row has five cells, and only
        /// the first is filled: a UIGroupInfo for a group header, or a UIGroupedItem wrapping a
        /// marker. The drawing and click handlers read the marker from that first cell.
        /// </summary>
        private void RefreshMarkersGrid()
        {
            // When called off the UI thread, this posts RefreshMarkers, which ends by calling this
            // method again on the UI thread, and returns.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new GenericHandler(this.RefreshMarkers));
                return;
            }

            string deviceGroupName = "Devices / Users";
            string staticGroupName = "Static Markers";

            int devicesGroupRow = gridMarkers.FindGroupInfoRow(deviceGroupName);
            int staticGroupRow = gridMarkers.FindGroupInfoRow(staticGroupName);

            //default to expand
            bool devicesExpanded = true, staticsExpanded = true;

            // A group row found in the previous data keeps its Expanded flag, while a group not
            // yet present defaults to expanded.
            if (devicesGroupRow >= 0)
                devicesExpanded = ((UIGroupInfo)gridMarkers.GetRowDataAt(devicesGroupRow)[0]).Expanded;

            if (staticGroupRow >= 0)
                staticsExpanded = ((UIGroupInfo)gridMarkers.GetRowDataAt(staticGroupRow)[0]).Expanded;

            //add markers
            List<object[]> rows = new List<object[]>();
            List<object[]> devices = new List<object[]>();
            List<object[]> statics = new List<object[]>();

            // The devices list starts with a header only when device settings exist. Static
            // markers always get their header, even when there are no static rows.
            if (config.DeviceMarkerSettings != null)
                devices.Add(new object[] { new UIGroupInfo(deviceGroupName), null, null, null, null });

            statics.Add(new object[] { new UIGroupInfo(staticGroupName), null, null, null, null });

            lock (googleMap)
            {
                int markerCount = googleMap.MarkerCount;
                GoogleMapMarker marker = null;
                for (int x = 0; x < markerCount; x++)
                {
                    marker = googleMap.GetMarker(x);
                    // A null Tag marks a static marker; device markers carry the statistics array
                    // set by CreateMarker.
                    if (marker.Tag == null)
                        statics.Add(new object[] { new UIGroupedItem(staticGroupName, marker), null, null, null, null });
                    else
                        devices.Add(new object[] { new UIGroupedItem(deviceGroupName, marker), null, null, null, null });
                }

                // devices is empty only when there is neither a header nor any device marker. In
                // that case the group is left out and its expand call is skipped.
                if (devices.Count > 0)
                    rows.AddRange(devices);

                rows.AddRange(statics);
            }

            gridMarkers.ChangeData(rows);

            if (devices.Count > 0)
                gridMarkers.ExpandCollapseGroup(deviceGroupName, devicesExpanded);

            gridMarkers.ExpandCollapseGroup(staticGroupName, staticsExpanded);
        }

        /// <summary>
        /// Paints each cell of the marker list: column 1 holds the name, column 2 a visibility
        /// icon, column 3 a color swatch and column 4 the marker style. In header cells (Fixed),
        /// column 1 shows the column's display name and the other columns show an icon. Row 0 is
        /// the header, so Row - 1 is the index into the row data.
        /// </summary>
        private bool gridMarkers_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
        {
            InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, Grid.BackColor, Grid.FixedBackColorStart, Grid.FixedBackColorEnd);

            if (Fixed)
            {
                if (Col == 1)
                {
                    using (SolidBrush sb = new SolidBrush(Color.Black))
                    {
                        Graphics.DrawString(Grid.ColumnSetup[1].DisplayName, Grid.Font, sb, DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
                    }
                }
                else
                {
                    // VISIBLE is the default header icon; columns 3 and 4 switch to the color
                    // wheel and the large style icon.
                    Bitmap bm = mapIcons["VISIBLE"];
                    if (Col == 3)
                        bm = mapIcons["COLORWHEEL"];
                    else if (Col == 4)
                        bm = mapIcons["LARGE"];

                    Rectangle dr = DisplayRectangle;
                    // Inflate(-2, -2) shrinks the rectangle by 2 pixels on each side to leave a
                    // margin. CalculateZoomedRect then fits the bitmap's aspect ratio inside what
                    // remains.
                    dr.Inflate(-2, -2);

                    dr = UI.CalculateZoomedRect(dr, bm.Width, bm.Height, StringAlignment.Center, StringAlignment.Center, 1.0);

                    Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    Graphics.DrawImage(bm, dr, 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, GraphicCache.Attributes75Transparent);
                }
            }
            else
            {
                object o = Grid.GetRowDataAt(Row - 1)[0];
                GoogleMapMarker gmm = (GoogleMapMarker)((UIGroupedItem)o).CellValue;

                switch (Col)
                {
                    case 1:
                        using (SolidBrush sb = new SolidBrush(Color.Black))
                        {
                            if (gmm.Tag == null)
                                Graphics.DrawString(gmm.Text, Grid.Font, sb, DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
                            else
                            {
                                // For a device marker, element 0 of the Tag array is the
                                // DeviceStatistics set by CreateMarker.
                                DeviceStatistics ds = (DeviceStatistics)((object[])gmm.Tag)[0];

                                string deviceName = ds == null || ds.DeviceName == null ? "Device " + ds.DeviceID : ds.DeviceName;

                                // The status ball sits in a square as tall as the row at the left
                                // edge, and the text starts 4 pixels past it. Example: a
                                // 20-pixel-high cell gives a 16-pixel icon after Inflate(-2, -2),
                                // so the text begins 20 pixels in.
                                Rectangle iconBounds = new Rectangle(DisplayRectangle.Left, DisplayRectangle.Top, DisplayRectangle.Height, DisplayRectangle.Height);
                                iconBounds.Inflate(-2, -2);

                                Rectangle textBounds = new Rectangle(DisplayRectangle.Left + (iconBounds.Width + 4), DisplayRectangle.Top, DisplayRectangle.Width - (iconBounds.Width + 4), DisplayRectangle.Height);

                                // A device with a logged-in user shows the active ball and the
                                // marker text. Otherwise it shows the idle ball and the device
                                // name, or "Device " plus the ID when no name is set.
                                if (ds.UserLogin != null && ds.UserLogin.Length > 0)
                                {
                                    UI.DrawPictureZoomed(Graphics, GraphicCache.ImageBallActive, iconBounds, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                                    Graphics.DrawString(gmm.Text, Grid.Font, sb, textBounds, GraphicCache.LeftCenterSingleLineFormat);
                                }
                                else
                                {
                                    UI.DrawPictureZoomed(Graphics, GraphicCache.ImageBallIdle, iconBounds, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                                    Graphics.DrawString(deviceName, Grid.Font, sb, textBounds, GraphicCache.LeftCenterSingleLineFormat);
                                }
                            }
                        }
                        break;
                    case 2:
                        Rectangle r = DisplayRectangle;
                        r.Inflate(-2, -2);

                        if (gmm.Visible)
                            UI.DrawPictureZoomed(Graphics, mapIcons["VISIBLE"], r, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                        break;
                    case 3:
                        Rectangle r2 = DisplayRectangle;
                        r2.Inflate(-3, -3);

                        // The swatch is a square of row height minus 3, centered in the cell. The
                        // outline is drawn one pixel short in width and height so it stays inside
                        // the filled area.
                        Rectangle r3 = UI.CalculateZoomedRect(r2, Grid.DisplayRowHeight - 3, Grid.DisplayRowHeight - 3, StringAlignment.Center, StringAlignment.Center, 1.0);

                        using (SolidBrush sb = new SolidBrush(gmm.Color))
                            Graphics.FillRectangle(sb, r3);

                        Graphics.DrawRectangle(Pens.DimGray, r3.X, r3.Y, r3.Width - 1, r3.Height - 1);

                        break;
                    case 4:
                        {
                            Rectangle r4 = DisplayRectangle;
                            r4.Inflate(-2, -2);

                            Bitmap bm = null;
                            // DotOnly and any other style value use the DOT icon.
                            if (gmm.Style == GoogleMapMarker.MarkerStyle.SmallDescription)
                                bm = mapIcons["SMALL"];
                            else if (gmm.Style == GoogleMapMarker.MarkerStyle.LargeDescription)
                                bm = mapIcons["LARGE"];
                            else
                                bm = mapIcons["DOT"];

                            if (bm != null)
                                UI.DrawPictureZoomed(Graphics, bm, r4, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                        }
                        break;
                }
            }

            InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, true, false, Grid.GridLineColor, Grid.GridLineFixedColor);

            return true;
        }

        /// <summary>
        /// A click on a data row in columns 2 to 4 edits that row's marker directly: column 2
        /// toggles visibility, column 3 opens the color popup at the cell's lower right corner, and
        /// column 4 cycles the style DotOnly, SmallDescription, LargeDescription and back to
        /// DotOnly. A click on a group header row does nothing, because its first cell is not a
        /// UIGroupedItem. A click on the column 2 header sets every marker's visibility at once.
        /// </summary>
        private void gridMarkers_GridCellClicked(InfoGrid Grid, int Row, int Col, ref bool Cancel)
        {
            if (Row > 0 && Col > 1)
            {
                object o = Grid.GetRowDataAt(Row - 1)[0];

                if (o is UIGroupedItem)
                {
                    GoogleMapMarker gmm = (GoogleMapMarker)((UIGroupedItem)o).CellValue;

                    switch (Col)
                    {
                        case 2:
                            gmm.Visible = !gmm.Visible;
                            break;
                        case 3:
                            Rectangle colorRect = Grid.GetCellRectOnScreen(Row, Col);
                            // The marker is passed as the popup's target object, and
                            // colorPopup_ColorChanged receives it back to apply the chosen color.
                            colorPopup.ShowColorChooserDropDown(Grid, new Point(colorRect.Right, colorRect.Bottom), gmm.Color, gmm, false, false);
                            break;
                        case 4:
                            switch (gmm.Style)
                            {
                                case GoogleMapMarker.MarkerStyle.DotOnly:
                                    gmm.Style = GoogleMapMarker.MarkerStyle.SmallDescription;
                                    break;
                                case GoogleMapMarker.MarkerStyle.SmallDescription:
                                    gmm.Style = GoogleMapMarker.MarkerStyle.LargeDescription;
                                    break;
                                default:
                                    gmm.Style = GoogleMapMarker.MarkerStyle.DotOnly;
                                    break;
                            }
                            break;
                    }

                    gridMarkers.InvalidateRow(Row, true);
                }
            }
            else if (Row == 0 && Col == 2)
            {
                // The grid's Tag remembers the last state set from the header. With nothing stored
                // yet it counts as visible, so the first header click hides every listed marker.
                bool visible = true;

                if (Grid.Tag is bool)
                    visible = (bool)Grid.Tag;

                visible = !visible;
                Grid.Tag = visible;

                lock (googleMap)
                {
                    try
                    {
                        // Every UIGroupedItem row's marker gets the same visibility. Any exception
                        // during the pass is swallowed, and the grid repaints either way.
                        for (int x = Grid.TotalRows, y = 0; y < x; y++)
                        {
                            object o = Grid.GetRowDataAt(y)[0];
                            if (o is UIGroupedItem)
                                ((GoogleMapMarker)((UIGroupedItem)o).CellValue).Visible = visible;
                        }
                    }
                    catch { }

                    Grid.Invalidate();
                }
            }
        }

        /// <summary>
        /// Applies the chosen color to the marker and repaints only its row; targets that are not
        /// markers are ignored.
        /// </summary>
        private void colorPopup_ColorChanged(object TargetObject, Color NewColor)
        {
            if (TargetObject is GoogleMapMarker)
            {
                ((GoogleMapMarker)TargetObject).Color = NewColor;
                InvalidateMarkerRow((GoogleMapMarker)TargetObject);
            }
        }

        /// <summary>
        /// Finds the marker's row by reference or by UniqueID, since CreateMarker builds a new
        /// object for the same device on each pass. Data index y is grid row y + 1 because row 0 is
        /// the header.
        /// </summary>
        private void InvalidateMarkerRow(GoogleMapMarker Marker)
        {
            lock (googleMap)
            {
                for (int x = gridMarkers.TotalRows, y = 0; y < x; y++)
                {
                    object o = gridMarkers.GetRowDataAt(y)[0];

                    if (o is UIGroupedItem)
                    {
                        GoogleMapMarker c = (GoogleMapMarker)((UIGroupedItem)o).CellValue;
                        if (c == Marker || c.UniqueID == Marker.UniqueID)
                        {
                            gridMarkers.InvalidateRow(y + 1, true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first row whose first cell matches the marker by reference or by UniqueID.
        /// </summary>
        private void SelectMarkerRow(GoogleMapMarker Marker)
        {
            lock (googleMap)
            {
                for (int x = gridMarkers.TotalRows, y = 0; y < x; y++)
                {
                    GoogleMapMarker c = (GoogleMapMarker)gridMarkers.GetRowDataAt(y)[0];
                    if (c == Marker || c.UniqueID == Marker.UniqueID)
                    {
                        gridMarkers.CurrentRow = y;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a google map marker from statistics sent back from the device monitor
        /// </summary>
        /// <param name="Statistics"></param>
        /// <returns></returns>
        private GoogleMapMarker CreateMarker(DeviceStatistics Statistics)
        {
            // The defaults are the device name as the title, a description template, red, visible
            // and SmallDescription. When currentUsers has no row for the device's LastUserID, the
            // title gets a Not Logged In line and the defaults stand.
            string markerName = Statistics.DeviceName;
            string markerDescription = "Device Name: [DEVICENAME]\r\nDevice Info: [DEVICEOEMINFO]\r\n[AGE]";
            Image img = null;
            Color markerColor = Color.Red;
            bool markerVisibility = true;
            GoogleMapMarker.MarkerStyle markerStyle = GoogleMapMarker.MarkerStyle.SmallDescription;

            object[] userData = null;
            if (currentUsers.ContainsKey(Statistics.LastUserID))
                userData = currentUsers[Statistics.LastUserID];

            if (userData == null)
                markerName += "\r\n(Not Logged In)";
            else
            {
                //see if they sent back marker changes or override any current settings
                if (dnameColumnIndex > -1)
                    markerName = userData[dnameColumnIndex] == null || userData[dnameColumnIndex].ToString().Length == 0 ? "(No Name)" : userData[dnameColumnIndex].ToString();

                // A user row's name column replaces the title, with "(No Name)" when it is blank.
                // A blank description column keeps the template.
                if (ddescColumnIndex > -1)
                    markerDescription = userData[ddescColumnIndex] == null || userData[ddescColumnIndex].ToString().Length == 0 ? markerDescription : userData[ddescColumnIndex].ToString();

                // The marker already on the map for this device, if there is one, supplies color,
                // visibility and style when the user row leaves those columns null or unmapped.
                GoogleMapMarker current = googleMap.GetMarker(Statistics.DeviceID);

                try
                {
                    // Each override has its own try block, so a bad value, such as a color string
                    // ColorTranslator cannot parse, leaves only that one property at its default.
                    if (dcolorColumnIndex > -1 && userData[dcolorColumnIndex] != null)
                        markerColor = ColorTranslator.FromHtml(userData[dcolorColumnIndex].ToString());
                    else if (current != null)
                        markerColor = current.Color;
                }
                catch { }

                try
                {
                    if (dvisibleColumnIndex > -1 && userData[dvisibleColumnIndex] != null)
                        markerVisibility = Convert.ToBoolean(userData[dvisibleColumnIndex]);
                    else if (current != null)
                        markerVisibility = current.Visible;
                }
                catch { }

                // The style value is converted through a byte and cast to MarkerStyle, so a value
                // outside 0 to 255 throws and keeps the earlier style.
                try
                {
                    if (dstyleColumnIndex > -1 && userData[dstyleColumnIndex] != null)
                        markerStyle = (GoogleMapMarker.MarkerStyle)Convert.ToByte(userData[dstyleColumnIndex]);
                    else if (current != null)
                        markerStyle = current.Style;
                }
                catch { }

                try
                {
                    // An image is taken only from a blob result that reports a picture type;
                    // anything else leaves the marker without an image.
                    if (dimageColumnIndex > -1 && userData[dimageColumnIndex] is ResultBlobValue && ((ResultBlobValue)userData[dimageColumnIndex]).IsPictureType)
                        img = ((ResultBlobValue)userData[dimageColumnIndex]).GetAsBitmap();
                }
                catch { }
            }

            Coordinates c = new Coordinates(Statistics.Latitude, Statistics.Longitude);
            GoogleMapMarker ret = new GoogleMapMarker(Statistics.DeviceID, c, markerName, markerColor);

            // The placeholders are filled from the statistics, and the age line appears only when
            // the age is over one minute. Example: AgeInMinutes 5 gives "Last Monitored: 5 mins
            // ago" on a new line, while 1 gives nothing. A custom description without placeholders
            // passes through unchanged.
            ret.Description = markerDescription.Replace("[DEVICENAME]", Statistics.DeviceName).Replace("[DEVICEOEMINFO]", Statistics.OEMInfo).Replace("[AGE]", Statistics.AgeInMinutes > 1 ? "\r\nLast Monitored: " + Statistics.AgeInMinutes + " mins ago" : "");
            ret.Image = img;
            ret.Visible = markerVisibility;
            ret.Style = markerStyle;
            // The Tag pairs the statistics with the user row. A non-null Tag is how the rest of
            // the form tells device markers from static ones.
            ret.Tag = new object[] { Statistics, userData };

            return ret;
        }

        /// <summary>
        /// The combo index is cast straight to GoogleMapTypes, so the item order Roadmap,
        /// Satellite, Terrain, Satellite+Road has to follow the enum's values.
        /// </summary>
        private void cmbMapType_SelectedIndexChanged(object sender, EventArgs e)
        {
            googleMap.MapType = (GoogleMap.GoogleMapTypes)cmbMapType.SelectedIndex;
        }

        /// <summary>
        /// Verifies whether the map is usable or not
        /// </summary>
        private void VerifyMapLicensing()
        {
            // Re-reads the key and secret from system settings, replacing a key the constructor
            // took from the config. A GoogleMapKeyGetterException clears both and is handed on to
            // ShowMapLicenseErrors. The label update is posted with BeginInvoke because
            // RefreshMarkers also runs on the auto refresh thread.
            GoogleMapKeyGetterException exception = null;

            try
            {
                googleKey = executeInfo.GetSystemSetting<string>("GOOGLE_MAPS_KEY", "");
                googleSecretKey = executeInfo.GetSystemSetting<string>("GOOGLE_MAPS_SIGNING_SECRET", "");
            }
            catch (GoogleMapKeyGetterException e)
            {
                googleKey = "";
                googleSecretKey = "";

                exception = e;
            }

            this.BeginInvoke(new GenericHandler<GoogleMapKeyGetterException>(ShowMapLicenseErrors), new object[] { exception } );
        }

        /// <summary>
        /// THREAD UNSAFE - DO NOT CALL DIRECTLY
        /// </summary>
        /// <param name="GoogleError"></param>
        private void ShowMapLicenseErrors(GoogleMapKeyGetterException GoogleError)
        {
            // A null error hides all three license labels. Otherwise only the matching label is
            // shown (MaxedOut, NotLicensed, or the general GPS error for any other type), and the
            // others keep their current visibility.
            if (GoogleError == null)
            {
                lblMaxedOut.Visible = false;
                lblNoGPSLicense.Visible = false;
                lblGPSError.Visible = false;
            }
            else if (GoogleError.ErrorType == GoogleKeyGetterErrorType.MaxedOut)
                lblMaxedOut.Visible = true;
            
            else if (GoogleError.ErrorType == GoogleKeyGetterErrorType.NotLicensed)
                lblNoGPSLicense.Visible = true;

            else
                lblGPSError.Visible = true;
        }

        #endregion

        #region Status Methods

        /// <summary>
        /// Marshals to the UI thread with BeginInvoke when needed. Refresh repaints the label
        /// immediately, so the text shows even while the UI thread is busy inside RefreshNow.
        /// </summary>
        private void UpdateStatus(string Status)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new GenericHandler<string>(this.UpdateStatus), new object[] { Status });
                return;
            }

            lblStatus.Text = Status;
            lblStatus.Refresh();
        }

        /// <summary>
        /// Reached only through BeginInvoke from RefreshStatistics, which can run on the auto
        /// refresh thread.
        /// </summary>
        private void ShowServerWarning(bool Show)
        {
            lblServerNotResponding.Visible = Show;
        }

        /// <summary>
        /// Sends a serialized GetStatisticsRequest for statistics after AfterDate to the device
        /// monitor and parses the reply. Any exception, including a failed request, becomes null,
        /// which callers treat as the server not responding.
        /// </summary>
        private List<DeviceStatistics> GetStatisticsFromServer(DateTime AfterDate)
        {
            try
            {
                GetStatisticsRequest request = new GetStatisticsRequest(null, AfterDate, true);
                byte[] unprocessedStats = (byte[])executeInfo.ClientMonitorRequest(DeviceMonitor.DeviceMonitorCommMessages.REQUEST_STATISTICS, MFSerializer.Serialize(request), 60);
                return GetStatisticsRequest.CreateReplySet(unprocessedStats, true);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps stats current and returns what changed: the whole list after a full pull, the
        /// changed entries after an incremental one, or null when device markers are off or the
        /// server fails. A full pull happens when requested, or when there is no list or no date
        /// yet. The status text appears only for incremental pulls and is cleared in every case.
        /// </summary>
        private List<DeviceStatistics> RefreshStatistics(bool PullEverything)
        {
            if (config.DeviceMarkerSettings == null)
                return null;

            List<DeviceStatistics> additions = null;

            try
            {
                if (PullEverything == false)
                    UpdateStatus("Retrieving current device information from server...");

                if (PullEverything || stats == null || lastStatsDate == Utility.NullDate)
                {
                    //grab everything
                    lastStatsDate = Utility.NullDate;

                    List<DeviceStatistics> freshStats = GetStatisticsFromServer(Utility.NullDate);

                    // A failed pull shows the server warning and leaves stats and lastStatsDate
                    // unchanged; the next success hides the warning again.
                    if (freshStats == null)
                    {
                        this.BeginInvoke(new GenericHandler<bool>(ShowServerWarning), new object[] { true });
                        return null;
                    }
                    else if (lblServerNotResponding.Visible)
                        this.BeginInvoke(new GenericHandler<bool>(ShowServerWarning), new object[] { false });

                    // lastStatsDate becomes the newest LastUpdate in the reply, so the next
                    // incremental request starts from there. Example: entries updated at times t1
                    // and t2, with t1 before t2, leave lastStatsDate at t2.
                    foreach (DeviceStatistics ds in freshStats)
                    {
                        if (ds.LastUpdate > lastStatsDate)
                            lastStatsDate = ds.LastUpdate;
                    }

                    stats = freshStats;
                    //everything returned already up to date
                    return stats;
                }
                else
                {
                    //grab only the latest updates
                    additions = GetStatisticsFromServer(lastStatsDate);

                    if (additions == null)
                    {
                        this.BeginInvoke(new GenericHandler<bool>(ShowServerWarning), new object[] { true });
                        return null;
                    }
                    else if (lblServerNotResponding.Visible)
                        this.BeginInvoke(new GenericHandler<bool>(ShowServerWarning), new object[] { false });

                    //if we got things, modify the existing stats object
                    if (additions.Count > 0)
                    {
                        //replace each known device's entry
                        foreach (DeviceStatistics d in additions)
                        {
                            // Each addition replaces the entry with the same DeviceID under the
                            // stats lock. A device not already in stats is not added, so it
                            // appears only after the next full pull.
                            lock (stats) { int count = stats.Count; for (int x = 0; x < count; x++) if (stats[x].DeviceID == d.DeviceID) { stats[x] = d; break; } }

                            if (d.LastUpdate > lastStatsDate)
                                lastStatsDate = d.LastUpdate;
                        }
                    }

                    // An empty list means nothing changed, and runAutoRefresh skips the marker
                    // pass in that case.
                    return additions;
                }
            }
            finally
            {
                UpdateStatus("");
            }
        }

        #endregion

        #region AutoRefresh Methods

        /// <summary>
        /// Starts a low-priority background thread running runAutoRefresh, unless the form is
        /// disposed or a live thread already exists.
        /// </summary>
        private void StartAutoRefresh()
        {
            if (this.IsDisposed)
                return;

            if (autoRefreshThread != null && autoRefreshThread.IsAlive)
                return;

            autoRefreshThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.runAutoRefresh));
            autoRefreshThread.Name = "AutoRefresh Thread";
            autoRefreshThread.Priority = System.Threading.ThreadPriority.Lowest;
            autoRefreshThread.IsBackground = true;

            autoRefreshThread.Start();
        }

        /// <summary>
        /// Aborts the thread, ignoring any exception, and clears the field so StartAutoRefresh can
        /// create a new one.
        /// </summary>
        private void StopAutoRefresh()
        {
            try
            {
                if (autoRefreshThread != null)
                    autoRefreshThread.Abort();
            }
            catch { }
            finally
            {
                autoRefreshThread = null;
            }
        }

        /// <summary>
        /// The first wait is half a second, and later waits are RefreshRate seconds. Example:
        /// RefreshRate 15 gives 500 ms, then 15000 ms between polls. Each poll asks only for
        /// changes and rebuilds the markers when some arrive. The loop ends once the form is
        /// disposed, and every other exception is swallowed.
        /// </summary>
        private void runAutoRefresh()
        {
            //show the map for a few seconds before we do anything intense
            int timeout = 1000 / 2;

            while (true)
            {
                System.Threading.Thread.Sleep(timeout);

                //all calls after the first one wait for the refresh rate setting
                if (timeout < 1000)
                    timeout = config.RefreshRate * 1000;

                if (this.IsDisposed)
                    return;

                try
                {
                    List<DeviceStatistics> additions = RefreshStatistics(false);

                    if (additions == null || additions.Count == 0)
                        continue;

                    this.RefreshMarkers();
                }
                catch
                {
                    //this can't blow up anywhere or we're dead
                }
            }
        }

        #endregion

        #region AutoReload Methods

        /// <summary>
        /// Starts a low-priority background thread running runAutoReload, unless the form is
        /// disposed or a live thread already exists.
        /// </summary>
        private void StartAutoReload()
        {
            if (this.IsDisposed)
                return;

            if (autoReloadThread != null && autoReloadThread.IsAlive)
                return;

            autoReloadThread = new System.Threading.Thread(new System.Threading.ThreadStart(runAutoReload));
            autoReloadThread.Name = "Auto Reload Thread";
            autoReloadThread.Priority = System.Threading.ThreadPriority.Lowest;
            autoReloadThread.IsBackground = true;

            autoReloadThread.Start();
        }

        /// <summary>
        /// Aborts the reload thread, ignoring any exception, and clears the field.
        /// </summary>
        private void StopAutoReload()
        {
            try
            {
                if (autoReloadThread != null)
                    autoReloadThread.Abort();
            }
            catch { }
            finally
            {
                autoReloadThread = null;
            }
        }

        /// <summary>
        /// Every ReloadRate seconds, runs RefreshNow(false) on the UI thread through Invoke, which
        /// blocks this thread until the refresh finishes. A cycle is skipped while a refresh is in
        /// progress.
        /// </summary>
        private void runAutoReload()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(config.ReloadRate * 1000);

                if (this.IsDisposed)
                    return;

                if (!inRefresh)
                {
                    try
                    {
                        this.Invoke(new GenericHandler<bool>(RefreshNow), new object[] { false });
                    }
                    catch
                    { }
                }
            }
        }

        #endregion

        #region Form Methods

        /// <summary>
        /// Restores the window layout, pulls all statistics and fills the grid with the static
        /// markers loaded in the constructor. It then shows the form and pumps messages with
        /// DoEvents so the window paints before the first marker pass. Auto refresh is started, and
        /// auto reload only when a reload step is configured.
        /// </summary>
        private void frmGPSTracking_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            //let them restore the window size and location if desired
            TelleRa.DotNet.UserInterface.FormUI.RetrieveFormSettings(executeInfo.UserLogin, this);

            RefreshStatistics(true);
            RefreshMarkersGrid();

            this.Visible = true;

            Application.DoEvents();

            //refresh works last
            RefreshMarkers();

            StartAutoRefresh();

            if (config.ReloadStep.Length > 0)
                StartAutoReload();

            Cursor.Current = Cursors.Default;
        }

        private void toolbarClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void toolbarRefreshNow_Click(object sender, EventArgs e)
        {
            RefreshNow(true);
        }

        /// <summary>
        /// Stops both threads first so neither works against closing controls. It then saves the
        /// map type, center and zoom for the next form, writes marker edits back to the steps and
        /// stores the window layout.
        /// </summary>
        private void frmGPSTracking_FormClosed(object sender, FormClosedEventArgs e)
        {
            StopAutoReload();
            StopAutoRefresh();

            Utility.AppSettings.SetSetting("MAPPING_MAPTYPE", cmbMapType.SelectedIndex);
            Utility.AppSettings.SetSetting("MAPPING_CENTER", MFSerializer.Serialize(googleMap.CenterCoordinates));
            Utility.AppSettings.SetSetting("MAPPING_ZOOM", googleMap.Zoom);

            SaveCurrentMarkersToSteps();

            //save them as saved the way they are - want it to be exact
            FormUI.SaveFormSettings(executeInfo.UserLogin, this);
        }

        /// <summary>
        /// Writes each marker's visibility, color and style back into the grid steps, and device
        /// rows also get the marker's latitude and longitude. Static markers are matched to rows by
        /// the key column, and device markers by the statistics' LastUserID against the device key
        /// column; a marker with no matching row is skipped. Visibility is stored as an Integer
        /// result, color as an HTML color string and style as its numeric value.
        /// </summary>
        private void SaveCurrentMarkersToSteps()
        {
            //save the static maps (create new entries for ones that don't already have a key)
            Dictionary<string, object[]> currentStaticEntries = null;
            Dictionary<string, int> currentStaticRows = null;
            ResultGrid grid = null;

            if (config.StaticMarkerSettings != null && skeyColumnIndex > -1)
            {
                grid = (ResultGrid)executeInfo.GetResultValue(config.StaticMarkerSettings.GridStep).GetValueAsObject();

                currentStaticEntries = new Dictionary<string, object[]>();
                currentStaticRows = new Dictionary<string, int>();

                // Rows are one-based. Only rows whose key is a non-empty string are indexed, and
                // for a repeated key the first row wins.
                for (int x = 1; x <= grid.Count; x++)
                {
                    object[] values = grid.GetRowValues(x);

                    if (values[skeyColumnIndex] is string && values[skeyColumnIndex].ToString().Length > 0 && !currentStaticEntries.ContainsKey(values[skeyColumnIndex].ToString()))
                    {
                        currentStaticEntries.Add(values[skeyColumnIndex].ToString(), values);
                        currentStaticRows.Add(values[skeyColumnIndex].ToString(), x);
                    }
                }
            }

            Dictionary<long, int> deviceMarkerLinkedRows = new Dictionary<long, int>();

            //save the device markers (to add the marker properties only...nothing else can be changed)
            ResultGrid devices = null;
            if (config.DeviceMarkerSettings != null && config.DeviceMarkerSettings.GridStep.Length > 0)
            {
                devices = (ResultGrid)executeInfo.GetResultValue(config.DeviceMarkerSettings.GridStep).GetValueAsObject();
                if (dkeyColumnIndex > -1)
                {
                    int count = devices.Count;
                    // Maps each user ID to its one-based row number. A key that fails to convert,
                    // or a repeated one, throws and ends the loop, so only the rows read before it
                    // stay mapped.
                    try { for (int rowIndex = 1; rowIndex <= count; rowIndex++) deviceMarkerLinkedRows.Add(Convert.ToInt64(devices.GetRowValue(rowIndex, dkeyColumnIndex + 1).GetValueAsObject()), rowIndex); } catch { }
                }
            }

            // Markers are read by index, and each marker's writes have their own try block, so one
            // failing marker does not stop the rest.
            for (int x = 0; x < googleMap.MarkerCount; x++)
            {
                GoogleMapMarker gmm = googleMap.GetMarker(x);

                try
                {
                    if (gmm.Tag == null)
                    {
                        if (currentStaticEntries != null && currentStaticEntries.ContainsKey(gmm.UniqueID))
                        {
                            object[] values = currentStaticEntries[gmm.UniqueID];
                            int rowIndex = currentStaticRows[gmm.UniqueID];

                            if (svisibleColumnIndex > -1)
                                grid.SetRowValue(rowIndex, svisibleColumnIndex + 1, new ResultValue(gmm.Visible, ResultType.Integer));
                            
                            if (scolorColumnIndex > -1)
                                grid.SetRowValue(rowIndex, scolorColumnIndex + 1, new ResultValue(ColorTranslator.ToHtml(gmm.Color), ResultType.String));
                            
                            if (sstyleColumnIndex > -1)
                                grid.SetRowValue(rowIndex, sstyleColumnIndex + 1, new ResultValue(Convert.ToInt32(gmm.Style), ResultType.Integer));
                        }
                    }
                    else if (config.DeviceMarkerSettings != null)
                    {
                        DeviceStatistics ds = (DeviceStatistics)((object[])gmm.Tag)[0];

                        int rowIndex = -1;
                        if (deviceMarkerLinkedRows.ContainsKey(ds.LastUserID))
                            rowIndex = deviceMarkerLinkedRows[ds.LastUserID];
                        
                        if (rowIndex > -1 && dvisibleColumnIndex > -1)
                            devices.SetRowValue(rowIndex, dvisibleColumnIndex + 1, new ResultValue(gmm.Visible, ResultType.Integer));
                        
                        if (rowIndex > -1 && dcolorColumnIndex > -1)
                            devices.SetRowValue(rowIndex, dcolorColumnIndex + 1, new ResultValue(ColorTranslator.ToHtml(gmm.Color), ResultType.String));
                        
                        if (rowIndex > -1 && dstyleColumnIndex > -1)
                            devices.SetRowValue(rowIndex, dstyleColumnIndex + 1, new ResultValue(Convert.ToInt32(gmm.Style), ResultType.Integer));

                        if (rowIndex > -1 && dlatColumnIndex > -1)
                            devices.SetRowValue(rowIndex, dlatColumnIndex + 1, new ResultValue(gmm.Coordinates.Latitude, ResultType.Double));

                        if (rowIndex > -1 && dlngColumnIndex > -1)
                            devices.SetRowValue(rowIndex, dlngColumnIndex + 1, new ResultValue(gmm.Coordinates.Longitude, ResultType.Double));
                    }
                }
                catch { }
            }

            // The grids are stored back as MultiValueGrid results so later steps and
            // LoadCurrentMarkersFromSteps see the edits.
            if (grid != null)
                executeInfo.SetResultValue(config.StaticMarkerSettings.GridStep, new ResultValue(grid, ResultType.MultiValueGrid));

            if (devices != null)
                executeInfo.SetResultValue(config.DeviceMarkerSettings.GridStep, new ResultValue(devices, ResultType.MultiValueGrid));
        }

        /// <summary>
        /// Reads marker data from the steps in two passes. The static pass runs only when both
        /// coordinate columns exist; it builds a marker for each row whose latitude and longitude
        /// are doubles and hands the list to UpdateMarkers. The device pass rebuilds currentUsers
        /// from the device grid and applies each user row's color, visibility and style to the
        /// marker of the device that user last used.
        /// </summary>
        private void LoadCurrentMarkersFromSteps()
        {
            if (config.StaticMarkerSettings != null && slatColumnIndex != -1 && slngColumnIndex != -1)
            {
                List<GoogleMapMarker> markers = new List<GoogleMapMarker>();

                ResultGrid grid = (ResultGrid)executeInfo.GetResultValue(config.StaticMarkerSettings.GridStep).GetValueAsObject();

                GridDefinition gd = grid.GridDefinition;

                bool gridChanged = false;

                // The section is entered only with both coordinate columns, so this return is
                // not reached and the device section below still runs.
                if (slatColumnIndex == -1 || slngColumnIndex == -1)
                    return;

                for (int x = 1; x <= grid.Count; x++)
                {
                    object[] values = grid.GetRowValues(x);

                    string key = "";
                    // -99999 marks a coordinate that was not read. A row keeps it unless both
                    // cells already hold doubles, and such a row gets no marker.
                    double lat = -99999, lng = -99999;
                    Color color = Color.Red;
                    string name = "(No Name)";
                    string desc = "";
                    bool visible = true;
                    GoogleMapMarker.MarkerStyle style = GoogleMapMarker.MarkerStyle.SmallDescription;
                    Image img = null;

                    // A row without a key gets a new GUID so its marker has a UniqueID. When a key
                    // column exists, the GUID is written into the row so it stays the same on
                    // later loads, and the grid is saved back after the loop.
                    if (skeyColumnIndex > -1 && values[skeyColumnIndex] != null && values[skeyColumnIndex].ToString().Length > 0)
                        key = values[skeyColumnIndex].ToString();
                    else
                    {
                        key = Guid.NewGuid().ToString();

                        if (skeyColumnIndex > -1)
                        {
                            grid.SetRowValue(x, skeyColumnIndex + 1, new ResultValue(key, ResultType.String));
                            gridChanged = true;
                        }
                    }

                    try
                    {
                        if (values[slatColumnIndex] is double && values[slngColumnIndex] is double)
                        {
                            lat = Convert.ToDouble(values[slatColumnIndex]);
                            lng = Convert.ToDouble(values[slngColumnIndex]);
                        }
                    }
                    catch { }

                    if (lat != -99999 && lng != -99999)
                    {
                        try
                        {
                            // An unparsable color string keeps the default red.
                            if (scolorColumnIndex > -1 && values[scolorColumnIndex] != null)
                                color = ColorTranslator.FromHtml(values[scolorColumnIndex].ToString());
                        }
                        catch { }

                        if (snameColumnIndex > -1 && values[snameColumnIndex] != null)
                            name = values[snameColumnIndex].ToString();

                        if (sdescColumnIndex > -1 && values[sdescColumnIndex] != null)
                            desc = values[sdescColumnIndex].ToString();

                        // Visibility goes through Convert.ToBoolean and style through a byte cast;
                        // a value that fails keeps the default of visible or SmallDescription.
                        if (svisibleColumnIndex > -1)
                        {
                            try
                            {
                                visible = Convert.ToBoolean(values[svisibleColumnIndex]);
                            }
                            catch { }
                        }

                        if (sstyleColumnIndex > -1)
                        {
                            try
                            {
                                style = (GoogleMapMarker.MarkerStyle)Convert.ToByte(values[sstyleColumnIndex]);
                            }
                            catch { }
                        }

                        if (simageColumnIndex > -1 && values[simageColumnIndex] is ResultBlobValue && ((ResultBlobValue)values[simageColumnIndex]).IsPictureType)
                        {
                            try
                            {
                                img = ((ResultBlobValue)values[simageColumnIndex]).GetAsBitmap();
                            }
                            catch { }
                        }
                        
                        GoogleMapMarker gmm = new GoogleMapMarker(key, new Coordinates(lat, lng), name, color);
                        gmm.Description= desc;
                        gmm.Image = img;
                        gmm.Style = style;
                        gmm.Visible = visible;

                        markers.Add(gmm);
                    }
                }

                googleMap.UpdateMarkers(markers);

                if (gridChanged)
                    executeInfo.SetResultValue(config.StaticMarkerSettings.GridStep, new ResultValue(grid, ResultType.MultiValueGrid));
            }

            if (config.DeviceMarkerSettings != null && dkeyColumnIndex > -1)
            {
                //create a list of device IDs for matching users up to their data
                Dictionary<long, string> usersToDeviceIDs = new Dictionary<long, string>();
                // stats is null when this runs from the constructor, so this map stays empty and
                // no marker is adjusted then. For a user seen on several devices, the first device
                // in stats wins.
                if (stats != null) foreach (DeviceStatistics d in stats)
                {
                    if (d.LastUserID > -1 && !usersToDeviceIDs.ContainsKey(d.LastUserID))
                        usersToDeviceIDs.Add(d.LastUserID, d.DeviceID);
                }

                currentUsers = new Dictionary<long, object[]>();

                ResultGrid grid = (ResultGrid)executeInfo.GetResultValue(config.DeviceMarkerSettings.GridStep).GetValueAsObject();

                for (int x = 1; x <= grid.Count; x++)
                {
                    object[] values = grid.GetRowValues(x);

                    object userIDO = values[dkeyColumnIndex];

                    if (userIDO != null)
                    {
                        try
                        {
                            long userID = Convert.ToInt64(userIDO);
                            // A key that fails to convert, or a user ID already seen, throws here
                            // and the whole row is skipped, so the first row for each user is the
                            // one kept.
                            currentUsers.Add(userID, values);

                            string deviceID = null;
                            if (usersToDeviceIDs.ContainsKey(userID))
                                deviceID = usersToDeviceIDs[userID];

                            GoogleMapMarker gmm = null;
                            if (deviceID != null)
                                gmm = googleMap.GetMarker(deviceID);

                            // Only a device marker already on the map is adjusted; markers created
                            // later get these values through CreateMarker.
                            if (gmm != null && gmm.Tag != null)
                            {
                                if (dcolorColumnIndex > -1 && values[dcolorColumnIndex] != null)
                                {
                                    try
                                    {
                                        gmm.Color = ColorTranslator.FromHtml(values[dcolorColumnIndex].ToString());
                                    }
                                    catch { }
                                }

                                if (dvisibleColumnIndex > -1 && values[dvisibleColumnIndex] != null)
                                {
                                    try { gmm.Visible = Convert.ToBoolean(values[dvisibleColumnIndex]); }
                                    catch { }
                                }

                                if (dstyleColumnIndex > -1 && values[dstyleColumnIndex] != null)
                                {
                                    try { gmm.Style = (GoogleMapMarker.MarkerStyle)Convert.ToByte(values[dstyleColumnIndex]); }
                                    catch { }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Centers the map on the marker stored in markerMenu.Tag, and does nothing when the tag
        /// holds anything else.
        /// </summary>
        private void cmdCenterMarker_Click(object sender, EventArgs e)
        {
            if (markerMenu.Tag is GoogleMapMarker)
            {
                googleMap.CenterCoordinates = ((GoogleMapMarker)markerMenu.Tag).Coordinates;
            }
        }

        /// <summary>
        /// Centers the map on the marker under the grid's context menu.
        /// </summary>
        private void gridMarkers_CustomContextMenuClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            object targetItem = gridMarkers.TargetItem;

            if (targetItem is GoogleMapMarker)
            {
                GoogleMapMarker gmm = (GoogleMapMarker)targetItem;

                //center on - custom command
                if (gmm == null)
                    return;

                googleMap.CenterCoordinates = gmm.Coordinates;
            }
        }

        /// <summary>
        /// Relabels the center command with the target marker's text before the menu shows.
        /// </summary>
        private void gridMarkers_CustomContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            object targetItem = gridMarkers.TargetItem;

            if (targetItem is GoogleMapMarker)
            {
                GoogleMapMarker gmm = (GoogleMapMarker)targetItem;

                cmdCenterDevice.Text = "Center on " + gmm.Text;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private ToolStrip toolbar;
        private ToolStripButton toolbarRefreshNow;
        private ToolStripButton toolbarClose;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Also the lock object for each pass over the marker list, which both the UI thread and
        /// the auto refresh thread make.
        /// </summary>
        private GoogleMap googleMap;
        private Splitter splitter1;
        private Panel panel2;
        private Label lblNoGPSLicense;
        private ErrorProvider errorProvider1;
        private Label lblMaxedOut;
        private Label lblGPSError;
        private ComboBox cmbMapType;
        private ContextMenuStrip markerMenu;
        private ToolStripMenuItem cmdCenterMarker;
        private Label lblStatus;
        private Label lblServerNotResponding;
        /// <summary>
        /// Marker list; the first cell of each row holds a UIGroupInfo group header or a
        /// UIGroupedItem wrapping a marker.
        /// </summary>
        private GeneralDesktopList gridMarkers;

        /// <summary>
        /// Disposes the component container, which holds the error provider and the marker menu,
        /// before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form: the toolbar at the top, the marker grid docked left beside a
        /// splitter, the map filling the rest, and the server warning, license label panel and
        /// status label docked at the bottom. It also wires the grid's drawing, click and context
        /// menu events and the form's Load and FormClosed handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGPSTracking));
            this.toolbar = new ToolStrip();
            this.toolbarClose = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolbarRefreshNow = new ToolStripButton();
            this.splitter1 = new Splitter();
            this.panel2 = new Panel();
            this.cmbMapType = new ComboBox();
            this.lblMaxedOut = new Label();
            this.lblGPSError = new Label();
            this.lblNoGPSLicense = new Label();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.lblServerNotResponding = new Label();
            this.markerMenu = new ContextMenuStrip(this.components);
            this.cmdCenterMarker = new ToolStripMenuItem();
            this.lblStatus = new Label();
            this.googleMap = new GoogleMap();
            this.gridMarkers = new GeneralDesktopList();
            this.toolbar.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.markerMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.GripStyle = ToolStripGripStyle.Hidden;
            this.toolbar.Items.AddRange(new ToolStripItem[] {
            this.toolbarClose,
            this.toolStripSeparator1,
            this.toolbarRefreshNow});
            this.toolbar.Location = new Point(8, 2);
            this.toolbar.MinimumSize = new Size(0, 28);
            this.toolbar.Name = "toolbar";
            this.toolbar.Padding = new Padding(0);
            this.toolbar.Size = new Size(799, 28);
            this.toolbar.TabIndex = 0;
            this.toolbar.Text = "Toolbar";
            // 
            // toolbarClose
            // 
            this.toolbarClose.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.toolbarClose.Image = ((Image)(resources.GetObject("toolbarClose.Image")));
            this.toolbarClose.ImageTransparentColor = Color.Magenta;
            this.toolbarClose.Name = "toolbarClose";
            this.toolbarClose.Size = new Size(40, 25);
            this.toolbarClose.Text = "&Close";
            this.toolbarClose.Click += new EventHandler(this.toolbarClose_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 28);
            // 
            // toolbarRefreshNow
            // 
            this.toolbarRefreshNow.Image = ((Image)(resources.GetObject("toolbarRefreshNow.Image")));
            this.toolbarRefreshNow.ImageTransparentColor = Color.Magenta;
            this.toolbarRefreshNow.Name = "toolbarRefreshNow";
            this.toolbarRefreshNow.Size = new Size(94, 25);
            this.toolbarRefreshNow.Text = "&Refresh Now";
            this.toolbarRefreshNow.Click += new EventHandler(this.toolbarRefreshNow_Click);
            // 
            // splitter1
            // 
            this.splitter1.Location = new Point(295, 30);
            this.splitter1.MinExtra = 150;
            this.splitter1.MinSize = 150;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(9, 458);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.Transparent;
            this.panel2.Controls.Add(this.cmbMapType);
            this.panel2.Controls.Add(this.lblMaxedOut);
            this.panel2.Controls.Add(this.lblGPSError);
            this.panel2.Controls.Add(this.lblNoGPSLicense);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(8, 519);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(799, 37);
            this.panel2.TabIndex = 7;
            // 
            // cmbMapType
            // 
            this.cmbMapType.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.cmbMapType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMapType.FlatStyle = FlatStyle.Popup;
            this.cmbMapType.FormattingEnabled = true;
            this.cmbMapType.Items.AddRange(new object[] {
            "Roadmap",
            "Satellite",
            "Terrain",
            "Satellite+Road"});
            this.cmbMapType.Location = new Point(624, 6);
            this.cmbMapType.Name = "cmbMapType";
            this.cmbMapType.Size = new Size(173, 23);
            this.cmbMapType.TabIndex = 0;
            this.cmbMapType.SelectedIndexChanged += new EventHandler(this.cmbMapType_SelectedIndexChanged);
            // 
            // lblMaxedOut
            // 
            this.errorProvider1.SetError(this.lblMaxedOut, "Concurrent uses exceed.");
            this.lblMaxedOut.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblMaxedOut.ForeColor = Color.Maroon;
            this.errorProvider1.SetIconAlignment(this.lblMaxedOut, ErrorIconAlignment.MiddleLeft);
            this.errorProvider1.SetIconPadding(this.lblMaxedOut, -22);
            this.lblMaxedOut.Location = new Point(0, 0);
            this.lblMaxedOut.Name = "lblMaxedOut";
            this.lblMaxedOut.Padding = new Padding(30, 0, 0, 0);
            this.lblMaxedOut.Size = new Size(734, 38);
            this.lblMaxedOut.TabIndex = 2;
            this.lblMaxedOut.Text = resources.GetString("lblMaxedOut.Text");
            this.lblMaxedOut.TextAlign = ContentAlignment.MiddleLeft;
            this.lblMaxedOut.Visible = false;
            // 
            // lblGPSError
            // 
            this.errorProvider1.SetError(this.lblGPSError, "GPS Error");
            this.lblGPSError.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblGPSError.ForeColor = Color.Maroon;
            this.errorProvider1.SetIconAlignment(this.lblGPSError, ErrorIconAlignment.MiddleLeft);
            this.errorProvider1.SetIconPadding(this.lblGPSError, -22);
            this.lblGPSError.Location = new Point(0, 0);
            this.lblGPSError.Name = "lblGPSError";
            this.lblGPSError.Padding = new Padding(30, 0, 0, 0);
            this.lblGPSError.Size = new Size(734, 38);
            this.lblGPSError.TabIndex = 3;
            this.lblGPSError.Text = "Map usage licensing cannot be confirmed.  Please ensure you have access to the Internet and can contact TelleRa's websites.  Please contact support if the problem continues.";
            this.lblGPSError.TextAlign = ContentAlignment.MiddleLeft;
            this.lblGPSError.Visible = false;
            // 
            // lblNoGPSLicense
            // 
            this.errorProvider1.SetError(this.lblNoGPSLicense, "Not licensed.");
            this.lblNoGPSLicense.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblNoGPSLicense.ForeColor = Color.Maroon;
            this.errorProvider1.SetIconAlignment(this.lblNoGPSLicense, ErrorIconAlignment.MiddleLeft);
            this.errorProvider1.SetIconPadding(this.lblNoGPSLicense, -22);
            this.lblNoGPSLicense.Location = new Point(0, 0);
            this.lblNoGPSLicense.Name = "lblNoGPSLicense";
            this.lblNoGPSLicense.Padding = new Padding(30, 0, 0, 0);
            this.lblNoGPSLicense.Size = new Size(734, 38);
            this.lblNoGPSLicense.TabIndex = 1;
            this.lblNoGPSLicense.Text = "The device mapping functionality is not enabled because you're not licensed for GPS Tracking.\r\nPlease contact TelleRa Sales to enable this feature.";
            this.lblNoGPSLicense.TextAlign = ContentAlignment.MiddleLeft;
            this.lblNoGPSLicense.Visible = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            this.errorProvider1.Icon = ((Icon)(resources.GetObject("errorProvider1.Icon")));
            // 
            // lblServerNotResponding
            // 
            this.lblServerNotResponding.BackColor = Color.FromArgb(255, 255, 192);
            this.lblServerNotResponding.BorderStyle = BorderStyle.FixedSingle;
            this.lblServerNotResponding.Dock = DockStyle.Bottom;
            this.errorProvider1.SetError(this.lblServerNotResponding, "Server not responding");
            this.lblServerNotResponding.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblServerNotResponding.ForeColor = Color.FromArgb(192, 0, 0);
            this.errorProvider1.SetIconAlignment(this.lblServerNotResponding, ErrorIconAlignment.MiddleLeft);
            this.errorProvider1.SetIconPadding(this.lblServerNotResponding, -22);
            this.lblServerNotResponding.Location = new Point(8, 488);
            this.lblServerNotResponding.Name = "lblServerNotResponding";
            this.lblServerNotResponding.Padding = new Padding(30, 0, 0, 0);
            this.lblServerNotResponding.Size = new Size(799, 31);
            this.lblServerNotResponding.TabIndex = 12;
            this.lblServerNotResponding.Text = "The TelleRa Server is not responding to requests for device information.  Please verify your server is running properly.";
            this.lblServerNotResponding.TextAlign = ContentAlignment.MiddleLeft;
            this.lblServerNotResponding.Visible = false;
            // 
            // markerMenu
            // 
            this.markerMenu.Items.AddRange(new ToolStripItem[] {
            this.cmdCenterMarker});
            this.markerMenu.Name = "markerMenu";
            this.markerMenu.Size = new Size(167, 26);
            // 
            // cmdCenterMarker
            // 
            this.cmdCenterMarker.Image = ((Image)(resources.GetObject("cmdCenterMarker.Image")));
            this.cmdCenterMarker.Name = "cmdCenterMarker";
            this.cmdCenterMarker.Size = new Size(166, 22);
            this.cmdCenterMarker.Text = "Center on Marker";
            this.cmdCenterMarker.Click += new EventHandler(this.cmdCenterMarker_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Dock = DockStyle.Bottom;
            this.lblStatus.Location = new Point(8, 556);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(0, 15);
            this.lblStatus.TabIndex = 11;
            // 
            // googleMap
            // 
            this.googleMap.Cursor = Cursors.Default;
            this.googleMap.Dock = DockStyle.Fill;
            this.googleMap.IsSensor = true;
            this.googleMap.Location = new Point(304, 30);
            this.googleMap.MapFormat = GoogleMap.GoogleMapFormats.Auto;
            this.googleMap.MapSize = new Size(640, 640);
            this.googleMap.MapType = GoogleMap.GoogleMapTypes.Roadmap;
            this.googleMap.Name = "googleMap";
            this.googleMap.Size = new Size(503, 458);
            this.googleMap.TabIndex = 6;
            this.googleMap.Text = "googleMap1";
            this.googleMap.UseGoogleMarkers = false;
            this.googleMap.Zoom = 16;
            // 
            // gridMarkers
            // 
            this.gridMarkers.AllowGroupInteraction = true;
            this.gridMarkers.AllowMultiSelect = false;
            this.gridMarkers.BorderColor = Color.Silver;
            this.gridMarkers.ColumnSetup = new InfoGridColumns("AQUAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABAB0AAAAEARJNYXJrZXIgSW5mb3JtYXRpb25gAAAAAQABABMAAAAEAQhDb2x1bW4gMhgAAAABAAEAFQAAAAQBCk5ldyBDb2x1bW4YAAAAAQABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQA=");
            this.gridMarkers.Dock = DockStyle.Left;
            this.gridMarkers.ExtendedColumn = 1;
            this.gridMarkers.Font = new Font("Segoe UI", 9F);
            this.gridMarkers.Location = new Point(8, 30);
            this.gridMarkers.Name = "gridMarkers";
            this.gridMarkers.ShowVerticalGridLines = false;
            this.gridMarkers.Size = new Size(287, 458);
            this.gridMarkers.TabIndex = 13;
            this.gridMarkers.Text = "generalDesktopList1";
            this.gridMarkers.UnusedAreaColor = Color.White;
            this.gridMarkers.CustomContextMenuClicked += new ToolStripItemClickedEventHandler(this.gridMarkers_CustomContextMenuClicked);
            this.gridMarkers.CustomContextMenuOpening += new System.ComponentModel.CancelEventHandler(this.gridMarkers_CustomContextMenuOpening);
            this.gridMarkers.GridCellClicked += new InfoGrid.GridCellClickedHandler(this.gridMarkers_GridCellClicked);
            this.gridMarkers.DrawGridCell += new InfoGrid.DrawGridCellHandler(this.gridMarkers_DrawGridCell);
            // 
            // frmGPSTracking
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(815, 579);
            this.Controls.Add(this.googleMap);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.gridMarkers);
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.lblServerNotResponding);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.lblStatus);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.MinimizeBox = false;
            this.MinimumSize = new Size(561, 330);
            this.Name = "frmGPSTracking";
            this.Padding = new Padding(8, 2, 8, 8);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Device Tracking Map";
            this.TopMost = true;
            this.FormClosed += new FormClosedEventHandler(this.frmGPSTracking_FormClosed);
            this.Load += new EventHandler(this.frmGPSTracking_Load);
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.markerMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
