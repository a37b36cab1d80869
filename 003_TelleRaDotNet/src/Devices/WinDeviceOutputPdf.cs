/*
 * Turns the pages and controls of a PrintOutputInfo into a PDF with PDFsharp, and returns the
 * finished file as a serialized blob. OutputSendData owns the flow. It creates or reuses the
 * PdfDocument kept in currentDoc, adds one page per requested page, and asks GetPageControls for
 * that page's controls, which may grow grids and move the controls below them. It then sends each
 * control to DrawShape, DrawStep, DrawGroupBox or DrawGrid inside its own saved graphics state.
 * While the config says KeepOpen, calls keep appending to the same document; the first call
 * without it saves, disposes and returns the file. Layout values arrive in inches and are
 * multiplied by 72 to become PDF points.
 */
using System;
using System.Collections.Generic;
using TelleRa;
using TelleRa.DeviceManager;
using TelleRa.DotNet.DeviceManager;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.ScreenDesign.LabelAlignments;
using System.Drawing;
using System.Drawing.Imaging;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.AppRuntime;
using TelleRa.AppRuntime;
using System.IO;
using PdfSharp.Pdf.Security;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// An output device whose ready state, name and identifier are fixed values; its input side is
    /// not supported. One instance holds at most one document under construction at a time, so
    /// successive OutputSendData calls on the same instance share that document.
    /// </summary>
    public class WinDeviceOutputPdf : MFIDevice, IDisposable
    {
        /// <summary>
        /// Kept only so Dispose can clear it; nothing else in this class reads it.
        /// </summary>
        private MFDeviceManager parentManager;

        /// <summary>
        /// The PDF being built across calls. It is null between documents, is set by the first
        /// OutputSendData of a document, and is reset to null after the document is saved or after
        /// any exception.
        /// </summary>
        private PdfDocument currentDoc;

        /// <summary>
        /// A static constructor, so these process-wide PDFsharp font settings are applied once,
        /// before the first instance or static member of this class is used.
        /// </summary>
        static WinDeviceOutputPdf()
        {
            // PDFsharp 6 looks up no fonts by itself: it takes the Windows fonts under Windows, and
            // any font it cannot find there or elsewhere is drawn with the Segoe WP fonts it ships.
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            // A fallback resolver that something else installed first is left in place; the
            // failsafe resolver is only a default.
            if (PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver == null)
                PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        public WinDeviceOutputPdf(MFDeviceManager ParentManager)
        {
            parentManager = ParentManager;
        }

        public IODeviceType DeviceType
        {
            get { return IODeviceType.OutputPrinter; }
        }

        /// <summary>
        /// Always throws, because this device only produces output and has no data to read.
        /// </summary>
        public bool InputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType)
        {
            throw new NotSupportedException();
        }

        public String Name
        {
            get { return "Windows PDF Writer Driver"; }
        }

        public bool IsAvailableAndReady
        {
            get { return true; }
        }

        /// <summary>
        /// Each call adds the pages of one PrintOutputInfo to currentDoc. It returns the serialized
        /// PDF blob when the config's KeepOpen is false, and null while the document stays open for
        /// more calls. Several calls with KeepOpen set, followed by one without it, therefore build
        /// a single multi-page file.
        /// </summary>
        public object OutputSendData(object OutputParameters)
        {
            PrintOutputInfo info = (PrintOutputInfo)OutputParameters;
            // The context bytes hold the PDF configuration; they are required on every call, not
            // just the first one.
            byte[] context = info.Context;
            if (context == null || context.Length == 0)
            {
                throw new Exception("The Windows PDF Writer cannot create a PDF file without the configuration context.");
            }

            // The config is parsed again on every call. Passwords and permissions are only applied
            // when a document is first created, but KeepOpen, AutoSize, FileName and
            // ScaledImageQuality come from the call being processed.
            CreatePdfConfig config = CreatePdfConfig.GetConfig(context);
            try
            {
                // Recorded before creation, because the closing-page rule below depends on whether
                // this call continues an existing document.
                bool docExisted = currentDoc != null;

                //If we have not yet created a doc, create it here
                if (!docExisted)
                {
                    currentDoc = new PdfDocument();

                    // Encryption is enabled when either password is set. A user password alone
                    // encrypts the file but leaves the permission flags untouched, since they are
                    // only set in the owner-password branch.
                    if (config.UserPassword.Length > 0 || config.OwnerPassword.Length > 0)
                    {
                        currentDoc.SecurityHandler.SetEncryptionToV2With128Bits();
                    }

                    if (config.UserPassword.Length > 0)
                    {
                        currentDoc.SecuritySettings.UserPassword = config.UserPassword;
                    }

                    // The copy, print and edit permissions are only applied with an owner
                    // password. Printing permission drives both the normal and the full-quality
                    // print flags.
                    if (config.OwnerPassword.Length > 0)
                    {
                        currentDoc.SecuritySettings.OwnerPassword = config.OwnerPassword;
                        currentDoc.SecuritySettings.PermitExtractContent = config.AllowCopyContent;
                        currentDoc.SecuritySettings.PermitFullQualityPrint = config.AllowPrintContent;
                        currentDoc.SecuritySettings.PermitPrint = config.AllowPrintContent;
                        currentDoc.SecuritySettings.PermitModifyDocument = config.AllowEditContent;
                    }
                }

                // PageCount is copied so the closing rule can lower it without changing info.
                uint pageCount = info.PageCount;

                //Special case for closing an open document - if the caller sends a single blank 
                //page without keeping the document open, then do not add that page.
                if (docExisted && !config.KeepOpen && pageCount == 1 && info.GetControlCount(0) == 0)
                {
                    pageCount = 0;
                }

                for (uint pageIdx = 0; pageIdx < pageCount; pageIdx++)
                {
                    // The size is reset from info on every page, because GetPageControls may
                    // enlarge it for the page it is measuring.
                    double pageWidthInches = info.PageWidth;
                    double pageHeightInches = info.PageHeight;

                    // The page is added before its size is known. Its width and height are set
                    // after GetPageControls has measured any grids, while the XGraphics for that
                    // page is still open.
                    PdfPage page = currentDoc.AddPage();

                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        //Get the print controls available for the current page.  This also
                        //handles auto size and growth of grid controls, if requested.
                        List<PrintOutputControl> pageControls = GetPageControls(gfx, info, pageIdx, config.AutoSize, ref pageWidthInches, ref pageHeightInches);

                        //Set the page size (grids can grow if auto-size enabled)
                        page.Width = new XUnit(pageWidthInches, XGraphicsUnit.Inch);
                        page.Height = new XUnit(pageHeightInches, XGraphicsUnit.Inch);

                        //Render all of the print controls
                        foreach (PrintOutputControl control in pageControls)
                        {
                            // Each control is drawn between Save and Restore, so clips and
                            // transforms set by one renderer cannot leak into the next. Control
                            // types without a case here are skipped but still get a save/restore
                            // pair.
                            XGraphicsState state = gfx.Save();
                            switch (control.ControlType)
                            {
                                case ControlType.Shape:
                                    DrawShape(gfx, control, config);
                                    break;
                                case ControlType.Step:
                                    DrawStep(gfx, control, config);
                                    break;
                                case ControlType.GroupBox:
                                    DrawGroupBox(gfx, control);
                                    break;
                                case ControlType.Grid:
                                    DrawGrid(gfx, control, config);
                                    break;
                            }
                            gfx.Restore(state);
                        }
                    }
                }

                // Saving happens only when the document is being closed. The bytes are taken from
                // a MemoryStream, the document is disposed, and currentDoc is cleared so the next
                // call starts a new file.
                if (!config.KeepOpen)
                {
                    MemoryStream docStream = new MemoryStream();
                    currentDoc.Save(docStream);
                    byte[] completeFile = docStream.ToArray();
                    currentDoc.Dispose();
                    currentDoc = null;
                    // The blob carries the configured file name and the type string "PDF". It is
                    // returned in MFSerializer's serialized form rather than as raw bytes.
                    ResultBlobValue resultBlob = new ResultBlobValue(config.FileName, completeFile, "PDF");
                    return MFSerializer.Serialize(resultBlob);
                }
                else
                {
                    // Null tells the caller the document is still open and more pages are
                    // expected.
                    return null;
                }
            }
            catch
            {
                // Any failure throws the partial document away and rethrows. A later call
                // therefore starts a new document instead of appending to a half-written one, and
                // pages added by earlier KeepOpen calls are lost.
                if (currentDoc != null)
                {
                    currentDoc.Dispose();
                    currentDoc = null;
                }

                throw;
            }
        }

        public String UniqueID
        {
            get { return "MF_WINDEVICE_OUTPUT_PDF"; }
        }

        public String VersionAndAuthor
        {
            get { return "Version 1, TelleRa"; }
        }

        #region IDisposable Members

        /// <summary>
        /// Only the manager reference is cleared here; currentDoc is not touched.
        /// </summary>
        public void Dispose()
        {
            //Clean up stuff declared as the instance-level here.
            parentManager = null;
        }

        #endregion

        #region Page and Control Layout logic

        /// <summary>
        /// Returns the page's controls in reverse fetch order. When AutoSizeGrids is set, each
        /// control's Height is first replaced by its measured height, and a grid taller than its
        /// box pushes the page and every control starting at or below the grid's old bottom
        /// downward. PageWidthInches is passed by ref but never changed here; only PageHeightInches
        /// grows.
        /// </summary>
        private List<PrintOutputControl> GetPageControls(XGraphics Graphics, PrintOutputInfo OutputInfo, uint PageIndex, Boolean AutoSizeGrids, ref Double PageWidthInches, ref Double PageHeightInches)
        {
            Boolean anyGrids = false;
            List<PrintOutputControl> controlArray = new List<PrintOutputControl>();
            uint controlCount = OutputInfo.GetControlCount(PageIndex);
            PrintOutputControl curControl;

            //Fetch controls, determine whether any grids are present
            for (uint controlIdx = 0; controlIdx < controlCount; controlIdx++)
            {
                curControl = OutputInfo.GetPrintControl(PageIndex, controlIdx);
                if (curControl.ControlType == ControlType.Grid)
                {
                    anyGrids = true;
                }
                controlArray.Add(curControl);
            }

            // With AutoSize off, or with no grid on the page, controls keep the heights and
            // positions given by OutputInfo.
            if (AutoSizeGrids == true)
            {
                if (anyGrids == true)
                {
                    //Evaluate the size of each grid on the page as it is expected to render
                    //and calculate the extra height needed.  Then adjust the page so it is 
                    //well-defined.

                    //All controls lower on the page than the expanded grid must be moved down
                    int numControls = controlArray.Count;
                    // Controls are handled in fetch order. A control moved down by an earlier grid
                    // is measured and compared with its new Y, so growth from several grids
                    // stacks.
                    for (int idx = 0; idx < numControls; idx++)
                    {
                        // GetActualHeight returns the stored Height for anything that is not a
                        // grid, so only grids can trigger the growth below.
                        double measuredHeight = GetActualHeight(Graphics, controlArray[idx]);
                        if (measuredHeight > controlArray[idx].Height)
                        {
                            double heightDiff = measuredHeight - controlArray[idx].Height;
                            double controlBottom = controlArray[idx].Y + controlArray[idx].Height;

                            //Adjust the height of our page.
                            PageHeightInches += heightDiff;

                            //Move controls that are lower than our boundary
                            for (int otherCtlIdx = 0; otherCtlIdx < numControls; otherCtlIdx++)
                            {
                                // Only controls whose top is at or below the grown control's old
                                // bottom are moved. A control that starts beside or overlaps the
                                // grid stays where it is. For example, a grid at Y 1.0 with Height
                                // 2.0 that measures 2.5 moves a control at Y 3.0 to Y 3.5 and
                                // makes the page 0.5 inch taller.
                                if (controlArray[otherCtlIdx] != controlArray[idx] && controlArray[otherCtlIdx].Y >= controlBottom)
                                {
                                    controlArray[otherCtlIdx].Y += heightDiff;
                                }
                            }
                        }

                        // Applied even when the measured height is smaller, so a grid can also
                        // shrink. The page and the other controls do not move up in that case.
                        controlArray[idx].Height = measuredHeight;
                    }
                }
            }

            //Note that multiple PDF page sections will not get specific PDF drawing commands stacked with the 
            //bottom section on top, which our client controls expect.  To solve this, simply reverse the control
            //rendering list so things render consistently in any page section we expose.
            controlArray.Reverse();

            return controlArray;
        }

        /// <summary>
        /// Returns, in inches, the height a grid will take when DrawGrid draws it. The row heights
        /// here match DrawGridHeader and DrawDataRow, converted from points by dividing by 72. Any
        /// exception falls back to the control's stored Height.
        /// </summary>
        private static double GetActualHeight(XGraphics Graphics, PrintOutputControl Control)
        {
            if (Control.ControlType != ControlType.Grid)
            {
                return Control.Height;
            }

            GridStyle style;
            double measuredHeight;

            try
            {
                style = Control.GridStyle;

                //All sizes here are in inches.
                double area_line_thickness = 0.5 * 0.015625;
                // "Xj_" is measured so the height covers both tall and descending glyphs.
                // MeasureString returns points, and dividing by 72 gives inches: a 12-point
                // measured height becomes about 0.1667 inch.
                double fontHeight = Graphics.MeasureString("Xj_", GetFont(Control.Font)).Height / 72;
                double headerHeight = fontHeight + area_line_thickness + 0.04166;
                double dataRowHeight = fontHeight + 0.04166;

                // A positive DataRowHeight from the style overrides the font-based row height; it
                // is divided by 96 here, as DrawDataRow does, to get inches.
                if (Control.GridStyle.DataRowHeight > 0)
                {
                    dataRowHeight = ((float)style.DataRowHeight) / 96F;
                }

                measuredHeight = 0;
                if (style.ShowHeader == true)
                {
                    measuredHeight += headerHeight;
                }
                // Row 0 of the grid values feeds the header, so the data rows number
                // GridValueRowCount minus 1. For example, with a 0.1667-inch font, a shown header
                // and 5 value rows: 0.1667 + 0.0078 + 0.0417 = 0.2162 for the header, plus 4 ×
                // 0.2083 for the rows, gives about 1.05 inches.
                measuredHeight += (Control.GridValueRowCount - 1) * dataRowHeight;
            }
            catch
            {
                //Fail-safe, should never get executed.
                measuredHeight = Control.Height;
            }

            return measuredHeight;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Converts the control's inch-based box to PDF points at 72 points per inch; a control at
        /// X 1.5 starts at 108 points.
        /// </summary>
        private static XRect GetControlPDFRect(PrintOutputControl Control)
        {
            return new XRect(Control.X * 72, Control.Y * 72, Control.Width * 72, Control.Height * 72);
        }

        /// <summary>
        /// The same inch-to-point conversion for a System.Drawing RectangleF.
        /// </summary>
        private static XRect InchesToPDFPoints(RectangleF Rect)
        {
            return new XRect(Rect.X * 72, Rect.Y * 72, Rect.Width * 72, Rect.Height * 72);
        }

        private static Double InchesToPDFPoints(Double Size)
        {
            return Size * 72;
        }

        /// <summary>
        /// Builds the fill brush for a control, or returns null when there is nothing to paint.
        /// Without a blend color, a set, non-transparent BackColor gives a solid brush. With a
        /// blend color, the result is null only when both colors are transparent or empty, a solid
        /// brush when the two colors are equal, and otherwise a vertical gradient from BackColor at
        /// the top of BackgroundArea to BackColorBlend at its bottom.
        /// </summary>
        private static XBrush GetBackColorBrush(XRect BackgroundArea, Color BackColor, Color BackColorBlend)
        {
            if (BackColorBlend.IsEmpty)
            {
                if (!BackColor.IsEmpty && BackColor != Color.Transparent)
                {
                    return new XSolidBrush(BackColor.ToXColor());
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // A transparent blend with a visible BackColor is not dropped here; it falls
                // through to the gradient, which fades from BackColor to transparent.
                if (BackColorBlend == Color.Transparent)
                {
                    if (BackColor.IsEmpty || BackColor == Color.Transparent)
                    {
                        //Both transparent, return.
                        return null;
                    }
                }

                if (BackColor == BackColorBlend)
                {
                    return new XSolidBrush(BackColor.ToXColor());
                }
                else
                {
                    // The gradient is bound to BackgroundArea, so callers that fill a smaller
                    // rectangle than the one they pass here only show part of the colour range.
                    return new XLinearGradientBrush(BackgroundArea, BackColor.ToXColor(), BackColorBlend.ToXColor(), XLinearGradientMode.Vertical);
                }
            }
        }
            
        /// <summary>
        /// Maps a System.Drawing font onto an XFont with the same family name, size and style
        /// flags. Unicode encoding is requested, with the font always embedded in the PDF.
        /// </summary>
        private static XFont GetFont(Font Font)
        {
            XFontStyleEx style = XFontStyleEx.Regular;
            if (Font.Bold == true)
                style = style | XFontStyleEx.Bold;
            if (Font.Italic == true)
                style = style | XFontStyleEx.Italic;
            if (Font.Underline == true)
                style = style | XFontStyleEx.Underline;
            if (Font.Strikeout == true)
                style = style | XFontStyleEx.Strikeout;

            // Font.Size is passed as it stands; DrawFancyText builds its fonts from SizeInPoints
            // so the value given here is in points.
            return new XFont(Font.FontFamily.Name, Font.Size, style, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode, PdfSharp.Pdf.PdfFontEmbedding.Always));
        }

        /// <summary>
        /// Only Left, Right and Center are mapped; any other LabelAlignment throws.
        /// </summary>
        private static XStringAlignment GetAlignment(LabelAlignment Alignment)
        {
            if (Alignment == LabelAlignment.Left)
            {
                return XStringAlignment.Near;
            }
            else if (Alignment == LabelAlignment.Right)
            {
                return XStringAlignment.Far;
            }
            else if (Alignment == LabelAlignment.Center)
            {
                return XStringAlignment.Center;
            }
            else
            {
                throw new Exception("Unknown label alignment.");
            }
        }

        /// <summary>
        /// A null brush means no background, so nothing is drawn. Gradient fills are wrapped in
        /// their own Save/Restore for the reason given below; solid fills are drawn directly.
        /// </summary>
        private static void DrawFillBackground(XGraphics Graphics, XBrush Brush, XRect Rectangle)
        {
            if (Brush == null)
            {
                //Brush cannot be erased, drop out
                return;
            }
            else if (Brush is XLinearGradientBrush)
            {
                //Push state - this seems to be required to flush a linear gradient, otherwise the brush
                //will get shifted to 0,0 env within the page and not clipped to the rectangle.
                XGraphicsState state = Graphics.Save();
                Graphics.DrawRectangle(Brush, Rectangle);
                Graphics.Restore(state);
            }
            else
            {
                Graphics.DrawRectangle(Brush, Rectangle);
            }
        }

        #endregion

        #region Actual MF renderers

        /// <summary>
        /// Draws one shape control. Lines and borders take their thickness from LineWidth in
        /// inches, and a zero width draws no line or border at all. Rectangles, labels and images
        /// shrink their box by half the line width, so the whole stroke stays inside the control's
        /// bounds.
        /// </summary>
        private static void DrawShape(XGraphics Graphics, PrintOutputControl Control, CreatePdfConfig PDFConfig)
        {
            XRect bounds = GetControlPDFRect(Control);
            XPen drawPen = null;
            XBrush fillBrush = null;

            switch (Control.ShapeStyle)
            {
                case ShapeStyle.HorizontalLine:
                    {
                        // PDF coordinates are at the middle of a line

                        if (Control.LineWidth > 0)
                        {
                            // The stroke is centred on the line's coordinate, so moving it down by
                            // half the width puts its top edge on the control's top. A 1/72-inch
                            // line is 1 point wide and is drawn at Y + 0.5.
                            double halfWidth = InchesToPDFPoints(Control.LineWidth) / 2;
                            drawPen = new XPen(Control.ForeColor.ToXColor(), InchesToPDFPoints(Control.LineWidth));

                            Graphics.DrawLine(drawPen, bounds.X, bounds.Y + halfWidth, bounds.Right, bounds.Y + halfWidth);
                        }
                        break;
                    }

                case ShapeStyle.VerticalLine:
                    {
                        // PDF coordinates are at the middle of a line
                        if (Control.LineWidth > 0)
                        {
                            double halfWidth = InchesToPDFPoints(Control.LineWidth) / 2;
                            drawPen = new XPen(Control.ForeColor.ToXColor(), InchesToPDFPoints(Control.LineWidth));

                            // As for horizontal lines, shifting right by half the width keeps the
                            // stroke's left edge on the control's left.
                            Graphics.DrawLine(drawPen, bounds.X + halfWidth, bounds.Y, bounds.X + halfWidth, bounds.Bottom);
                        }
                        break;
                    }

                case ShapeStyle.Rectangle:
                    {
                        XRect adjBounds = bounds;
                        if (Control.LineWidth > 0)
                        {
                            // Inflating by minus half the pen width pulls the path inward. For a
                            // 2-point pen the rectangle shrinks by 1 point on each side, so the
                            // stroke's outer edge lands on the original bounds.
                            double transformOffset = -1.0 * ((InchesToPDFPoints(Control.LineWidth) / 2));
                            adjBounds.Inflate(transformOffset, transformOffset);
                            drawPen = new XPen(Control.ForeColor.ToXColor(), InchesToPDFPoints(Control.LineWidth));
                        }

                        fillBrush = GetBackColorBrush(adjBounds, Control.BackColor, Control.BackColorBlend);
                        // The fill is drawn before the border so the border stays visible on top
                        // of it.
                        if (Control.CornerWidth == 0)
                        {
                            // Regular rectangles
                            DrawFillBackground(Graphics, fillBrush, adjBounds);

                            if (Control.LineWidth > 0)
                            {
                                Graphics.DrawRectangle(drawPen, adjBounds);
                            }
                        }
                        else
                        {
                            // Rounded corners
                            XSize roundSize = new XSize(InchesToPDFPoints(Control.CornerWidth), InchesToPDFPoints(Control.CornerWidth));

                            // The rounded path does not go through DrawFillBackground, so a null
                            // brush is checked here. CornerWidth is used for both the width and
                            // the height of the corner size.
                            if (fillBrush != null)
                            {
                                Graphics.DrawRoundedRectangle(fillBrush, adjBounds, roundSize);
                            }

                            if (Control.LineWidth > 0)
                            {
                                Graphics.DrawRoundedRectangle(drawPen, adjBounds, roundSize);
                            }
                        }

                        break;
                    }

                case ShapeStyle.Label:
                    {
                        // Two boxes are kept: adjBounds for the border path and background, and
                        // adjTextBounds, which is inset by a further half width so text starts
                        // inside the inner edge of the border.
                        XRect adjBounds = bounds;
                        XRect adjTextBounds = bounds;
                        if (Control.LineWidth > 0)
                        {
                            double transformOffset = -1.0 * ((InchesToPDFPoints(Control.LineWidth) / 2));
                            adjBounds.Inflate(transformOffset, transformOffset);
                            adjTextBounds = adjBounds;
                            adjTextBounds.Inflate(transformOffset, transformOffset);
                            drawPen = new XPen(Control.ForeColor.ToXColor(), InchesToPDFPoints(Control.LineWidth));
                        }

                        // The brush is built on the full bounds while the fill uses adjBounds, so
                        // a gradient spans the whole control, including the strip under the
                        // border.
                        fillBrush = GetBackColorBrush(bounds, Control.BackColor, Control.BackColorBlend);

                        // "<BR>" in the value is turned into a CR-LF pair, which XTextFormatter
                        // breaks into separate lines.
                        string textBoxValue = Control.StringPrintValue.Replace("<BR>", "\r\n");

                        DrawFillBackground(Graphics, fillBrush, adjBounds);

                        if (Control.LineWidth > 0)
                        {
                            Graphics.DrawRectangle(drawPen, adjBounds);
                        }

                        // XTextFormatter wraps the text inside adjTextBounds; only the horizontal
                        // alignment follows LabelAlignment, and text always starts at the top.
                        XTextFormatter formatter = new XTextFormatter(Graphics);
                        formatter.Alignment = XParagraphAlignment.Left;
                        if (Control.LabelAlignment == LabelAlignment.Center)
                        {
                            formatter.Alignment = XParagraphAlignment.Center;
                        }
                        else if (Control.LabelAlignment == LabelAlignment.Right)
                        {
                            formatter.Alignment = XParagraphAlignment.Right;
                        }

                        formatter.DrawString(textBoxValue, GetFont(Control.Font), new XSolidBrush(Control.ForeColor.ToXColor()), adjTextBounds);

                        break;
                    }

                case ShapeStyle.Image:
                    {
                        XRect adjBounds = bounds;
                        XRect adjTextBounds = bounds;
                        if (Control.LineWidth > 0)
                        {
                            double transformOffset = -1.0 * ((InchesToPDFPoints(Control.LineWidth) / 2));
                            adjBounds.Inflate(transformOffset, transformOffset);
                            adjTextBounds = adjBounds;
                            adjTextBounds.Inflate(transformOffset, transformOffset);
                            drawPen = new XPen(Control.ForeColor.ToXColor(), InchesToPDFPoints(Control.LineWidth));
                        }

                        fillBrush = GetBackColorBrush(bounds, Control.BackColor, Control.BackColorBlend);
                        // LabelAlignment sets the image's horizontal placement; vertically it is
                        // always centred in the zoom call below.
                        StringAlignment imgAlign = StringAlignment.Near;
                        if (Control.LabelAlignment == LabelAlignment.Center)
                        {
                            imgAlign = StringAlignment.Center;
                        }
                        else if (Control.LabelAlignment == LabelAlignment.Right)
                        {
                            imgAlign = StringAlignment.Far;
                        }

                        Bitmap imgValue = Control.Image;
                        // With image scaling on, an image larger than the control is resampled to
                        // the control's size in inches before embedding; it may also come back
                        // unchanged (see DownscaleImage).
                        if (PDFConfig.ScaledImageQuality > 0)
                        {
                            imgValue = DownscaleImage(imgValue, Control.Width, Control.Height, PDFConfig);
                        }
                        
                        DrawFillBackground(Graphics, fillBrush, adjBounds);

                        if (Control.LineWidth > 0)
                        {
                            Graphics.DrawRectangle(drawPen, adjBounds);
                        }

                        if (imgValue != null)
                        {
                            XImage mfImage = PdfSharpGdi.FromGdiPlusImage(imgValue);

                            double pageWidth = mfImage.PointWidth;
                            double pageHeight = mfImage.PointHeight;

                            // The image's size in points sets its aspect ratio, and
                            // CalculateZoomedRect fits it into the text box with the chosen
                            // horizontal alignment and vertical centring.
                            RectangleF imageZoomRect = UI.CalculateZoomedRect(adjTextBounds.ToRectangleF(), pageWidth, pageHeight, imgAlign, StringAlignment.Center, 1.0);

                            Graphics.DrawImage(mfImage, imageZoomRect.ToXRect());
                        }

                        break;
                    }

            }
        }

        /// <summary>
        /// Draws a frame whose top edge is broken where the label sits, with the label drawn over
        /// that gap. A null or empty label returns before anything is drawn, so neither the
        /// background nor the frame appears.
        /// </summary>
        private static void DrawGroupBox(XGraphics Graphics, PrintOutputControl Control)
        {
            String groupLabel = Control.StringPrintValue;
            if (groupLabel == null || groupLabel.Length == 0)
                return;

            XBrush backBrush;
            XRect totalRect = GetControlPDFRect(Control);

            backBrush = GetBackColorBrush(totalRect, Control.BackColor, Control.BackColorBlend);

            XPen linePen = new XPen(Control.ForeColor.ToXColor(), 0.75);
            XBrush textBrush = new XSolidBrush(Control.ForeColor.ToXColor());
            XFont font = GetFont(Control.Font);

            XStringFormat strFormat = new XStringFormat();
            strFormat.Alignment = GetAlignment(LabelAlignment.Left);
            // The label is measured with the same left-aligned format it is later drawn with, so
            // the gap in the top line matches the text.
            SizeF measuredSize = Graphics.MeasureString(groupLabel, font, strFormat).ToSizeF();

            // The label starts 9 points in from the box's left edge and is exactly as wide and
            // tall as the measured text.
            XRect textRect = new XRect(totalRect.Left + 9, totalRect.Top, measuredSize.Width, measuredSize.Height);

            // A label wider than the box is cut down to the box width less 9.72 points, and the
            // clip below crops the text to that width.
            if (textRect.Right > totalRect.Right)
            {
                textRect.Width = totalRect.Width - 9.72;
            }

            // The frame starts half a label height below the control's top, so the top line passes
            // through the middle of the label. For a 12-point-high label the frame starts 6 points
            // down.
            XRect boxRect = new XRect(totalRect.Left, totalRect.Top + textRect.Height / 2, totalRect.Width, totalRect.Height - (textRect.Height / 2));

            //Fill the total designated rectangle with back color, 
            //build box without plugging actual corners or
            //overriding back fill if any.
            DrawFillBackground(Graphics, backBrush, totalRect);

            //Draw box
            Graphics.DrawLine(linePen, boxRect.Left, boxRect.Top, textRect.Left, boxRect.Top);
            // The top edge is drawn as two segments, from the left corner to the label's left edge
            // and from the label's right edge to the right corner, leaving a gap behind the text.
            Graphics.DrawLine(linePen, textRect.Right, boxRect.Top, boxRect.Right, boxRect.Top);
            Graphics.DrawLine(linePen, boxRect.Right, boxRect.Top, boxRect.Right, boxRect.Bottom);
            Graphics.DrawLine(linePen, boxRect.Right, boxRect.Bottom, boxRect.Left, boxRect.Bottom);
            Graphics.DrawLine(linePen, boxRect.Left, boxRect.Bottom, boxRect.Left, boxRect.Top);

            //Draw text
            //We need to clip the drawing for this text, otherwise the top lines of the font may not 
            //be perfectly clipped.  This is a known behavior of the pdf-sharp library.
            XGraphicsState state = Graphics.Save();
            Graphics.IntersectClip(textRect);
            Graphics.DrawString(groupLabel, font, textBrush, textRect, strFormat);
            Graphics.Restore(state);

        }

        /// <summary>
        /// Draws one step control, choosing among checkbox, image-like styles and a text default by
        /// StepStyle. Every branch fills the control's background first, unless the brush is null.
        /// </summary>
        private static void DrawStep(XGraphics Graphics, PrintOutputControl Control, CreatePdfConfig PDFConfig)
        {
            XRect controlArea = GetControlPDFRect(Control);
            XBrush backBrush = GetBackColorBrush(controlArea, Control.BackColor, Control.BackColorBlend);

            switch (Control.StepStyle)
            {
                case StepStyle.CheckBox:
                    {
                        string dataValue = Control.StringPrintValue;
                        Boolean checkboxSelected = false;

                        // Only null, an empty string and "0" count as unchecked; any other value,
                        // including "false", draws the checked state.
                        switch (dataValue)
                        {
                            case null:
                            case "":
                            case "0":
                                break;
                            default:
                                checkboxSelected = true;
                                break;
                        }

                        XImage resultImage;
                        XRect resultPosition;
                        // Custom images are used only when both the normal and the down image are
                        // set; either one missing falls back to the built-in checkbox images.
                        if (Control.Image != null && Control.ImageDown != null)
                        {
                            //Read the explicit checkbox state images off the control itself
                            resultImage = PdfSharpGdi.FromGdiPlusImage(checkboxSelected ? Control.ImageDown : Control.Image);
                            resultPosition = UI.CalculateZoomedRect(controlArea.ToRectangleF(), resultImage.PointWidth, resultImage.PointHeight, StringAlignment.Near, StringAlignment.Near, 1.0).ToXRect();
                        }
                        else
                        {
                            //Use our default WinForms checkbox images to get started.
                            resultImage = PdfSharpGdi.FromGdiPlusImage(checkboxSelected ? Utility.ImageCheckboxChecked : Utility.ImageCheckboxUnchecked);
                            // Convert.ToInt32 rounds 13.5 to the even number 14, so the built-in
                            // checkbox is drawn 14 by 14 points at the control's top-left corner.
                            int resultWidth = Convert.ToInt32(13.5);
                            resultPosition = new XRect(controlArea.Left, controlArea.Top, resultWidth, resultWidth);
                        }

                        DrawFillBackground(Graphics, backBrush, controlArea);

                        Graphics.DrawImage(resultImage, resultPosition);

                        break;
                    }

                // These four styles all draw a bitmap. For barcodes the bitmap is generated from
                // StringPrintValue; for the others it is ImagePrintValue. They differ only in
                // where the image is placed below.
                case StepStyle.Barcode:
                case StepStyle.ImageOnlyZoom:
                case StepStyle.DigitalSignature:
                case StepStyle.Drawing:
                    {
                        DrawFillBackground(Graphics, backBrush, controlArea);

                        Bitmap imagePrintValue = null;

                        if (Control.StepStyle == StepStyle.Barcode)
                        {
                            try
                            {
                                // No barcode is generated for an empty value, so imagePrintValue
                                // stays null. If generation throws, the exception message is drawn
                                // in black inside the control area instead.
                                if (Control.StringPrintValue != null && Control.StringPrintValue.Length > 0)
                                {
                                    imagePrintValue = BarcodeMaker.MFBarcodeMaker.CreateBarcode(Control.StringPrintValue, Control.BarcodeOptions, Control.Width, Control.Height, 72, 72);
                                }
                            }
                            catch (Exception ex)
                            {
                                XFont font = GetFont(Control.Font);
                                XTextFormatter formatter = new XTextFormatter(Graphics);
                                formatter.DrawString("Error generating barcode: " + ex.Message, font, new XSolidBrush(Color.Black.ToXColor()), controlArea);
                            }
                        }
                        else
                        {
                            imagePrintValue = Control.ImagePrintValue;
                            if (PDFConfig.ScaledImageQuality > 0)
                            {
                                imagePrintValue = DownscaleImage(imagePrintValue, Control.Width, Control.Height, PDFConfig);
                            }
                        }

                        XImage mfImage;
                        XRect imageZoomRect;
                        XGraphicsState imgState;
                        StringAlignment imgAlign;

                        // When there is no image, the string value is drawn as plain black text.
                        // A null or empty string value draws nothing.
                        if (imagePrintValue != null)
                        {
                            mfImage = PdfSharpGdi.FromGdiPlusImage(imagePrintValue);

                            imageZoomRect = controlArea;

                            imgState = Graphics.Save();

                            // Each style is placed inside its own saved state, so the clip used
                            // for signatures is undone by the Restore after DrawImage.
                            if (Control.StepStyle == StepStyle.Barcode)
                            {
                                //Draw the image within the control area
                                imageZoomRect = UI.CalculateZoomedRect(controlArea.ToRectangleF(), mfImage.PointWidth, mfImage.PointHeight, StringAlignment.Near, StringAlignment.Near, 0).ToXRect();
                            }
                            else if (Control.StepStyle == StepStyle.ImageOnlyZoom)
                            {
                                //Align the image horizontally per the label alignment, at the top of the control area.
                                imgAlign = StringAlignment.Near;
                                if (Control.LabelAlignment == LabelAlignment.Center)
                                {
                                    imgAlign = StringAlignment.Center;
                                }
                                else if (Control.LabelAlignment == LabelAlignment.Right)
                                {
                                    imgAlign = StringAlignment.Far;
                                }
                                imageZoomRect = UI.CalculateZoomedRect(controlArea.ToRectangleF(), mfImage.PointWidth, mfImage.PointHeight, imgAlign, StringAlignment.Near, 0).ToXRect();
                            }
                            else if (Control.StepStyle == StepStyle.DigitalSignature)
                            {
                                //Max align left top
                                imageZoomRect = new XRect(controlArea.Left, controlArea.Top, mfImage.PointWidth, mfImage.PointHeight);
                                // A signature keeps its natural point size from the top-left
                                // corner, and the clip cuts off whatever extends past the control.
                                Graphics.IntersectClip(controlArea);
                            }
                            else if (Control.StepStyle == StepStyle.Drawing)
                            {
                                //Fill the whole control area
                                imageZoomRect = controlArea;
                            }

                            Graphics.DrawImage(mfImage, imageZoomRect);

                            Graphics.Restore(imgState);
                        }
                        else if (Control.StringPrintValue != null && Control.StringPrintValue.Length > 0)
                        {
                            //Failsafe, should not happen
                            XTextFormatter formatter = new XTextFormatter(Graphics);
                            formatter.DrawString(Control.StringPrintValue, GetFont(Control.Font), new XSolidBrush(Color.Black.ToXColor()), controlArea);
                        }
                        break;
                    }

                default:
                    {
                        DrawFillBackground(Graphics, backBrush, controlArea);

                        string textValue = Control.StringPrintValue;
                        if (textValue != null && textValue.Length > 0)
                        {
                            XTextFormatter formatter = new XTextFormatter(Graphics);
                            formatter.Alignment = XParagraphAlignment.Left;
                            if (Control.LabelAlignment == LabelAlignment.Center)
                            {
                                formatter.Alignment = XParagraphAlignment.Center;
                            }
                            else if (Control.LabelAlignment == LabelAlignment.Right)
                            {
                                formatter.Alignment = XParagraphAlignment.Right;
                            }
                            formatter.DrawString(Control.StringPrintValue, GetFont(Control.Font), new XSolidBrush(Control.ForeColor.ToXColor()), controlArea);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws a grid clipped to the control's box: first the unused-area colour over the whole
        /// box, then the header row if shown, then data rows from value row 1 until the box bottom
        /// or the last row. Column widths come from the style in pixels at 96 per inch, converted
        /// to points, with hidden columns and columns past the right edge given width 0.
        /// </summary>
        private static void DrawGrid(XGraphics Graphics, PrintOutputControl Control, CreatePdfConfig PDFConfig)
        {
            XRect controlArea = GetControlPDFRect(Control);

            GridStyle gridStyle = Control.GridStyle;
            uint GridValueRowCount = Control.GridValueRowCount;

            //determine sizes of columns
            double totalWidth = 0;
            // Each entry is a column's width in points, and 0 means the column is skipped.
            // DrawGridHeader and DrawDataRow rely on that when walking the array.
            double[] columnWidths = new double[gridStyle.ColumnCount];
            for (uint colIdx = 0; colIdx < gridStyle.ColumnCount; colIdx++)
            {
                // Once the running width has reached the box width, every later column gets 0 even
                // if it is not hidden.
                if (gridStyle.GetGridColumnStyle(colIdx).Hidden || totalWidth >= controlArea.Width)
                {
                    columnWidths[colIdx] = 0;
                    continue;
                }

                // Pixels divided by 96 gives inches, and times 72 gives points; a 96-pixel column
                // is 72 points wide.
                columnWidths[colIdx] = InchesToPDFPoints((double)((float)gridStyle.GetGridColumnStyle(colIdx).Width / 96F));
                totalWidth += columnWidths[colIdx];

                // The column that crosses the right edge is trimmed to fit. In a 200-point box
                // with three 72-point columns, the third becomes 56 points and the rest are zero.
                if (totalWidth > controlArea.Width)
                {
                    columnWidths[colIdx] -= totalWidth - controlArea.Width;
                    totalWidth = controlArea.Width;
                }
            }

            //Adjust for extended column if widths do not match missing width.
            if (gridStyle.ExtendedColumn > 0 && totalWidth < controlArea.Width)
            {
                // ExtendedColumn counts the on-screen grid's columns, whose column 0 is the row-drag
                // handle, so it is 1-based here and 0 or -1 means none. The remaining width is
                // added to that column.
                columnWidths[gridStyle.ExtendedColumn - 1] += controlArea.Width - totalWidth;
            }

            // Everything the grid draws, including rows that overrun the bottom, is clipped to the
            // control box. The finally block restores the clip even if drawing throws.
            XGraphicsState gridArea = Graphics.Save();
            Graphics.IntersectClip(controlArea);

            try
            {
                //Draw the "canvas" for the excess space to the right of the body
                Graphics.DrawRectangle(new XSolidBrush(gridStyle.UnusedAreaColor.ToXColor()), controlArea);

                //Draw the header, if desired.
                double rowY = controlArea.Top;
                // DrawGridHeader and DrawDataRow each return the Y where the next row starts,
                // which feeds the loop's bottom test.
                if (gridStyle.ShowHeader == true)
                {
                    rowY = DrawGridHeader(Graphics, gridStyle, Control, controlArea.Left, rowY, columnWidths, PDFConfig);
                }
                //Draw visible data rows
                for (uint valueRow = 1; rowY <= controlArea.Bottom && valueRow < GridValueRowCount; valueRow++)
                {
                    // A row is started while its top is at or above the box bottom, so the last
                    // row can be partly drawn and cut off by the clip.
                    rowY = DrawDataRow(Graphics, gridStyle, Control, valueRow, controlArea.Left, rowY, columnWidths, PDFConfig);
                }

                //Draw outer border, if desired.
                if (gridStyle.ShowBorder)
                {
                    // The border is 1/128 inch (0.5625 points). Insetting by half its width keeps
                    // the stroke fully inside the clip, so it is not halved at the edges.
                    double lineWidth = InchesToPDFPoints(0.5 * 0.015625);
                    double inflateSize = -1.0 * (lineWidth / 2);
                    controlArea.Inflate(inflateSize, inflateSize);
                    Graphics.DrawRectangle(new XPen(Color.Black.ToXColor(), lineWidth), controlArea);
                }
            }
            finally
            {
                Graphics.Restore(gridArea);
            }
        }

        /// <summary>
        /// Draws the header row from value row 0 and returns the Y just below it. Its height
        /// matches the header height in GetActualHeight: text height plus 0.04166 inch plus one
        /// line thickness, all in points.
        /// </summary>
        private static double DrawGridHeader(XGraphics Graphics, GridStyle GridStyle, PrintOutputControl Control, double Left, double Top, double[] ColumnWidths, CreatePdfConfig PDFConfig)
        {
            double area_line_thickness = InchesToPDFPoints(0.5 * 0.015625);
            // The row height follows the grid's font through the "Xj_" sample, the same sample
            // GetActualHeight uses.
            double contentHeight = Graphics.MeasureString("Xj_", GetFont(Control.Font)).Height;
            double rectHeight = contentHeight + InchesToPDFPoints(0.04166) + area_line_thickness;

            double currentX = Left;
            for (uint columnIdx = 0; columnIdx < ColumnWidths.Length; columnIdx++)
            {
                double columnWidth = ColumnWidths[columnIdx];

                if (columnWidth <= 0)
                {
                    continue;
                }

                XRect cellRectangle = new XRect(currentX, Top, columnWidth, rectHeight);

                // Value columns are 1-based, so array index 0 reads column 1; this matches the
                // ExtendedColumn shift in DrawGrid.
                GridDisplayInfo cellDisplayInfo = Control.GetGridPrintValue(0, columnIdx + 1);

                DrawGridDisplayInfo(Graphics, Control.Font, cellDisplayInfo, cellRectangle, GridStyle, PDFConfig);

                currentX += columnWidth;
            }

            return Top + rectHeight;
        }

        /// <summary>
        /// Draws one data row and returns the Y for the next row. The height is text height plus
        /// 0.04166 inch, or the style's DataRowHeight in pixels at 96 per inch when that is
        /// positive, which matches GetActualHeight.
        /// </summary>
        private static double DrawDataRow(XGraphics Graphics, GridStyle GridStyle, PrintOutputControl Control, uint DataRow, double Left, double Top, double[] ColumnWidths, CreatePdfConfig PDFConfig)
        {
            double contentHeight = Graphics.MeasureString("Xj_", GetFont(Control.Font)).Height;
            contentHeight = contentHeight + InchesToPDFPoints(0.04166);

            double rectHeight = contentHeight;

            // Control.GridStyle is tested here, but the height is read from the GridStyle
            // parameter; DrawGrid passes the same style object for both.
            if (Control.GridStyle.DataRowHeight > 0)
            {
                rectHeight = InchesToPDFPoints(((float)GridStyle.DataRowHeight) / 96F);
            }

            double currentX = Left;
            for (uint columnIdx = 0; columnIdx < ColumnWidths.Length; columnIdx++)
            {
                double columnWidth = ColumnWidths[columnIdx];

                if (columnWidth <= 0)
                {
                    continue;
                }

                XRect cellRectangle = new XRect(currentX, Top, columnWidth, rectHeight);

                GridDisplayInfo cellDisplayInfo = Control.GetGridPrintValue(DataRow, columnIdx + 1);

                DrawGridDisplayInfo(Graphics, Control.Font, cellDisplayInfo, cellRectangle, GridStyle, PDFConfig);

                currentX += columnWidth;
            }

            return Top + rectHeight;
        }

        /// <summary>
        /// Fills and draws one grid cell by its content kind (fixed, text, image or button), then
        /// draws the cell's bottom and right grid lines if enabled. Content is placed in a
        /// rectangle inset from CellRect, while backgrounds and grid lines use the full CellRect.
        /// </summary>
        private static void DrawGridDisplayInfo(XGraphics Graphics, Font Font, GridDisplayInfo CellDisplayInfo, XRect CellRect, GridStyle GridStyle, CreatePdfConfig PDFConfig)
        {
            XRect cell = CellRect;
            // 0.02083 inch is 1.5 points, trimmed from each side of the cell for the content.
            cell.Inflate(-1.0 * InchesToPDFPoints(0.02083), -1.0 * InchesToPDFPoints(0.02083));

            XStringFormat cellFmt = ConvertAlignmentToStringFormat(CellDisplayInfo.Alignment);

            XGraphicsState state;
            Bitmap img;
            float maxWidth, maxHeight;
            XRect imageRect;
            XGraphicsState buttonState;
            XBrush buttonBrush;
            XPen buttonPen;
            XImage buttonImage;
            StringFormat buttonTextFmt;

            //Render cell content
            if (CellDisplayInfo.IsFixedContent)
            {
                state = Graphics.Save();
                // The gradient fill goes inside its own Save/Restore, for the same reason
                // DrawFillBackground does this for gradients.
                Graphics.DrawRectangle(new XLinearGradientBrush(CellRect, CellDisplayInfo.FixedBackColorLight.ToXColor(), CellDisplayInfo.FixedBackColorDark.ToXColor(), XLinearGradientMode.Vertical), CellRect);
                Graphics.Restore(state);
                if (CellDisplayInfo.FixedTextContent.Length > 0)
                {
                    Graphics.DrawString(CellDisplayInfo.FixedTextContent, GetFont(Font), new XSolidBrush(CellDisplayInfo.TextColor.ToXColor()), cell, cellFmt);
                }
            }
            else if (CellDisplayInfo.IsTextContent)
            {
                // Text cells go through DrawFancyText, so inline codes such as <B> or <COLOR=...>
                // in the content are applied; fixed cells draw their text as plain text.
                Graphics.DrawRectangle(new XSolidBrush(CellDisplayInfo.BackgroundColor.ToXColor()), CellRect);
                if (CellDisplayInfo.TextContent.Length > 0)
                {
                    DrawFancyText(Graphics, Font, CellDisplayInfo.TextColor, cellFmt, CellDisplayInfo.TextContent, cell, false);
                }
            }
            else if (CellDisplayInfo.IsImageContent)
            {
                Graphics.DrawRectangle(new XSolidBrush(CellDisplayInfo.BackgroundColor.ToXColor()), CellRect);

                img = CellDisplayInfo.ImageContent;
                if (PDFConfig.ScaledImageQuality > 0)
                {                    
                    // The cell's size in points is divided by 72 to give the inch limits
                    // DownscaleImage expects.
                    maxWidth = Convert.ToSingle(cell.Width / 72);
                    maxHeight = Convert.ToSingle(cell.Height / 72);
                    img = DownscaleImage(img, maxWidth, maxHeight, PDFConfig);
                }

                if (img != null)
                {
                    // The placement rectangle comes from the original ImageContent, not from the
                    // downscaled copy, so downscaling lowers the embedded pixel count without
                    // changing where the image is drawn.
                    imageRect = GetImageAreaRectangle(CellDisplayInfo, cell);
                    Graphics.DrawImage(PdfSharpGdi.FromGdiPlusImage(img), imageRect);
                }
            }
            else if (CellDisplayInfo.IsButtonContent)
            {
                Graphics.DrawRectangle(new XSolidBrush(CellDisplayInfo.BackgroundColor.ToXColor()), CellRect);

                buttonState = Graphics.Save();

                // A standard button is a bordered box with a vertical gradient from WhiteSmoke to
                // Silver; other buttons draw their ButtonImage zoomed into the cell.
                if (CellDisplayInfo.IsTelleRaButton)
                {
                    //All of these drawing parameters are magic, but no logic here is shared with the    
                    //windows forms client.  It wouldn't hurt to move it to a central location and codify
                    //the /windows client logic to actually use the resource there as well.
                    buttonBrush = GetBackColorBrush(cell, Color.WhiteSmoke, Color.Silver);
                    buttonPen = new XPen(Color.DimGray.ToXColor(), InchesToPDFPoints(0.5 * 0.015625));

                    // Insetting by half the pen width keeps the button's border inside the cell,
                    // as with rectangle shapes.
                    cell.Inflate(-1.0 * (buttonPen.Width / 2), -1.0 * (buttonPen.Width / 2));

                    if (CellDisplayInfo.IsRoundedButton)
                    {
                        // Rounded buttons use a corner size of 0.0625 inch, which is 4.5 points.
                        Graphics.DrawRoundedRectangle(buttonPen, buttonBrush, cell, new XSize(InchesToPDFPoints(0.0625), InchesToPDFPoints(0.0625)));
                    }
                    else
                    {
                        Graphics.DrawRectangle(buttonPen, buttonBrush, cell);
                    }
                }
                else
                {
                    // The image is aligned inside the cell by the cell's alignment code. cell is
                    // replaced by the resulting image rectangle, so the label below is centred on
                    // the image rather than on the whole cell.
                    buttonImage = PdfSharpGdi.FromGdiPlusImage(CellDisplayInfo.ButtonImage);

                    buttonTextFmt = ClientGrid.ConvertAlignmentToStringFormat(CellDisplayInfo.Alignment);

                    cell = UI.CalculateZoomedRect(cell.ToRectangleF(), buttonImage.PointWidth, buttonImage.PointHeight, buttonTextFmt.Alignment, buttonTextFmt.LineAlignment, 1.0).ToXRect();

                    Graphics.DrawImage(buttonImage, cell);
                }

                Graphics.Restore(buttonState);

                if (CellDisplayInfo.ButtonLabelText.Length > 0)
                {
                    buttonState = Graphics.Save();

                    try
                    {
                        // The label is clipped to the button area and always centred in both
                        // directions; 11 is the middle-centre code in
                        // ConvertAlignmentToStringFormat.
                        Graphics.IntersectClip(cell);
                        //Middle, center
                        Graphics.DrawString(CellDisplayInfo.ButtonLabelText, GetFont(CellDisplayInfo.ButtonFont), new XSolidBrush(CellDisplayInfo.ButtonTextColor.ToXColor()), cell, ConvertAlignmentToStringFormat(11));
                    }
                    finally
                    {
                        Graphics.Restore(buttonState);
                    }
                }
            }

            //Render cell lines, if desired
            double area_line_thickness = InchesToPDFPoints(0.5 * 0.015625);

            // Each cell draws only its own bottom and right lines, inset by half their thickness
            // so they stay inside the cell. Lines between cells therefore come from the cell on
            // the left or above, and are not drawn twice.
            if (GridStyle != null && GridStyle.ShowHorizontalGridLines == true)
            {
                //Bottom line
                double y = CellRect.Bottom - (area_line_thickness / 2);

                Graphics.DrawLine(new XPen(SystemColors.ControlDark.ToXColor(), area_line_thickness), CellRect.Left, y, CellRect.Right, y);
            }

            if (GridStyle != null && GridStyle.ShowVerticalGridLines == true)
            {
                //Right line
                double x = CellRect.Right - (area_line_thickness / 2);

                Graphics.DrawLine(new XPen(SystemColors.ControlDark.ToXColor(), area_line_thickness), x, CellRect.Top, x, CellRect.Bottom);
            }
        }

        /// <summary>
        /// Maps a two-digit alignment code, where the tens digit gives the row (0 top, 1 middle, 2
        /// bottom) and the ones digit the column (0 left, 1 centre, 2 right), onto an
        /// XStringFormat. Any other code leaves the new format at its default settings.
        /// </summary>
        private static XStringFormat ConvertAlignmentToStringFormat(Byte GridAlignment)
        {
            XStringFormat output = new XStringFormat();

            switch (GridAlignment)
            {
                case 0: //Top, left
                    output.Alignment = XStringAlignment.Near;
                    output.LineAlignment = XLineAlignment.Near;
                    break;
                case 1: //Top, center
                    output.Alignment = XStringAlignment.Center;
                    output.LineAlignment = XLineAlignment.Near;
                    break;
                case 2: //Top, right
                    output.Alignment = XStringAlignment.Far;
                    output.LineAlignment = XLineAlignment.Near;
                    break;

                case 10: //Middle, left
                    output.Alignment = XStringAlignment.Near;
                    output.LineAlignment = XLineAlignment.Center;
                    break;
                case 11: //Middle, center
                    output.Alignment = XStringAlignment.Center;
                    output.LineAlignment = XLineAlignment.Center;
                    break;
                case 12: //Middle, right
                    output.Alignment = XStringAlignment.Far;
                    output.LineAlignment = XLineAlignment.Center;
                    break;

                case 20: //Bottom, left
                    output.Alignment = XStringAlignment.Near;
                    output.LineAlignment = XLineAlignment.Far;
                    break;
                case 21: //Bottom, center
                    output.Alignment = XStringAlignment.Center;
                    output.LineAlignment = XLineAlignment.Far;
                    break;
                case 22: //Bottom, right
                    output.Alignment = XStringAlignment.Far;
                    output.LineAlignment = XLineAlignment.Far;
                    break;
            }

            return output;
        }

        /// <summary>
        /// Returns where a grid cell's image goes inside the cell, using the cell's alignment code
        /// through ClientGrid. Returns XRect.Empty when the cell has no image.
        /// </summary>
        private static XRect GetImageAreaRectangle(GridDisplayInfo DisplayInfo, XRect CellRectangle)
        {
            StringFormat format = ClientGrid.ConvertAlignmentToStringFormat(DisplayInfo.Alignment);

            Bitmap generatedImage = DisplayInfo.ImageContent;
            if (generatedImage != null)
            {
                XImage mfImage = PdfSharpGdi.FromGdiPlusImage(generatedImage);
                double pageWidth = mfImage.PointWidth;
                double pageHeight = mfImage.PointHeight;

                // The default checkbox is placed as 13.5 by 13.5 points whatever the bitmap's own
                // size, so the box looks the same in every cell.
                if (DisplayInfo.IsDefaultTelleRaCheckbox)
                {
                    //Default checkbox images are drawn at a fixed size.
                    pageWidth = 13.5;
                    pageHeight = pageWidth;
                }

                //Draw the image within the image area
                return UI.CalculateZoomedRect(CellRectangle.ToRectangleF(), pageWidth, pageHeight, format.Alignment, format.LineAlignment, DisplayInfo.ImageMaxZoom).ToXRect();
            }
            else
            {
                return XRect.Empty;
            }
        }

        /// <summary>
        /// Draws text with inline codes inside ContentRectangle, clipped to it, and returns the
        /// rectangle the text took. Vertical centre or bottom alignment is done here by measuring
        /// first and then moving the start point down, because the line-by-line overload only draws
        /// from the top. With Measuring true the clip is still set, but the inner call draws
        /// nothing.
        /// </summary>
        public static XRect DrawFancyText(XGraphics Graphics, Font DefaultFont, Color DefaultColor, XStringFormat ContentAlignment, String FancyText, XRect ContentRectangle, Boolean Measuring)
        {
            XPoint locPoint = ContentRectangle.Location;
            XStringFormat internalFormat = ContentAlignment;

            //Adjust internal format as necessary here.
            if (ContentAlignment != null && ContentAlignment.LineAlignment != XLineAlignment.Near)
            {
                //DrawFancyText only supports near line alignment.  Adjust within self to 
                //allow parent to say it wants vertical alignment.  We simply adjust the location
                //of the drawing rectangle to acheive this behavior.
                XSize desiredSize = DrawFancyText(Graphics, DefaultFont, DefaultColor, ContentAlignment.Alignment, FancyText, locPoint, ContentRectangle.Width, true);

                // For centring, the leftover height is split evenly: in a 20-point-high box with
                // 12 points of text, the text starts 4 points down. For bottom alignment it starts
                // 12 points above the bottom.
                if (ContentAlignment.LineAlignment == XLineAlignment.Center)
                {
                    locPoint = new XPoint(locPoint.X, locPoint.Y + ((ContentRectangle.Height - desiredSize.Height) / 2));
                }
                else
                {
                    locPoint = new XPoint(locPoint.X, (ContentRectangle.Bottom - desiredSize.Height));
                }

                // internalFormat is the same object as ContentAlignment, so this also changes the
                // caller's format to Near. DrawGridDisplayInfo creates a new format for each cell.
                internalFormat.LineAlignment = XLineAlignment.Near;
            }

            //Actual drawing code below

            XGraphicsState clipState = null;
            XSize finalSize = ContentRectangle.Size;
            try
            {

                // The clip is applied inside a saved state, and the finally block restores it, so
                // text outside the rectangle is hidden only for this call.
                clipState = Graphics.Save();

                //In order to use the ideal area as a bound for text without introducing truncation,
                //we would need to create two different string format objects - one for ideal
                //area (where we want to hide an entire line) and one for our desired drawing area.
                Graphics.IntersectClip(ContentRectangle);


                finalSize = DrawFancyText(Graphics, DefaultFont, DefaultColor, internalFormat.Alignment, FancyText, locPoint, ContentRectangle.Width, false);
            }
            finally
            {
                if (clipState != null)
                {
                    Graphics.Restore(clipState);
                }
            }

            // The width is the widest line drawn, not the box width, while the position reflects
            // any vertical shift made above.
            return new XRect(locPoint, finalSize);
        }

        /// <summary>
        /// Draws each line of FancyText from UpperLeftPoint downward and returns the widest line
        /// and the total height used. Each line starts from the default font's bold, italic and
        /// underline flags, name, size and colour, and leading codes such as &lt;B&gt;, &lt;SB&gt;,
        /// &lt;I&gt;, &lt;U&gt;, &lt;FONT=…&gt;, &lt;SIZE=…&gt;, &lt;COLOR=…&gt; and
        /// &lt;LINESPACING=…&gt; change them for that line only. Empty lines are skipped, so they
        /// add neither width nor height.
        /// </summary>
        public static XSize DrawFancyText(XGraphics Graphics, Font DefaultFont, Color DefaultColor, XStringAlignment StringAlignment, String FancyText, XPoint UpperLeftPoint, double MaxWidth, Boolean Measuring)
        {
            string[] lines = UI.SplitLines(FancyText);

            XPoint nextLocation = UpperLeftPoint;
            Double largestWidth = 0;

            XTextFormatter formatter = new XTextFormatter(Graphics);

            foreach (String line in lines)
            {
                //We need to handle zero-length lines here explicitly because MeasureString will return a larger-then-desired
                //value for this corner case.  By definition the width will be zero, so we simply declare it as such.  
                //Larger widths will be detected and updated with a non-zero-length string.
                if (line.Length == 0)
                {
                    continue;
                }

                Double additionalSpacing = 0;
                // bold is a three-state value: 0 is normal, 1 is semibold and 2 is bold. Semibold
                // becomes a " Semibold" suffix on the family name when the font is built.
                int bold = ((DefaultFont.Style & FontStyle.Bold) == FontStyle.Bold) ? 2 : 0;
                Boolean italic = (DefaultFont.Style & FontStyle.Italic) == FontStyle.Italic;
                Boolean underline = (DefaultFont.Style & FontStyle.Underline) == FontStyle.Underline;

                string fontName = DefaultFont.Name;
                float fontSize = DefaultFont.SizeInPoints;

                //Adjust within the internals of the loop.
                string partialStr = line;
                Color finalColor = DefaultColor;

                int stopIdx = -1;
                //This is a tad bit obscure.  If the first character in the string 
                //is a bracket, we know that it is formatting code.  We already
                //know what format we are currently using because we precached a starting point.
                //we keep editing that until we run out of codes in order to determine the final
                //configuration for the remaining text.  

                while (partialStr[0] == '<')
                {
                    //Find location of the next code.  Start search at code second character forwards
                    stopIdx = partialStr.IndexOf('>', 1);
                    // A '<' with no closing '>' ends code parsing, and the rest of the line, '<'
                    // included, is drawn as plain text.
                    if (stopIdx < 0)
                    {
                        //An open code was found - this is illegal in general, and
                        //definitely would cause trouble with the subsequent logic,
                        //so we drop out of the loop.  We have already setup
                        //sensible defaults above, so we are safe to leave whenever.
                        break;
                    }

                    //+1 to make sure we include the '>' token
                    String tag = partialStr.Substring(0, stopIdx + 1);

                    try
                    {
                        //Process the found token to set current behavior.
                        if (tag == "<B>")
                        {
                            bold = 2;
                        }
                        else if (tag == "<SB>")
                        {
                            bold = 1;
                        }
                        else if (tag == "<I>")
                        {
                            italic = true;
                        }
                        else if (tag == "<U>")
                        {
                            underline = true;
                        }

                        //Special case for complicated parameters
                        else if (tag.StartsWith("<FONT=", StringComparison.CurrentCulture))
                        {
                            // The value sits between the "=" and the closing ">": "<FONT=Arial>"
                            // has length 12, so Substring(6, 5) returns "Arial".
                            fontName = tag.Substring(6, tag.Length - 7);
                        }
                        else if (tag.StartsWith("<SIZE=", StringComparison.CurrentCulture))
                        {
                            // The size must be a whole number; "<SIZE=12>" gives 12. A value
                            // Convert.ToInt32 rejects lands in the catch, and the tag is then
                            // drawn as text.
                            fontSize = Convert.ToInt32(tag.Substring(6, tag.Length - 7));
                        }
                        else if (tag.StartsWith("<COLOR=", StringComparison.CurrentCulture))
                        {
                            finalColor = UI.TranslateHtmlColor(tag.Substring(7, tag.Length - 8));
                        }
                        else if (tag.StartsWith("<LINESPACING=", StringComparison.CurrentCulture))
                        {
                            // Each unit is 0.0104166 inch times 72, which is 0.75 points, so
                            // "<LINESPACING=4>" adds 3 points below this line. The extra space is
                            // added after the line, not before it.
                            additionalSpacing = Convert.ToInt32(tag.Substring(13, tag.Length - 14)) * 0.010416666666666666 * 72;
                        }
                        else
                        {
                            //We found a code which was close enough to be a code
                            //but it isnt, so we drop out.
                            break;
                        }
                    }
                    catch
                    {
                        //We should not get here unless we a misformed code, which we do not
                        //handle gracefully.
                        break;
                    }

                    //Remove processed code and continue
                    partialStr = partialStr.Substring(tag.Length, partialStr.Length - tag.Length);
                    // A line made only of codes changes nothing visible: it draws nothing and,
                    // like an empty line, adds no height.
                    if (partialStr.Length == 0)
                    {
                        //Dropout - line is empty, nothing more to draw.
                        break;
                    }
                }

                //Draw the derived string, if it has content
                if (partialStr.Length > 0)
                {
                    // A new System.Drawing font is built from the settings the codes produced,
                    // converted through GetFont, and disposed in the finally below.
                    System.Drawing.Font drawFont = new System.Drawing.Font(fontName + ((bold == 1) ? " Semibold" : ""), fontSize, ((bold == 2) ? FontStyle.Bold : FontStyle.Regular) |
                        (italic ? FontStyle.Italic : FontStyle.Regular) | (underline ? FontStyle.Underline : FontStyle.Regular));

                    XSize imageSize;
                    try
                    {
                        XFont Font = GetFont(drawFont);

                        // The text is measured with wrapping at MaxWidth. The wrapped height is
                        // what moves nextLocation down, so long lines take several rows of space.
                        imageSize = formatter.MeasureString(partialStr, Font, MaxWidth);

                        if (imageSize.Width > largestWidth)
                        {
                            largestWidth = imageSize.Width;
                        }

                        if (!Measuring)
                        {
                            //Here in particular, if we use this for wrapping - high-level char-to-char sizing on
                            //the string could lead to differing behavior on client controls because they use this string (don't they?)
                            //and the client might receive a partially-wrapped string.  We want controls to simply get strings and break
                            //those strings because we can control the end behavior that way.  However, this might require an engine
                            //level change, e.x. look at why wrap=true in WinClient's DisplayData if you wish to alter this behavior.
                            XRect renderRect = new XRect(nextLocation.X, nextLocation.Y, MaxWidth, imageSize.Height);

                            //Correct alignment
                            formatter.Alignment = XParagraphAlignment.Left;
                            if (StringAlignment == XStringAlignment.Center)
                            {
                                formatter.Alignment = XParagraphAlignment.Center;
                            }
                            else if (StringAlignment == XStringAlignment.Far)
                            {
                                formatter.Alignment = XParagraphAlignment.Right;
                            }

                            formatter.DrawString(partialStr, Font, new XSolidBrush(finalColor.ToXColor()), renderRect);
                        }
                    }
                    finally
                    {
                        if (drawFont != null)
                        {
                            drawFont.Dispose();
                        }
                    }

                    // The next line starts below this one's wrapped height plus any spacing from a
                    // <LINESPACING> code; the spacing resets to zero for every line.
                    nextLocation = new XPoint(nextLocation.X, nextLocation.Y + imageSize.Height + additionalSpacing);
                }
            }

            //Drawn item size
            return new XSize(largestWidth, nextLocation.Y - UpperLeftPoint.Y);
        }

        #endregion

        #region Downscale image logic

        /// <summary>
        /// Returns a resampled copy of OriginalImage sized to fit the desired box in inches,
        /// keeping its aspect ratio. It returns OriginalImage itself when the image already fits or
        /// would shrink by less than 1%, and null for null. Physical size is pixels divided by the
        /// bitmap's own DPI.
        /// </summary>
        public static Bitmap DownscaleImage(Bitmap OriginalImage, double DesiredWidthInches, double DesiredHeightInches, CreatePdfConfig PDFConfig)
        {
            if (OriginalImage == null)
            {
                return null;
            }

            float widthInches = OriginalImage.Width / OriginalImage.HorizontalResolution;
            float heightInches = OriginalImage.Height / OriginalImage.VerticalResolution;

            // Images that fit are never enlarged; only images larger than the box are resampled.
            if (heightInches <= DesiredHeightInches && widthInches <= DesiredWidthInches)
            {
                return OriginalImage;
            }

            double widthFactor = DesiredWidthInches / widthInches;
            double heightFactor = DesiredHeightInches / heightInches;

            //Dont bother to resample if the change is minute.
            if (widthFactor > 0.99 && heightFactor > 0.99)
            {
                // Both factors above 0.99 means the image is within 1% of fitting, so it is kept
                // unchanged.
                return OriginalImage;
            }

            //Compute the actual resample factor - ratio between what the original image DPIs and
            //our PDF resolution is targeted at.  We use this to avoid scaling little images up 
            //to the default 72 DPI.
            float outputFactor = 1.0F;
            // ScaledImageQuality picks the target pixel density: 2 gives 192 DPI, 3 gives 300 DPI,
            // and any other positive value gives 96 DPI. outputFactor converts from the source's
            // horizontal DPI to that target.
            if (PDFConfig.ScaledImageQuality > 0)
            {
                float rawDpi = 96.0F;

                if (PDFConfig.ScaledImageQuality == 2)
                {
                    rawDpi = 192.0F;
                }
                else if (PDFConfig.ScaledImageQuality == 3)
                {
                    rawDpi = 300.0F;
                }

                outputFactor = rawDpi / OriginalImage.HorizontalResolution;
            }

            int outputImageWidth = OriginalImage.Width;
            int outputImageHeight = OriginalImage.Height;

            // The smaller factor wins, so the whole image fits in both directions. For example,
            // 600×300 pixels at 300 DPI is 2×1 inch; fitted into 1×1 inch, both factors are 0.5
            // and 1.0, so 0.5 is used and the image becomes 300×150 pixels.
            if (widthFactor < heightFactor)
            {
                outputImageWidth = Convert.ToInt32(outputImageWidth * widthFactor);
                outputImageHeight = Convert.ToInt32(outputImageHeight * widthFactor);
            }
            else
            {
                outputImageWidth = Convert.ToInt32(outputImageWidth * heightFactor);
                outputImageHeight = Convert.ToInt32(outputImageHeight * heightFactor);
            }

            // A very small factor can round a side down to 0, so each side is raised to at least 1
            // pixel before the DPI factor is applied.
            if (outputImageWidth <= 0)
            {
                outputImageWidth = 1;
            }
            if (outputImageHeight <= 0)
            {
                outputImageHeight = 1;
            }

            // Continuing the example at quality 1, outputFactor is 96/300 = 0.32, giving 96×48
            // pixels. That is 1×0.5 inch at 96 DPI.
            outputImageWidth = Convert.ToInt32(outputImageWidth * outputFactor);
            outputImageHeight = Convert.ToInt32(outputImageHeight * outputFactor);

            Bitmap outputImage = new Bitmap(outputImageWidth, outputImageHeight);
            using (Graphics gfx = Graphics.FromImage(outputImage))
            {
                gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gfx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The new bitmap is cleared to white before drawing, so transparent parts of the
                // source come out white in the result.
                gfx.Clear(Color.White);
                gfx.DrawImage(OriginalImage, new Rectangle(0, 0, outputImageWidth, outputImageHeight), 0, 0, OriginalImage.Width, OriginalImage.Height, GraphicsUnit.Pixel, null);
            }

            return outputImage;
        }

        #endregion

    }
}
