/*
 * Shows a live preview from a DirectShow video input device, lets the user take one still frame
 * from it, and returns that frame through CapturedImage when the form closes with DialogResult.OK.
 * Loading rebuilds the menus, picks the saved or first camera and clicks its menu item, which runs
 * StartCapture; rate and size choices are saved to the application settings and applied by
 * restarting the capture. UpdateMenu and EnableControls are called after nearly every action
 * because the menus and buttons are rebuilt and re-enabled from the current capture, frame rate,
 * frame size and captured image. Taking a photo hands the frame from the capture thread to the UI
 * thread, stops the preview and paints the still on the form background.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DirectX.Capture;

using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Devices
{
    public partial class frmCameraCapture : Form
    {
        /// <summary>
        /// The application settings, where the chosen camera, rate and size are kept.
        /// </summary>
        static TelleRa.DotNet.Serialization.SettingsCollection App { get { return Utility.AppSettings; } }

        /// <summary>
        /// Enumerates the video input devices when the form is built; menu item tags and
        /// currentDeviceIndex are positions in its VideoInputDevices list.
        /// </summary>
        Filters filters = new Filters();

        /// <summary>
        /// Rate actually in use, rounded to three decimals by StartCapture; -1 until a capture
        /// starts, so no rate item is checked.
        /// </summary>
        double currentFrameRate = -1;
        /// <summary>
        /// Size actually in use; while it is empty, PositionPictureBox and OnPaintBackground do
        /// nothing.
        /// </summary>
        Size currentFrameSize = new Size(0, 0);

        /// <summary>
        /// The running preview graph, or null when no camera is started, after a photo is taken, or
        /// after the form closes.
        /// </summary>
        Capture capture = null;
        /// <summary>
        /// The still frame; while it is set the preview box is hidden, the menu is disabled and
        /// Save is enabled.
        /// </summary>
        Bitmap capturedImage = null;

        /// <summary>
        /// True means the next Snap click takes a photo; false means a photo is pending or shown
        /// and the next click restarts the preview.
        /// </summary>
        bool snapOperation = true;
        /// <summary>
        /// Index into VideoInputDevices of the last camera passed to StartCapture; the rate and
        /// size handlers restart with it.
        /// </summary>
        int currentDeviceIndex = -1;

        public frmCameraCapture()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Counts the devices enumerated at construction, so it can be read before the form is
        /// shown.
        /// </summary>
        public bool CameraAvailable
        {
            get { return filters.VideoInputDevices.Count > 0; }
        }

        /// <summary>
        /// Stays set after Save closes the form; FormClosing releases only the capture, not this
        /// bitmap.
        /// </summary>
        public Bitmap CapturedImage
        {
            get { return capturedImage; }
        }

        /// <summary>
        /// Saves the clicked size and restarts the capture on the same camera so the new size takes
        /// effect.
        /// </summary>
        void frameSizeToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                // Disabled while the camera restarts; EnableControls in the finally block turns
                // them back on.
                panel1.Enabled = false;
                menuStrip1.Enabled = false;

                string command = MFToolStripUtility.GetCommandName(e.ClickedItem);

                // The item text, such as "640 x 480", is stored as is and later split on 'x' by
                // StartCapture, so size item texts must keep that form.
                App.SetSetting("DS_CAMERA_FRAME_SIZE", e.ClickedItem.Text);

                StartCapture(currentDeviceIndex);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Failed to set picture frame size.\r\n" + exc.Message);
            }
            finally
            {
                UpdateMenu();
                EnableControls();
                // The frame size may have changed, so the preview box is refitted; the rate
                // handler does not need this.
                PositionPictureBox();
            }
        }

        /// <summary>
        /// Saves the clicked rate and restarts the capture on the same camera.
        /// </summary>
        void captureRateToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                panel1.Enabled = false;
                menuStrip1.Enabled = false;

                string command = MFToolStripUtility.GetCommandName(e.ClickedItem);

                App.SetSetting("DS_CAMERA_FRAME_RATE", Convert.ToDouble(e.ClickedItem.Tag));

                StartCapture(currentDeviceIndex);
            }
            catch (Exception exc)
            {
                Err.ShowError(this, "Failed to set capture rate.\r\n" 
                    + exc.Message + "\r\n" + exc.ToString());
            }
            finally
            {
                UpdateMenu();
                EnableControls();
            }
        }

        /// <summary>
        /// Opens the property page whose index UpdateMenu stored in the item tag; a missing capture
        /// or bad index ends in the error message.
        /// </summary>
        void cameraPropertiesToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {
                int propPage = (int)e.ClickedItem.Tag;
                capture.PropertyPages[propPage].Show(this);
            }
            catch (Exception exc)
            {
                Err.ShowError(this, "Unable display property page: " + exc.Message);
            }
        }

        void videoCapabilitiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Both checks raise exceptions so the single catch below reports them.
                if (this.capture == null)
                    throw new Exception("There is no current camera selected");

                if (this.capture.VideoCaps == null)
                    throw new Exception("The selected camera doesn't provide retrieval of it's capabilities.");

                string message = string.Format(
                    "Video Device Capabilities\n" 
                    + "--------------------------------\n\n" 
                    + "Input Size:\t\t{0} x {1}\n\nMin Frame Size:\t\t{2} x {3}\nMax Frame Size:\t\t{4} x {5}\n"
                    + "Frame Size Granularity X:\t{6}\nFrame Size Granularity Y:\t{7}\n\nMin Frame Rate:\t\t{8:0.000} fps\n"
                    + "Max Frame Rate:\t\t{9:0.000} fps\n",
                    
                    this.capture.VideoCaps.InputSize.Width, this.capture.VideoCaps.InputSize.Height,
                    this.capture.VideoCaps.MinFrameSize.Width, this.capture.VideoCaps.MinFrameSize.Height,
                    this.capture.VideoCaps.MaxFrameSize.Width, this.capture.VideoCaps.MaxFrameSize.Height,
                    this.capture.VideoCaps.FrameSizeGranularityX, this.capture.VideoCaps.FrameSizeGranularityY,
                    this.capture.VideoCaps.MinFrameRate, this.capture.VideoCaps.MaxFrameRate);

                MessageBox.Show(message);
            }
            catch (Exception exc)
            {
                Err.ShowError(this, "Unable display video capabilities: " + exc.Message);
            }
        }

        /// <summary>
        /// Starts the chosen camera and remembers its index as the default for the next time the
        /// form loads.
        /// </summary>
        void cameraToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string command = MFToolStripUtility.GetCommandName(e.ClickedItem);
            try
            {
                panel1.Enabled = false;
                menuStrip1.Enabled = false;

                // The tag is the device's position in VideoInputDevices, set by UpdateMenu.
                int deviceIndex = (int)e.ClickedItem.Tag;
                StartCapture(deviceIndex);

                // StartCapture shows its own message and returns false instead of throwing, so
                // this line runs whether or not the camera started.
                App.SetSetting("DS_CAMERA_SELECTED", deviceIndex);

                UpdateMenu();
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Video device not supported: " + exc.Message);
            }
            finally
            {
                EnableControls();
                UpdateMenu();
            }
        }

        /// <summary>
        /// Picks the camera to start: the saved index, or 0 when none is saved or the saved index
        /// no longer exists.
        /// </summary>
        void frmCameraCapture_Load(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                
                // Must run first, because the camera submenu it fills is what the index checks and
                // PerformClick below work on.
                UpdateMenu();

                int selectedCamera = App.GetSetting("DS_CAMERA_SELECTED", -1);

                // Example: with three cameras, a saved -1 or a saved 5 both become 0; with no
                // cameras, -1 stays -1 and 0 fails the check below, so nothing is started.
                if (selectedCamera == -1 && cameraToolStripMenuItem.DropDownItems.Count > 0)
                {
                    selectedCamera = 0;
                }
                else if (selectedCamera > cameraToolStripMenuItem.DropDownItems.Count - 1)
                {
                    selectedCamera = 0;
                }

                if (selectedCamera >= 0 && selectedCamera < cameraToolStripMenuItem.DropDownItems.Count)
                {
                    // Simulates a user click so the camera menu handler does the starting and
                    // saving, as for a real click.
                    cameraToolStripMenuItem.DropDownItems[selectedCamera].PerformClick();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error loading DirectShow capture form: " + exc.ToString());
            }
            finally
            {
                PositionPictureBox();
                EnableControls();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Stops and releases the camera graph; any error is ignored so the form still closes.
        /// </summary>
        void frmCameraCapture_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (this.capture != null)
                {
                    this.capture.Stop();
                    this.capture.Dispose();
                    this.capture = null;
                }
            }
            catch
            {
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Derives every enabled and visible state from the current menus, capture and captured
        /// image; all enables hang on whether any camera item exists.
        /// </summary>
        void EnableControls()
        {
            this.cameraToolStripMenuItem.Enabled = this.cameraToolStripMenuItem.DropDownItems.Count > 0;
            this.optionsToolStripMenuItem1.Enabled = this.cameraToolStripMenuItem.Enabled;
            this.panel1.Enabled = this.cameraToolStripMenuItem.Enabled;
            this.captureRateToolStripMenuItem.Enabled = this.captureRateToolStripMenuItem.DropDownItems.Count > 0;
            this.frameSizeToolStripMenuItem.Enabled = this.frameSizeToolStripMenuItem.DropDownItems.Count > 0;
            this.cameraPropertiesToolStripMenuItem.Enabled = this.capture != null && this.capture.PropertyPages.Count > 0;
            this.videoCapabilitiesToolStripMenuItem.Enabled = this.capture != null && this.capture.VideoCaps != null;
            this.btnSnap.Enabled = this.cameraToolStripMenuItem.Enabled;
            // Save is only possible once FinishSnap has stored a frame.
            this.btnSavePhoto.Enabled = this.capturedImage != null;
            this.lblNoCameraSelected.Visible = !this.cameraToolStripMenuItem.Enabled;
            // Hiding the preview box lets the still painted by OnPaintBackground show through.
            this.pictureBox.Visible = this.capturedImage == null;

            // While a photo is held the whole menu is disabled, so camera, rate and size cannot
            // change until Snap restarts the preview.
            this.menuStrip1.Enabled = !this.btnSavePhoto.Enabled;
        }
        /// <summary>
        /// Rebuilds all four submenus from scratch; a failure in any one section leaves only that
        /// submenu empty, which EnableControls then disables.
        /// </summary>
        void UpdateMenu()
        {
            ToolStripMenuItem item;
            Filter filter;
            PropertyPage page;
            try
            {
                // Find the currently selected camera device
                Filter cameraDevice = this.capture != null ? this.capture.VideoDevice : null;

                this.cameraToolStripMenuItem.DropDownItems.Clear();
                for (int i = 0; i < this.filters.VideoInputDevices.Count; i++)
                {
                    filter = filters.VideoInputDevices[i];

                    item = new ToolStripMenuItem(filter.Name);
                    // Casting to object forces a reference comparison, so only the Filter instance
                    // the capture uses is checked.
                    item.Checked = (object)cameraDevice == (object)filter;
                    // The position in VideoInputDevices, read back by the camera handler and
                    // passed to StartCapture.
                    item.Tag = i;
                    cameraToolStripMenuItem.DropDownItems.Add(item);
                }
            }
            catch
            {
                cameraToolStripMenuItem.DropDownItems.Clear();
            }

            try
            {
                this.captureRateToolStripMenuItem.DropDownItems.Clear();

                item = new ToolStripMenuItem("15 fps");
                // Checks use exact equality against the rate rounded in StartCapture, e.g. a
                // device rate of 29.99700 rounds to 29.997 and matches this list's 29.997 item.
                item.Checked = currentFrameRate == 15.000;
                item.Tag = 15.0;
                this.captureRateToolStripMenuItem.DropDownItems.Add(item);
                                
                item = new ToolStripMenuItem("24 fps (Film)");
                item.Checked = currentFrameRate == 24.000;
                item.Tag = 24;
                this.captureRateToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("25 fps (PAL)");
                item.Checked = currentFrameRate == 25.000;
                item.Tag = 25;
                this.captureRateToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("29.997 fps (NTSC)");
                item.Checked = currentFrameRate == 29.997;
                item.Tag = 29.997;
                this.captureRateToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("30 fps (~NTSC)");
                item.Checked = currentFrameRate == 30.000;
                item.Tag = 30;
                this.captureRateToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("59.994 fps (2xNTSC)");
                item.Checked = currentFrameRate == 59.994;
                item.Tag = 59.994;
                this.captureRateToolStripMenuItem.DropDownItems.Add(item);
            }
            catch
            {
                this.captureRateToolStripMenuItem.DropDownItems.Clear();
            }

            try
            {
                this.frameSizeToolStripMenuItem.DropDownItems.Clear();

                // Size items carry no tag; their text is what the size handler saves and
                // StartCapture parses.
                item = new ToolStripMenuItem("160 x 120");
                item.Checked = currentFrameSize == new Size(160, 120);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("320 x 240");
                item.Checked = currentFrameSize == new Size(320, 240);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);
                
                item = new ToolStripMenuItem("640 x 480");
                item.Checked = currentFrameSize == new Size(640, 480);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("640 x 360");
                item.Checked = currentFrameSize == new Size(640, 360);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);
                
                item = new ToolStripMenuItem("1024 x 768");
                item.Checked = currentFrameSize == new Size(1024, 768);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("1280 x 720");
                item.Checked = currentFrameSize == new Size(1280, 720);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("1280 x 960");
                item.Checked = currentFrameSize == new Size(1280, 960);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem("1920 x 1080");
                item.Checked = currentFrameSize == new Size(1920, 1080);
                this.frameSizeToolStripMenuItem.DropDownItems.Add(item);
            }
            catch
            {
                this.frameSizeToolStripMenuItem.DropDownItems.Clear();
            }

            try
            {
                this.cameraPropertiesToolStripMenuItem.DropDownItems.Clear();
                if (this.capture != null)
                {
                    for (int i = 0; i < this.capture.PropertyPages.Count; i++)
                    {
                        page = this.capture.PropertyPages[i];

                        // The tag is the page's index in capture.PropertyPages, used by the
                        // properties handler.
                        item = new ToolStripMenuItem(page.Name + "...");
                        item.Tag = i;
                        this.cameraPropertiesToolStripMenuItem.DropDownItems.Add(item);
                    }
                }
            }
            catch
            {
                this.cameraPropertiesToolStripMenuItem.DropDownItems.Clear();
            }
            
            // Runs after all submenus are rebuilt, since the enable states depend on their item
            // counts.
            EnableControls();
        }

        #region Drawing code

        /// <summary>
        /// The client area between the menu bar and the bottom button panel; with the designed 635
        /// x 451 client, a 24-high menu and a 50-high panel it is (0, 24, 635, 377).
        /// </summary>
        Rectangle PictureArea
        {
            get
            {
                return new Rectangle(
                    menuStrip1.Left,
                    menuStrip1.Bottom,
                    menuStrip1.Width,
                    this.ClientRectangle.Height - menuStrip1.Height - panel1.Height);
            }
        }

        /// <summary>
        /// Fits the preview box to the frame's aspect ratio inside PictureArea, centered both ways;
        /// nothing moves until a capture has set a frame size.
        /// </summary>
        void PositionPictureBox()
        {
            if (!currentFrameSize.IsEmpty)
            {
                Rectangle zoomedArea = UI.CalculateZoomedRect(
                    PictureArea,
                    currentFrameSize.Width, currentFrameSize.Height,
                    StringAlignment.Center, StringAlignment.Center,
                    1.0);

                pictureBox.Bounds = zoomedArea;
            }
        }
        /// <summary>
        /// Replaces any running capture with a new one on the given device, applies the saved rate
        /// and size, and attaches the preview; returns true on success, or shows a message and
        /// returns false.
        /// </summary>
        bool StartCapture(int DeviceIndex)
        {
            try
            {
                panel1.Enabled = false;
                menuStrip1.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                // Stored before anything can fail, so later restarts use this device even if this
                // attempt fails.
                currentDeviceIndex = DeviceIndex;

                // Retrieve the user's chosen capture rate and picture size
                double captureRate = Convert.ToDouble(App.GetSetting("DS_CAMERA_FRAME_RATE", 15.0));
                string captureSize = App.GetSetting("DS_CAMERA_FRAME_SIZE", "320 x 240").ToString();
                Size pictureSize = Size.Empty;
                // The default "320 x 240" splits on 'x' into "320 " and " 240"; int.Parse accepts
                // the surrounding spaces.
                if (captureSize != "")
                {
                    string[] sides = captureSize.Split(new char[] { 'x' });
                    pictureSize = new Size(int.Parse(sides[0]), int.Parse(sides[1]));
                }

                // The old graph is stopped and released before a new one is built on the device.
                if (capture != null)
                {
                    this.capture.Stop();
                    this.capture.Dispose();
                    this.capture = null;
                }

                // An index outside the device list throws here and is reported by the outer catch.
                Filter device = filters.VideoInputDevices[currentDeviceIndex];
                if (device != null)
                {
                    try
                    {
                        this.capture = new Capture(device, null);
                    }
                    catch
                    {
                        throw new Exception("Video capture could not be started because the device failed to respond.");
                    }

                    // Set the user's capture rate
                    if (captureRate > 0)
                    {
                        // A stored rate of zero or less is skipped by the check above and the
                        // device's own rate is kept.
                        try
                        {
                            this.capture.FrameRate = captureRate;
                        }
                        catch
                        {
                            // The rejected rate is removed so the next start falls back to the 15
                            // fps default.
                            App.RemoveSetting("DS_CAMERA_FRAME_RATE");
                            throw new Exception("The capture rate " + captureRate + " is not supported by this camera.");
                        }
                    }

                    // Set the user's frame size
                    if (pictureSize != Size.Empty)
                    {
                        try
                        {
                            this.capture.FrameSize = pictureSize;
                        }
                        catch
                        {
                            // The rejected size is removed so the next start falls back to 320 x
                            // 240.
                            App.RemoveSetting("DS_CAMERA_FRAME_SIZE");
                            throw new Exception("The picture size " + captureSize + " is not supported by this camera.");
                        }
                    }

                    currentFrameRate = capture.FrameRate;
                    // Rounds to three decimals, e.g. 29.97002997 becomes 29970 thousandths, then
                    // 29.97, so the menu checks compare against stable values.
                    currentFrameRate = Convert.ToDouble(Convert.ToInt32(currentFrameRate * 1000) / 1000.0);

                    // Read back from the capture rather than taken from the setting, so layout
                    // follows the size the device reports.
                    currentFrameSize = capture.FrameSize;

                    // Attach video preview to the display
                    capture.PreviewWindow = pictureBox;

                    return true;
                }
            }
            catch (Exception exc)
            {
                // A capture that was built but failed to configure is released so the form holds
                // no half-started graph.
                if (this.capture != null)
                {
                    this.capture.Dispose();
                    this.capture = null;
                }

                MessageBox.Show(this, "Video capture could not be started: " + exc.Message, "TelleRa",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                this.Cursor = Cursors.Default;
                EnableControls();
            }

            // Reached after a failure, or when the device entry is null.
            return false;
        }
        /// <summary>
        /// Keeps the preview box fitted and centered as the form is resized.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            PositionPictureBox();
        }
        #endregion

        /// <summary>
        /// Paints the captured still under the hidden preview box: a gray drop shadow, a white
        /// 3-pixel frame, then the image.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // Only when a photo is held and the frame size, used for the aspect ratio, is known.
            if (capturedImage != null && currentFrameSize != Size.Empty)
            {
                Rectangle area = PictureArea;
                // Leaves a 10-pixel margin on each side of the picture area before fitting the
                // image.
                area.Inflate(-10, -10);
                Rectangle zoomedArea = UI.CalculateZoomedRect(
                    area, currentFrameSize.Width, currentFrameSize.Height, StringAlignment.Center, StringAlignment.Center, 1.0);
                
                area.Inflate(10, 10);

                // Grows the fitted rectangle Z by 3 on each side to make room for the white frame.
                zoomedArea.Inflate(3, 3);

                // The shadow is that rectangle moved 4 right and 4 down.
                zoomedArea.Offset(4, 4);

                using (Brush shadow = new SolidBrush(Color.FromArgb(80, 80, 80)))
                {
                    e.Graphics.FillRectangle(shadow, zoomedArea);
                }

                // The frame ends up 1 right and 1 down from the grown rectangle, so 3 pixels of
                // shadow show beyond it on the right and bottom.
                zoomedArea.Offset(-3, -3);

                e.Graphics.FillRectangle(System.Drawing.Brushes.White, zoomedArea);

                // The image fills the frame less its 3-pixel border: the size of Z, moved 1 pixel
                // right and down.
                zoomedArea.Inflate(-3, -3);
                e.Graphics.DrawImage(this.capturedImage, zoomedArea);
            }
        }

        /// <summary>
        /// Toggles between taking a photo and going back to the live preview.
        /// </summary>
        void btnSnap_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Taking a photo: the flag flips first, and the frame arrives later through
                // CaptureDone.
                if (snapOperation)
                {
                    snapOperation = false;

                    // Subscribed only for this shot; FinishSnap removes the handler when the frame
                    // arrives.
                    capture.FrameEvent2 += new Capture.HeFrame(CaptureDone);

                    capture.GrapImg();

                    // FinishSnap completes the photo on the UI thread once the camera delivers the
                    // frame.
                }
                else
                {
                    // Retaking: the held image is dropped and the preview restarts on the same
                    // camera.
                    snapOperation = true;
                    capturedImage = null;
                    StartCapture(currentDeviceIndex);
                }
            }
            catch (Exception exc)
            {
                Err.ShowError(this, "Photo capture failed due to error: " + exc.Message);
            }
            finally
            {
                EnableControls();

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles each frame the capture raises while subscribed.
        /// </summary>
        void CaptureDone(Bitmap e)
        {
            // Raised on the graph thread; the frame is handed to the UI thread.
            BeginInvoke(new Action<Bitmap>(FinishSnap), e);
        }

        /// <summary>
        /// Stores the delivered frame and stops the camera, so the still replaces the live preview.
        /// </summary>
        private void FinishSnap(Bitmap e)
        {
            // Drops the frame if the capture is already gone or the user has switched back to
            // preview mode before it arrived.
            if (capture == null || snapOperation)
                return;
            try
            {
                // Removal matches by target and method, so a new delegate instance removes the
                // one added in btnSnap_Click.
                capture.FrameEvent2 -= new Capture.HeFrame(CaptureDone);
                // A null frame is reported but still stored, so Save stays disabled and Snap
                // restarts the preview.
                capturedImage = e;
                if (capturedImage == null)
                    Err.ShowError(this, "Photo capture failed.  No image was captured.");

                // The capture is released right away; Snap builds a new one when the user retakes.
                capture.Stop();
                capture.Dispose();
                capture = null;

                // Repaints the form so OnPaintBackground draws the new still.
                Invalidate();
            }
            catch (Exception exc)
            {
                Err.ShowError(this, "Photo capture failed due to error: " + exc.Message);
            }
            finally
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Closes the form with DialogResult.OK, leaving the photo in CapturedImage.
        /// </summary>
        void btnSavePhoto_Click(object sender, EventArgs e)
        {
            if (capturedImage == null)
            {
                Err.ShowError(this, "No photo was taken.");
                return;
            }

            // Setting DialogResult before Close gives the result to whoever showed the form
            // modally.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
