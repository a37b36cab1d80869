using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using TelleRa.DotNet; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.AppRuntime; // for efficient use of the resultvalue and resultblobvalue objects
using TelleRa.DotNet.DeviceManager; // for the I/O device interface

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// One straight piece of a stroke. Start and End are mutable fields so Flip can rewrite the
    /// points in place.
    /// </summary>
    internal class Segment
    {
        public System.Drawing.Point Start;
        public System.Drawing.Point End;

        internal Segment(System.Drawing.Point Start, System.Drawing.Point End)
        {
            this.Start = Start;
            this.End = End;
        }
    }

    /// <summary>
    /// One continuous stroke: ordered segments drawn with a single width and colour.
    /// </summary>
    internal class Line
    {
        private List<Segment> segments;
        public int Width;
        public System.Drawing.Color PenColor;

        internal Line(int Width, System.Drawing.Color PenColor)
        {
            segments = new List<Segment>();
            this.Width = Width;
            this.PenColor = PenColor;
        }

        public void AddSegment(System.Drawing.Point Start, System.Drawing.Point End)
        {
            segments.Add(new Segment(Start, End));
        }

        public int Count { get { return segments.Count; } }

        public Segment this[int Index] { get { return segments[Index]; } }
    }

    /// <summary>
    /// The whole drawing as a list of strokes. New segments always go to the most recently started
    /// stroke.
    /// </summary>
    internal class Path
    {
        private List<Line> paths;

        public Path()
        {
            paths = new List<Line>();
        }

        public int Count { get { return paths.Count; } }

        /// <summary>
        /// The default stroke is 1 pixel wide and black.
        /// </summary>
        public void NewLine()
        {
            paths.Add(new Line(1, System.Drawing.Color.Black));
        }

        public void NewLine(int Width, System.Drawing.Color PenColor)
        {
            paths.Add(new Line(Width, PenColor));
        }

        /// <summary>
        /// NewLine must be called first: on an empty list paths[-1] throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void AddLineSegment(System.Drawing.Point Start, System.Drawing.Point End)
        {
            paths[paths.Count - 1].AddSegment(Start, End);
        }

        public void DrawSigPath(System.Drawing.Graphics TargetGraphics, System.Drawing.Pen UsingPen, int PenWidth)
        {
            DrawSigPath(TargetGraphics, UsingPen, PenWidth, 0, 0);
        }

        /// <summary>
        /// Thickens a 1-pixel line by repeating it shifted right and shifted down. With
        /// CapSize.Width 3 it draws x offsets 0, 1, 2 and y offsets 1, 2, five lines in all, with
        /// offset 0 drawn once. A width of 0 or less draws nothing.
        /// </summary>
        public void DrawLineWithCap(System.Drawing.Graphics TargetGraphics, System.Drawing.Pen UsingPen, int StartX, int StartY, int EndX, int EndY, System.Drawing.SolidBrush CapBrush, System.Drawing.Size CapSize)
        {
            for (int i = 0; i < CapSize.Width; i++)
            {
                TargetGraphics.DrawLine(UsingPen, StartX + i, StartY, EndX + i, EndY);
                if (i > 0)
                {
                    TargetGraphics.DrawLine(UsingPen, StartX, StartY + i, EndX, EndY + i);
                }
            }
        }

        public void DrawSigPath(System.Drawing.Graphics TargetGraphics, System.Drawing.Pen UsingPen, int PenWidth, int OffsetX, int OffsetY)
        {
            DrawSigPath(TargetGraphics, UsingPen, PenWidth, OffsetX, OffsetY, false);
        }

        /// <summary>
        /// The offsets are added to every point before drawing. When UseLinesPenSettings is true,
        /// each stroke's own colour and width replace UsingPen and PenWidth, and a new pen and
        /// brush are made for each stroke.
        /// </summary>
        public void DrawSigPath(System.Drawing.Graphics TargetGraphics, System.Drawing.Pen UsingPen, int PenWidth, int OffsetX, int OffsetY, bool UseLinesPenSettings)
        {   
            System.Drawing.SolidBrush brushToUse = new System.Drawing.SolidBrush(UsingPen.Color);
            System.Drawing.Size capSizeToUse = new System.Drawing.Size(PenWidth, PenWidth);

            foreach (Line p in paths)
            {
                if (UseLinesPenSettings)
                {
                    UsingPen = new System.Drawing.Pen(p.PenColor);
                    capSizeToUse = new System.Drawing.Size(p.Width, p.Width);
                    brushToUse = new System.Drawing.SolidBrush(UsingPen.Color);
                }
                for (int i = 0; i < p.Count; i++)
                {
                    Segment s = p[i];
                    DrawLineWithCap(TargetGraphics, UsingPen, s.Start.X + OffsetX, s.Start.Y + OffsetY, s.End.X + OffsetX, s.End.Y + OffsetY, brushToUse, capSizeToUse);
                }
                // Disposes only the per-stroke pen and brush created above. With the flag off, the
                // caller's pen is never disposed here and stays usable.
                if (UseLinesPenSettings)
                {
                    UsingPen.Dispose();
                    brushToUse.Dispose();
                }
            }
        }

        /// <summary>
        /// Bounding box of all segment end points, inclusive on both sides. An empty drawing gives
        /// an empty rectangle at the origin.
        /// </summary>
        public System.Drawing.Rectangle GetUsedRectangle()
        {
            // check if we have a path at all
            if (paths.Count == 0)
            {
                return new System.Drawing.Rectangle(0, 0, 0, 0);
            }

            // setup a bunch of variables
            int MinX, MinY, MaxX, MaxY;
            // Starting values: any coordinate below 50000 replaces MinX or MinY, and any
            // coordinate of 0 or above replaces MaxX or MaxY.
            MinX = 50000;
            MinY = 50000;
            MaxX = -1;
            MaxY = -1;
            foreach (Line p in paths)
            {
                for (int i = 0; i < p.Count; i++)
                {
                    Segment s = p[i];
                    if (s.Start.X < MinX) { MinX = s.Start.X; }
                    if (s.Start.X > MaxX) { MaxX = s.Start.X; }
                    if (s.End.X < MinX) { MinX = s.End.X; }
                    if (s.End.X > MaxX) { MaxX = s.End.X; }
                    if (s.Start.Y < MinY) { MinY = s.Start.Y; }
                    if (s.Start.Y > MaxY) { MaxY = s.Start.Y; }
                    if (s.End.Y < MinY) { MinY = s.End.Y; }
                    if (s.End.Y > MaxY) { MaxY = s.End.Y; }
                }
            }
            // Strokes without any segment leave the starting values, and give an empty rectangle.
            if (MinX > MaxX || MinY > MaxY)
            {
                return new System.Drawing.Rectangle(0, 0, 0, 0);
            }
            // The +1 is there because the bounds are inclusive: X from 10 to 19 gives a width of
            // 10, and a single point gives a 1 by 1 rectangle.
            return new System.Drawing.Rectangle(MinX, MinY, MaxX - MinX + 1, MaxY - MinY + 1);
        }

        /// <summary>
        /// Rotates the drawing 180 degrees by mirroring each point through the given size: with 200
        /// by 100, (10, 20) becomes (190, 80). Applying it twice with the same size restores the
        /// original points.
        /// </summary>
        public void Flip(int CurrentWidth, int CurrentHeight)
        {
            foreach (Line p in paths)
            {
                for (int i = 0; i < p.Count; i++)
                {
                    Segment s = p[i];
                    s.Start = new System.Drawing.Point(CurrentWidth - s.Start.X, CurrentHeight - s.Start.Y);
                    s.End = new System.Drawing.Point(CurrentWidth - s.End.X, CurrentHeight - s.End.Y);
                }
            }
        }
    }

    /// <summary>
    /// Drawing input driver. An existing picture value is handed to the sketch form as its starting
    /// image, and the result comes back as a "Drawing" blob.
    /// </summary>
    public class WinDeviceInputSketchpad : MFIDevice
    {
        #region Private Variables

        private Form parentForm;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize the sketchpad device
        /// </summary>
        /// <param name="ParentForm"></param>
        public WinDeviceInputSketchpad(Form ParentForm)
            : base()
        {
            this.parentForm = ParentForm;
        }

        #endregion

        #region Implementation of MFIDevice Interface

        /// <summary>
        /// Get the input device type - this is a drawing capture device
        /// </summary>
        public TelleRa.DeviceManager.IODeviceType DeviceType
        {
            get { return TelleRa.DeviceManager.IODeviceType.InputSketchPad; }
        }

        /// <summary>
        /// This device will always be avaiable
        /// </summary>
        public bool IsAvailableAndReady
        {
            get { return true; }
        }

        /// <summary>
        /// Get input data from a drawing capture panel
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="ExpectedDataType"></param>
        /// <returns></returns>
        public bool InputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType)
        {
            // Re-enters itself on the form's thread. Args[0] carries the ref Value back and is
            // copied out only on success.
            if (this.parentForm.InvokeRequired)
            {
                object[] Args = new object[] { Value, ExpectedDataType };
                bool retVal = (bool)this.parentForm.Invoke(new InputGetDataInvoke(this.InputGetData), Args);
                if (retVal == true)
                {
                    Value = (ResultValue)Args[0];
                }
                return retVal;
            }

            // check to see if we have an existing picture, and if so, pass it to the drawer
            System.Drawing.Bitmap startPicture = null;
            // Value itself must not be null. A non-null blob value that is a picture seeds the
            // pad; anything else starts it blank.
            if (Value.ValueType == TelleRa.AppRuntime.ResultValueType.Blob && Value.IsNull == false)
            {
                // get a picture from this input value
                ResultBlobValue tmpImage = (ResultBlobValue)Value.GetValueAsObject();
                if (tmpImage.IsPictureType == true)
                {
                    startPicture = tmpImage.GetAsBitmap();
                }
            }

            // show the drawer form
            frmSketchpadCapture myForm = new frmSketchpadCapture(startPicture);
            try
            {
                if (DialogResult.OK == myForm.ShowDialog(this.parentForm))
                {
                    // if the form returns a successful dialog result, build a new image from it
                    System.Drawing.Bitmap newImage = myForm.GetBitmap();
                    if (newImage == null)
                        return false;

                    // setup an output value for the returned image
                    ResultBlobValue image = new ResultBlobValue(newImage, "Drawing");
                    ResultValue returnedValue = new ResultValue(image, ExpectedDataType);
                    Value = returnedValue;
                    return true;
                }
                else
                {
                    // Cancel, like OK with nothing drawn on no picture, leaves Value as it was.
                    return false;
                }
            }
            finally
            {
                if (myForm != null)
                {
                    myForm.Dispose();
                }
            }
        }

        /// <summary>
        /// Get the name of this device
        /// </summary>
        public string Name
        {
            get { return "Default Sketchpad Driver"; }
        }

        /// <summary>
        /// No input devices allow for writing - this will always throw a 'not implemented exception'
        /// </summary>
        /// <param name="OutputParameters"></param>
        /// <returns></returns>
        public Object OutputSendData(object OutputParameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get the unique ID for this device (used when saving/loading data from the remote service)
        /// </summary>
        public string UniqueID
        {
            get { return "MF_WINDEVICE_INPUT_SKETCHPAD"; }
        }

        /// <summary>
        /// Get the version and author of this device driver
        /// </summary>
        /// <returns></returns>
        public string VersionAndAuthor
        {
            get { return "Version 1, TelleRa"; }
        }

        #endregion

    }
}
