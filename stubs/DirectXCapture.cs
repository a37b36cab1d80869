// Stand-in for the DirectX.Capture library (DirectShow video capture), which needs Windows and a
// camera. It offers one camera, "Stand-in Camera", that delivers drawn test frames: a preview in
// the window given to PreviewWindow, and a still through GrapImg and FrameEvent2. Only the members
// that frmCameraCapture calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DirectX.Capture
{
    /// <summary>
    /// A capture device.
    /// </summary>
    public class Filter
    {
        public Filter(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A list of capture devices.
    /// </summary>
    public class FilterCollection
    {
        private List<Filter> filters = new List<Filter>();

        internal FilterCollection(params Filter[] Filters)
        {
            filters.AddRange(Filters);
        }

        public int Count { get { return filters.Count; } }

        public Filter this[int Index] { get { return filters[Index]; } }
    }

    /// <summary>
    /// The capture devices of this machine: the stand-in camera.
    /// </summary>
    public class Filters
    {
        public readonly FilterCollection VideoInputDevices = new FilterCollection(new Filter("Stand-in Camera"));
    }

    /// <summary>
    /// The settings page of a capture device.
    /// </summary>
    public class PropertyPage
    {
        private Capture capture;

        internal PropertyPage(string Name, Capture Capture)
        {
            this.Name = Name;
            capture = Capture;
        }

        public string Name { get; private set; }

        public void Show(Control Owner)
        {
            MessageBox.Show(Owner, capture.VideoDevice.Name + "\r\nFrame size: " + capture.FrameSize.Width + " x " + capture.FrameSize.Height
                + "\r\nFrame rate: " + capture.FrameRate + " fps", Name);
        }
    }

    public class PropertyPageCollection
    {
        private List<PropertyPage> pages = new List<PropertyPage>();

        internal PropertyPageCollection(params PropertyPage[] Pages)
        {
            pages.AddRange(Pages);
        }

        public int Count { get { return pages.Count; } }

        public PropertyPage this[int Index] { get { return pages[Index]; } }
    }

    /// <summary>
    /// What the device can deliver.
    /// </summary>
    public class VideoCapabilities
    {
        public Size InputSize = new Size(640, 480);
        public Size MinFrameSize = new Size(160, 120);
        public Size MaxFrameSize = new Size(1920, 1080);
        public int FrameSizeGranularityX = 8;
        public int FrameSizeGranularityY = 8;
        public double MinFrameRate = 1;
        public double MaxFrameRate = 60;
    }

    /// <summary>
    /// A running capture from a device.
    /// </summary>
    public class Capture : IDisposable
    {
        public delegate void HeFrame(Bitmap BM);

        /// <summary>
        /// Raised with the still taken by GrapImg.
        /// </summary>
        public event HeFrame FrameEvent2;

        private double frameRate = 15;
        private Size frameSize = new Size(320, 240);
        private Control previewWindow;
        private Timer previewTimer;
        private int frameNumber;

        public Capture(Filter VideoDevice, Filter AudioDevice)
        {
            if (VideoDevice == null) throw new ArgumentException("No video device was given.");
            this.VideoDevice = VideoDevice;
            VideoCaps = new VideoCapabilities();
            PropertyPages = new PropertyPageCollection(new PropertyPage("Video Capture Device", this));
        }

        public Filter VideoDevice { get; private set; }

        public VideoCapabilities VideoCaps { get; private set; }

        public PropertyPageCollection PropertyPages { get; private set; }

        public double FrameRate
        {
            get { return frameRate; }
            set
            {
                if (value < VideoCaps.MinFrameRate || value > VideoCaps.MaxFrameRate) throw new ArgumentException("Frame rate not supported.");
                frameRate = value;
                if (previewTimer != null) previewTimer.Interval = (int)(1000 / frameRate);
            }
        }

        public Size FrameSize
        {
            get { return frameSize; }
            set
            {
                if (value.Width < VideoCaps.MinFrameSize.Width || value.Height < VideoCaps.MinFrameSize.Height
                    || value.Width > VideoCaps.MaxFrameSize.Width || value.Height > VideoCaps.MaxFrameSize.Height)
                    throw new ArgumentException("Frame size not supported.");
                frameSize = value;
            }
        }

        /// <summary>
        /// The control that shows the live frames; setting it starts the preview.
        /// </summary>
        public Control PreviewWindow
        {
            get { return previewWindow; }
            set
            {
                Stop();
                previewWindow = value;
                if (previewWindow == null) return;

                previewWindow.BackgroundImageLayout = ImageLayout.Zoom;
                previewTimer = new Timer();
                previewTimer.Interval = (int)(1000 / frameRate);
                previewTimer.Tick += delegate { ShowFrame(NextFrame()); };
                previewTimer.Start();
                ShowFrame(NextFrame());
            }
        }

        /// <summary>
        /// Takes a still and hands it to FrameEvent2.
        /// </summary>
        public void GrapImg()
        {
            if (FrameEvent2 != null) FrameEvent2(NextFrame());
        }

        public void Stop()
        {
            if (previewTimer != null)
            {
                previewTimer.Stop();
                previewTimer.Dispose();
                previewTimer = null;
            }
        }

        public void Dispose()
        {
            Stop();
            ShowFrame(null);
            previewWindow = null;
        }

        private void ShowFrame(Bitmap Frame)
        {
            if (previewWindow == null || previewWindow.IsDisposed) return;
            Image old = previewWindow.BackgroundImage;
            previewWindow.BackgroundImage = Frame;
            if (old != null) old.Dispose();
        }

        // Draws the next test frame: colour bars that move by frame, with the frame number and time.
        private Bitmap NextFrame()
        {
            Color[] bars = { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue };
            Bitmap frame = new Bitmap(frameSize.Width, frameSize.Height);
            frameNumber++;

            using (Graphics g = Graphics.FromImage(frame))
            {
                int barWidth = frameSize.Width / bars.Length + 1;
                for (int i = 0; i < bars.Length; i++)
                {
                    using (Brush b = new SolidBrush(bars[(i + frameNumber) % bars.Length]))
                        g.FillRectangle(b, i * barWidth, 0, barWidth, frameSize.Height);
                }
                using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(8, frameSize.Height / 16)))
                    g.DrawString(VideoDevice.Name + "  #" + frameNumber + "  " + DateTime.Now.ToString("HH:mm:ss"), f, Brushes.Black, 4, 4);
            }

            return frame;
        }
    }
}
