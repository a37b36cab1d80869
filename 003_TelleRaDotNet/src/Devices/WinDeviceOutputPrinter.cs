/*
 * Sends print jobs from the device manager to the Windows print system, and keeps the page setup
 * used for them. OutputSendData first moves itself onto the owning form's UI thread. A call with
 * printing off only updates the stored printer name, margins and orientation, either from a setup
 * dialog or from the supplied parameters. A call with printing on builds a PrintDocument from
 * those stored values, tells the job the printable area, then prints or previews. While that call
 * runs, the job and a page counter are shared with the PrintPage handler, which draws each control
 * of the current page through the static helpers, chosen by control type.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using TelleRa.DeviceManager;
using TelleRa.DotNet;
using TelleRa.DotNet.DeviceManager;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.UserInterface;
using TelleRa.BarcodeMaker;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// Output-only printer device. Page settings live in instance fields and carry over between
    /// calls, so a settings call shapes every later print call on the same instance.
    /// </summary>
    public class WinDeviceOutputPrinter : MFIDevice, IDisposable
    {
        #region Private Data
        /// <summary>
        /// Used both as the target for Invoke and as the owner of the dialogs, so it must not be
        /// null when OutputSendData runs.
        /// </summary>
        private Form parentForm;
        private MFDeviceManager parentManager;
        /// <summary>
        /// Starts false (portrait) until a settings call changes it.
        /// </summary>
        private bool landscape;
        /// <summary>
        /// Null until the setup dialog returns a name; while null, printing goes to the system
        /// default printer.
        /// </summary>
        private string printerName;

        /// <summary>
        /// Margins are kept in inches; -1 means "not set", and the print path then keeps the
        /// PrintDocument's default margin for that side.
        /// </summary>
        private double marginLeft = -1.0;
        private double marginRight = -1.0;
        private double marginBottom = -1.0;
        private double marginTop = -1.0;

        /// <summary>
        /// Set only for the length of a print call and read by printDoc_PrintPage; null outside
        /// that window.
        /// </summary>
        private PrintOutputInfo currentPrintJob;
        /// <summary>
        /// Zero-based index of the page the next PrintPage event will draw.
        /// </summary>
        private uint currentPrintPage;
        #endregion

        #region Device Public Interface Members
        public WinDeviceOutputPrinter(Form ParentForm, MFDeviceManager ParentManager)
        {
            parentForm = ParentForm;
            parentManager = ParentManager;
        }

        public IODeviceType DeviceType
        {
            get
            {
                return IODeviceType.OutputPrinter;
            }
        }
        /// <summary>
        /// Always returns false and leaves Value untouched, because this device has no input.
        /// </summary>
        public bool InputGetData(ref ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType)
        {
            return false;
        }

        public string Name
        {
            get { return "Windows Printer Driver"; }
        }

        /// <summary>
        /// Always reports ready; whether a printer really exists is only checked when printing
        /// starts.
        /// </summary>
        public bool IsAvailableAndReady
        {
            get { return true; }
        }

        /// <summary>
        /// OutputParameters must be a PrintOutputInfo. DoPrint picks between storing settings and
        /// printing. Every path returns null, and an Invoke call passes back that same result.
        /// </summary>
        public object OutputSendData(object OutputParameters)
        {
            // Dialogs and printing must run on the form's thread, so a call from another thread
            // re-enters through Invoke and blocks until that call finishes.
            if (parentForm.InvokeRequired)
            {
                return parentForm.Invoke( new OutputSendDataInvoke(OutputSendData), new object[] { OutputParameters });
            }

            // A direct cast, so any other type throws InvalidCastException, and null fails when
            // DoPrint is read.
            PrintOutputInfo printInfo = (PrintOutputInfo)OutputParameters;

            if (printInfo.DoPrint == false)
            {
                if (printInfo.ShowPrintSettings)
                {
                    // Default margins are in hundredths of an inch and are turned into inches
                    // here, e.g. 100 becomes 1.0. Only sides still at -1 are filled, so the dialog
                    // reopens with earlier choices.
                    PageSettings tempSet = new PrintDocument().DefaultPageSettings;

                    if (marginLeft < 0)
                        marginLeft = tempSet.Margins.Left / 100.0;
                    if (marginRight < 0)
                        marginRight = tempSet.Margins.Right / 100.0;
                    if (marginTop < 0)
                        marginTop = tempSet.Margins.Top / 100.0;
                    if (marginBottom < 0)
                        marginBottom = tempSet.Margins.Bottom / 100.0;

                    using (frmPrintSetup printSetup = new frmPrintSetup(printerName, marginLeft, marginRight, marginTop, marginBottom, landscape))
                    {
                        if (printSetup.ShowDialog(parentForm) == DialogResult.OK)
                        {
                            // Cancel leaves every stored setting as it was.
                            printSetup.GetSettings(out printerName, out marginLeft, out marginRight, out marginTop, out marginBottom, out landscape);
                        }
                    }
                }
                else
                {
                    // Supplied values replace the stored ones as given, so a negative margin here
                    // again means the default at print time. The printer name is not taken from
                    // the parameters and stays as it was.
                    marginLeft = printInfo.MarginLeft;
                    marginRight = printInfo.MarginRight;
                    marginTop = printInfo.MarginTop;
                    marginBottom = printInfo.MarginBottom;
                    landscape = printInfo.Landscape;
                }
            }
            else
            {
                PrintDocument printDoc = new PrintDocument();

                printDoc.DefaultPageSettings.Landscape = landscape;
                // Turns stored inches back into hundredths, e.g. 0.75 becomes 75; a negative side
                // keeps the document's own default. Convert.ToInt32 rounds to the nearest whole
                // number.
                printDoc.DefaultPageSettings.Margins = new Margins(
                        Convert.ToInt32((marginLeft < 0) ? printDoc.DefaultPageSettings.Margins.Left : marginLeft * 100),
                        Convert.ToInt32((marginRight < 0) ? printDoc.DefaultPageSettings.Margins.Right : marginRight * 100),
                        Convert.ToInt32((marginTop < 0) ? printDoc.DefaultPageSettings.Margins.Top : marginTop * 100),
                        Convert.ToInt32((marginBottom < 0) ? printDoc.DefaultPageSettings.Margins.Bottom : marginBottom * 100));

                // The stored name is applied only if it exactly matches an installed printer.
                // Otherwise the default printer is used without any message.
                if(printerName != null)
                {
                    PrinterSettings.StringCollection installedPrinters = PrinterSettings.InstalledPrinters;
                    foreach(string printer in installedPrinters)
                    {
                        if (printer == printerName)
                        {
                            printDoc.PrinterSettings.PrinterName = printerName;
                            break;
                        }
                    }
                }

                // Printable size in inches is paper size minus both margins, e.g. paper 850 wide
                // with margins of 100 and 100 gives 6.5.
                double printAreaWidth = ((double)printDoc.DefaultPageSettings.PaperSize.Width - printDoc.DefaultPageSettings.Margins.Left - printDoc.DefaultPageSettings.Margins.Right) / 100.0;
                double printAreaHeight = ((double)printDoc.DefaultPageSettings.PaperSize.Height - printDoc.DefaultPageSettings.Margins.Top - printDoc.DefaultPageSettings.Margins.Bottom) / 100.0;
                // Runs before any page is requested, because the PrintPage handler reads the job's
                // page count and per-page controls.
                printInfo.PrepareForPrinting(printAreaWidth, printAreaHeight);

                // The handlers are attached to a new document on each call, so they never stack up
                // across jobs.
                printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
                printDoc.EndPrint += new PrintEventHandler(printDoc_EndPrint);

                // Shared state must be in place before Print or preview, since both raise
                // PrintPage right away.
                currentPrintJob = printInfo;
                currentPrintPage = 0;

                try
                {
                    // Thrown inside the try so the user sees the same warning as for any other
                    // print failure.
                    if (!printDoc.PrinterSettings.IsValid)
                    {
                        throw new Exception("There is no valid printer to print to.  This can occur if you have no printers installed or no default printer defined.");
                    }

                    // The preview renders pages through the same PrintPage handler. ShowDialog
                    // blocks, so the finally block runs only after the preview is closed.
                    if (printInfo.ShowPrintPreview)
                    {
                        using (PrintPreviewDialog printPreview = new PrintPreviewDialog())
                        {
                            printPreview.Document = printDoc;
                            printPreview.UseAntiAlias = true;
                            printPreview.ShowDialog(parentForm);
                        }
                    }
                    else
                    {
                        printDoc.Print();
                    }
                }
                catch (Exception ex)
                {
                    // Shows the message to the user, then rethrows so the caller also sees the
                    // failure.
                    Err.ShowError(parentForm, "Error while printing.  " + ex.Message, MessageBoxIcon.Warning, "TelleRa");
                    throw;
                }
                finally
                {
                    // Clears the job state whether printing succeeded or failed.
                    currentPrintJob = null;
                    currentPrintPage = 0;
                }
            }
            return null;
        }
        public string UniqueID
        {
            get
            {
                return "MF_WINDEVICE_OUTPUT_PRINTER";
            }
        }
        public string VersionAndAuthor
        {
            get
            {
                return "Version 1, TelleRa";
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Draws one page of currentPrintJob. The Graphics works in hundredths of an inch, and
        /// control positions are in inches from the top-left of the margin area.
        /// </summary>
        private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            uint pageControlCount = currentPrintJob.GetControlCount(currentPrintPage);

            // Runs from the last index down to the first; the loop variable is unsigned, so it
            // stops at 1 and subtracts 1 to avoid wrapping below zero. With 3 controls it draws
            // indices 2, 1, 0, so lower indices end up on top.
            for (uint pageControlIndex = pageControlCount; pageControlIndex > 0; pageControlIndex--)
            {
                PrintOutputControl currentPrintControl = currentPrintJob.GetPrintControl(currentPrintPage, (pageControlIndex - 1));
                // Inches become hundredths offset by the margins, e.g. X 1.5 with
                // MarginBounds.Left 100 gives a left edge of 250.
                Rectangle currentPrintRectangle = new Rectangle(e.MarginBounds.Left +
                    Convert.ToInt32(currentPrintControl.X * 100),
                    e.MarginBounds.Top + Convert.ToInt32(currentPrintControl.Y * 100),
                    Convert.ToInt32(currentPrintControl.Width * 100),
                    Convert.ToInt32(currentPrintControl.Height * 100));
                // Control types not listed here are skipped and draw nothing.
                switch (currentPrintControl.ControlType)
                {
                    case ControlType.Shape:
                        DrawShapeControl(e.Graphics, currentPrintControl, currentPrintRectangle);
                        break;
                    case ControlType.Step:
                        DrawStepControl(e.Graphics, currentPrintControl, currentPrintRectangle, parentManager);
                        break;
                    case ControlType.GroupBox:
                        DrawGroupBoxControl(e.Graphics, currentPrintControl, currentPrintRectangle);
                        break;
                    case ControlType.Grid:
                        DrawGridControl(e.Graphics, currentPrintControl, currentPrintRectangle);
                        break;
                }
            }

            // Advances before the check, e.g. with PageCount 2 the first page gives 1 < 2 (more
            // pages) and the second gives 2 < 2 (done).
            currentPrintPage++;
            e.HasMorePages = (currentPrintPage < currentPrintJob.PageCount);
        }

        /// <summary>
        /// Resets the counter so a later rendering of the same document, such as printing from the
        /// preview, starts again at the first page.
        /// </summary>
        private void printDoc_EndPrint(object sender, PrintEventArgs e)
        {
            currentPrintPage = 0;
        }
        #endregion

        #region Static Drawing Helper Methods
        /// <summary>
        /// With no blend color, fills with BackColor unless it is Transparent. With a blend color,
        /// draws a vertical gradient, but skips it when BackColor is empty or both colors are
        /// Transparent.
        /// </summary>
        private static void DrawBackground(Graphics g, Rectangle Rectangle, Color BackColor, Color BackColorBlend)
        {
            if (BackColorBlend.IsEmpty)
            {
                if (BackColor != Color.Transparent)
                {
                    g.FillRectangle(GraphicCache.GetBrush(BackColor), Rectangle);
                }
            }
            else
            {
                if (BackColor.IsEmpty || (BackColor == Color.Transparent && BackColorBlend == Color.Transparent))
                {
                    return;
                }

                UI.DrawVerticalGradient(g, Rectangle, BackColor, BackColorBlend);
            }
        }

        /// <summary>
        /// Line and corner widths are in inches and are scaled by 100 to match the page's
        /// hundredths-of-an-inch units.
        /// </summary>
        private static void DrawShapeControl(Graphics g, PrintOutputControl Control, Rectangle PrintRectangle)
        {
            switch (Control.ShapeStyle)
            {
                case ShapeStyle.Label:
                    DrawBackground(g, PrintRectangle, Control.BackColor, Control.BackColorBlend);
                    // A LineWidth of zero or less draws no border, only the background and the
                    // text.
                    if (Control.LineWidth > 0)
                    {
                        using (Pen boxPen = new System.Drawing.Pen(Control.ForeColor, Convert.ToSingle(Control.LineWidth * 100)))
                        {
                            g.DrawRectangle(boxPen, PrintRectangle.Left, PrintRectangle.Top, PrintRectangle.Width, PrintRectangle.Height);
                        }
                    }
                    // Each literal "<BR>" (case-sensitive) becomes a line break in the printed
                    // text.
                    string stringValue = Control.StringPrintValue.Replace("<BR>", "\r\n");
                    // Left-top is the fallback when LabelAlignment matches none of the listed
                    // cases; text is always anchored at the top.
                    StringFormat stringFormat = Controls.GraphicCache.LeftTopFormat;
                    switch (Control.LabelAlignment)
                    {
                        case TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Left:
                            stringFormat = Controls.GraphicCache.LeftTopFormat;
                            break;
                        case TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Center:
                            stringFormat = Controls.GraphicCache.CenterTopFormat;
                            break;
                        case TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Right:
                            stringFormat = Controls.GraphicCache.RightTopFormat;
                            break;
                    }
                    g.DrawString(stringValue, Control.Font, Controls.GraphicCache.GetBrush(Control.ForeColor), PrintRectangle, stringFormat);
                    break;
                case ShapeStyle.Rectangle:
                    // A CornerWidth of zero draws square corners; any other value builds a rounded
                    // path from the corner and line widths.
                    if (Control.CornerWidth == 0)
                    {
                        DrawBackground(g, PrintRectangle, Control.BackColor, Control.BackColorBlend);

                        if (Control.LineWidth > 0)
                        {
                            using (Pen p = new Pen(Control.ForeColor, Convert.ToSingle(Control.LineWidth * 100)))
                            {
                                g.DrawRectangle(p, PrintRectangle.Left, PrintRectangle.Top, PrintRectangle.Width, PrintRectangle.Height);
                            }
                        }
                    }
                    else
                    {
                        System.Drawing.Drawing2D.GraphicsPath pp = UI.GetRoundedRectanglePath(PrintRectangle, Convert.ToInt32(Control.CornerWidth * 100), Convert.ToInt32(Control.LineWidth * 100));
                        // With no blend, the rounded path is filled and outlined here; with a
                        // blend, one helper draws the fill and the border.
                        if (Control.BackColorBlend.IsEmpty)
                        {
                            if (Control.BackColor != Color.Transparent)
                            {
                                g.FillPath(Controls.GraphicCache.GetBrush(Control.BackColor), pp);
                            }

                            if (Control.LineWidth > 0)
                            {
                                using (Pen p = new Pen(Control.ForeColor, Convert.ToSingle(Control.LineWidth * 100)))
                                {
                                    g.DrawPath(p, pp);
                                }
                            }
                        }
                        else
                        {
                            UI.DrawRoundedRectangle(g, PrintRectangle, Convert.ToInt32(Control.LineWidth * 100), Convert.ToInt32(Control.CornerWidth * 100), Control.ForeColor, Control.BackColor, Control.BackColorBlend);
                        }
                    }
                    break;
                // Draws along the top edge of the rectangle from left to right; the control's
                // height has no effect.
                case ShapeStyle.HorizontalLine:
                    using (Pen p = new System.Drawing.Pen(Control.ForeColor, Convert.ToSingle(Control.LineWidth * 100)))
                    {
                        g.DrawLine(p, PrintRectangle.X, PrintRectangle.Y, (PrintRectangle.Right), PrintRectangle.Y);
                    }
                    break;
                // Draws along the left edge from top to bottom; the control's width has no effect.
                case ShapeStyle.VerticalLine:
                    using (Pen p = new System.Drawing.Pen(Control.ForeColor, Convert.ToSingle(Control.LineWidth * 100)))
                    {
                        g.DrawLine(p, PrintRectangle.X, PrintRectangle.Y, PrintRectangle.X, PrintRectangle.Bottom);
                    }
                    break;
                case ShapeStyle.Image:
                    // White and Transparent both count as no background here, so no fill is drawn
                    // for either.
                    if (Control.BackColor != Color.White && Control.BackColor != Color.Transparent)
                    {
                        g.FillRectangle(Controls.GraphicCache.GetBrush(Control.BackColor), PrintRectangle);
                    }

                    if (Control.LineWidth > 0)
                    {
                        using (Pen p = new Pen(Control.ForeColor, Convert.ToSingle(Control.LineWidth * 100)))
                        {
                            g.DrawRectangle(p, PrintRectangle.Left, PrintRectangle.Top, PrintRectangle.Width, PrintRectangle.Height);
                        }
                    }

                    // LabelAlignment sets only the horizontal placement of the zoomed image; it is
                    // always aligned to the top.
                    StringAlignment stringAlign = StringAlignment.Near;
                    if (Control.LabelAlignment == TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Center)
                    {
                        stringAlign = StringAlignment.Center;
                    }
                    else if (Control.LabelAlignment == TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Right)
                    {
                        stringAlign = StringAlignment.Far;
                    }

                    // Without an image, only the background and the border appear.
                    if (Control.Image != null)
                    {
                        UI.DrawPictureZoomed(g, Control.Image, PrintRectangle, stringAlign, StringAlignment.Near, 0, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws data-bound step controls; StepStyle decides whether the value shows as a checkbox,
        /// an image, a barcode or text.
        /// </summary>
        private static void DrawStepControl(Graphics g, PrintOutputControl Control, Rectangle PrintRectangle, MFDeviceManager DeviceManager)
        {
            switch (Control.StepStyle)
            {
                case StepStyle.CheckBox:
                    string controlValue = Control.StringPrintValue;
                    bool isChecked = false;
                    // Any value other than null, empty or "0" counts as checked, e.g. "1" or
                    // "yes".
                    if (controlValue == null || controlValue.Length == 0 || controlValue == "0")
                    {
                        isChecked = false;
                    }
                    else
                    {
                        isChecked = true;
                    }

                    Bitmap keyImage = null;
                    Rectangle keyRect;
                    // Custom images are used only when both the normal and the down image are set;
                    // otherwise the built-in checkbox images are used.
                    if (Control.Image != null && Control.ImageDown != null)
                    {
                        keyImage = isChecked ? Control.ImageDown : Control.Image;
                        keyRect = UI.CalculateZoomedRect(PrintRectangle, keyImage.Width, keyImage.Height, StringAlignment.Near, StringAlignment.Near, 1);
                    }
                    else
                    {
                        keyImage = isChecked ? Utility.ImageCheckboxChecked : Utility.ImageCheckboxUnchecked;
                        // (0.25 * 3.0) * 25.0 = 18.75, which rounds to 19, so the built-in box is
                        // 19 hundredths of an inch square at the top-left, whatever the control's
                        // size.
                        int keyWidth = Convert.ToInt32((0.25 * 3.0) * 25.0);
                        keyRect = new Rectangle(PrintRectangle.Left, PrintRectangle.Top, keyWidth, keyWidth);
                    }

                    if (Control.BackColor != Color.White && Control.BackColor != Color.Transparent)
                    {
                        g.FillRectangle(Controls.GraphicCache.GetBrush(Control.BackColor), PrintRectangle);
                    }

                    // This mode stays set on the page's Graphics, so every later image on the same
                    // page is also drawn with it.
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(keyImage, keyRect);
                    break;

                case StepStyle.Barcode:
                case StepStyle.ImageOnly:
                case StepStyle.ImageOnlyStretch:
                case StepStyle.ImageOnlyZoom:
                    // The four image-like styles share the background fill and differ only in how
                    // stepImage is made and placed.
                    if (Control.BackColor != Color.White && Control.BackColor != Color.Transparent)
                    {
                        g.FillRectangle(Controls.GraphicCache.GetBrush(Control.BackColor), PrintRectangle);
                    }

                    Bitmap stepImage = null;
                    if (Control.StepStyle == StepStyle.Barcode)
                    {
                        try
                        {
                            // An empty value makes no barcode and no error, and then nothing is
                            // drawn beyond the background.
                            if (Control.StringPrintValue != null && Control.StringPrintValue.Length > 0)
                            {
                                // The barcode is built for the printer's actual DPI so its bars
                                // come out at device resolution; the width and height are passed
                                // in inches.
                                stepImage = MFBarcodeMaker.CreateBarcode(Control.StringPrintValue, Control.BarcodeOptions, Control.Width, Control.Height,
                                    g.DpiX, g.DpiY);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A barcode failure is printed inside the control's area instead of
                            // stopping the print job.
                            using (Font errFont = new Font("Arial", 8))
                            {
                                g.DrawString("Error generating barcode: " + ex.Message, errFont, Controls.GraphicCache.GetBrush(Color.Black), PrintRectangle);
                            }
                        }
                    }
                    else
                    {
                        // Non-barcode styles print the image value that is already prepared on the
                        // control.
                        stepImage = Control.ImagePrintValue;
                    }

                    if (stepImage != null)
                    {
                        if (Control.StepStyle == StepStyle.Barcode)
                        {
                            // Barcodes are zoomed to fit and pinned to the top-left.
                            UI.DrawPictureZoomed(g, stepImage, PrintRectangle, StringAlignment.Near, StringAlignment.Near, 0, false);
                        }
                        else if (Control.StepStyle == StepStyle.ImageOnly)
                        {
                            // Draws at the image's own size from the top-left corner, with no
                            // scaling to the rectangle.
                            g.DrawImage(stepImage, PrintRectangle.X, PrintRectangle.Y);
                        }
                        else if (Control.StepStyle == StepStyle.ImageOnlyStretch)
                        {
                            // Maps the whole source image onto the rectangle, so the aspect ratio
                            // is not kept.
                            g.DrawImage(stepImage, PrintRectangle,
                                new Rectangle(0, 0, stepImage.Width, stepImage.Height), GraphicsUnit.Pixel);
                        }
                        else if (Control.StepStyle == StepStyle.ImageOnlyZoom)
                        {
                            // Zoomed images take their horizontal placement from LabelAlignment
                            // and are always aligned to the top.
                            StringAlignment stringAlign = StringAlignment.Near;
                            if (Control.LabelAlignment == TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Center)
                            {
                                stringAlign = StringAlignment.Center;
                            }
                            else if (Control.LabelAlignment == TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Right)
                            {
                                stringAlign = StringAlignment.Far;
                            }

                            UI.DrawPictureZoomed(g, stepImage, PrintRectangle, stringAlign, StringAlignment.Near, 0, false);
                        }
                    }
                    else if (Control.StringPrintValue != null && Control.StringPrintValue.Length > 0)
                    {
                        g.DrawString(Control.StringPrintValue, Control.Font, Controls.GraphicCache.GetBrush(Color.Black), PrintRectangle);
                    }
                    break;
                default:
                    // Every other step style prints its value as text in ForeColor, aligned by
                    // LabelAlignment.
                    if (Control.BackColor != Color.White && Control.BackColor != Color.Transparent)
                    {
                        g.FillRectangle(Controls.GraphicCache.GetBrush(Control.BackColor), PrintRectangle);
                    }

                    string stepText = Control.StringPrintValue;

                    if (stepText != null && stepText.Length > 0)
                    {
                        StringFormat stringFormat = Controls.GraphicCache.LeftTopFormat;
                        if (Control.LabelAlignment == TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Center)
                        {
                            stringFormat = Controls.GraphicCache.CenterTopFormat;
                        }
                        else if (Control.LabelAlignment == TelleRa.ScreenDesign.LabelAlignments.LabelAlignment.Right)
                        {
                            stringFormat = Controls.GraphicCache.RightTopFormat;
                        }

                        g.DrawString(stepText, Control.Font, Controls.GraphicCache.GetBrush(Control.ForeColor), PrintRectangle, stringFormat);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws a framed box with its caption sitting on the top border, starting 10 hundredths of
        /// an inch in from the left edge.
        /// </summary>
        private static void DrawGroupBoxControl(Graphics g, PrintOutputControl Control, Rectangle PrintRectangle)
        {
            // A Transparent back color gives a null brush, which skips the fill.
            Brush groupBack = (Control.BackColor != Color.Transparent) ? Controls.GraphicCache.GetBrush(Control.BackColor) : null;
            Brush groupFore = Controls.GraphicCache.GetBrush(Control.ForeColor);
            Pen p = Controls.GraphicCache.GetPen(Control.ForeColor);
            SizeF labelRect = g.MeasureString(Control.StringPrintValue, Control.Font);
            Rectangle labelRectangle = new Rectangle(PrintRectangle.X + 10, PrintRectangle.Y, (int)labelRect.Width, (int)labelRect.Height);
            Rectangle groupRectangle = new Rectangle(PrintRectangle.X, PrintRectangle.Y, PrintRectangle.Width, PrintRectangle.Height);

            // The frame's top is moved down by half the caption height so the line runs through
            // the middle of the caption. Subtracting 1 keeps the right and bottom edges inside the
            // rectangle.
            Rectangle borderGroupRectangle = new Rectangle(groupRectangle.Left, groupRectangle.Top + labelRectangle.Height / 2,
                groupRectangle.Width - 1, (groupRectangle.Height - 1 - labelRectangle.Height / 2));

            if (groupBack != null)
            {
                g.FillRectangle(groupBack, groupRectangle);
            }

            string text = Control.StringPrintValue;
            // A null caption draws neither the frame nor the caption; only the background fill
            // remains.
            if (text != null)
            {
                // The top border is drawn as two pieces, left of and right of the caption, leaving
                // a gap where the text goes.
                g.DrawLine(p, borderGroupRectangle.Left, borderGroupRectangle.Top, labelRectangle.Left, borderGroupRectangle.Top);
                g.DrawLine(p, labelRectangle.Right, borderGroupRectangle.Top, borderGroupRectangle.Right, borderGroupRectangle.Top);
                g.DrawLine(p, borderGroupRectangle.Right, borderGroupRectangle.Top, borderGroupRectangle.Right, borderGroupRectangle.Bottom);
                g.DrawLine(p, borderGroupRectangle.Right, borderGroupRectangle.Bottom, borderGroupRectangle.Left, borderGroupRectangle.Bottom);
                g.DrawLine(p, borderGroupRectangle.Left, borderGroupRectangle.Bottom, borderGroupRectangle.Left, borderGroupRectangle.Top);

                g.DrawString(text, Control.Font, groupFore, labelRectangle.Left, labelRectangle.Top);
            }
        }

        /// <summary>
        /// Column widths are worked out first, then drawing is clipped to the control's rectangle.
        /// </summary>
        private static void DrawGridControl(Graphics g, PrintOutputControl Control, Rectangle PrintRectangle)
        {
            uint dataRowCount = Control.GridValueRowCount;
            GridStyle gridStyle = Control.GridStyle;

            int widthUsed = 0;
            int[] columnWidths = new int[gridStyle.ColumnCount];
            for (uint columnIndex = 0; columnIndex < gridStyle.ColumnCount; columnIndex++)
            {
                // Hidden columns, and every column after the width is used up, get width 0 and are
                // skipped when drawing.
                if (gridStyle.GetGridColumnStyle(columnIndex).Hidden || (widthUsed >= PrintRectangle.Width))
                {
                    columnWidths[columnIndex] = 0;
                }
                else
                {
                    // Style widths are taken as 96 per inch and turned into hundredths, e.g. 192
                    // becomes 200.
                    columnWidths[columnIndex] = Convert.ToInt32((100.0f * (gridStyle.GetGridColumnStyle(columnIndex).Width / 96.0f)));
                    widthUsed += columnWidths[columnIndex];

                    // The column that crosses the edge is cut to fit, e.g. area 500, 400 used,
                    // next width 200: the total becomes 600, the column is cut to 100 and the used
                    // width becomes 500.
                    if (widthUsed > PrintRectangle.Width)
                    {
                        columnWidths[columnIndex] = columnWidths[columnIndex] - (widthUsed - PrintRectangle.Width);
                        widthUsed = PrintRectangle.Width;
                    }
                }
            }

            // ExtendedColumn counts from 1, and 0 means none; that column gets all leftover width,
            // e.g. 400 of 500 used adds 100 to array index ExtendedColumn - 1.
            if (gridStyle.ExtendedColumn > 0 && widthUsed < PrintRectangle.Width)
            {
                columnWidths[gridStyle.ExtendedColumn - 1] += PrintRectangle.Width - widthUsed;
            }

            // The previous clip is saved and restored in finally, so later controls on the page
            // are not cut off by this grid's bounds.
            Region previousClip = g.Clip;

            g.Clip = new Region(PrintRectangle);
            try
            {
                // The whole area is first filled with the unused-area color; empty space below the
                // rows and right of the columns keeps it.
                g.FillRectangle(GraphicCache.GetBrush(gridStyle.UnusedAreaColor), PrintRectangle);

                int rowOffsetY = PrintRectangle.Top;
                if (gridStyle.ShowHeader)
                {
                    rowOffsetY = DrawGridHeader(g, gridStyle, Control, PrintRectangle.Left, rowOffsetY, columnWidths);
                }

                // Row 0 holds the header values, so data starts at row 1, and dataRowCount
                // includes that header row, e.g. 4 gives rows 1 to 3. Rows stop once one would
                // start below the bottom; a row that starts inside is drawn and clipped.
                for (uint rowIndex = 1; (rowOffsetY < PrintRectangle.Bottom) && (rowIndex < dataRowCount); rowIndex++)
                {
                    rowOffsetY = DrawDataRow(g, gridStyle, Control, rowIndex, PrintRectangle.Left, rowOffsetY, columnWidths);
                }

                if (gridStyle.ShowBorder)
                {
                    // The border is always black, whatever the control's ForeColor.
                    g.DrawRectangle(GraphicCache.GetPen(Color.Black),
                        new Rectangle(PrintRectangle.Left, PrintRectangle.Top, PrintRectangle.Width, PrintRectangle.Height));
                }
            }
            finally
            {
                g.Clip = previousClip;
            }
        }

        /// <summary>
        /// Draws row 0 across the visible columns and returns the Y position where the first data
        /// row starts.
        /// </summary>
        private static int DrawGridHeader(Graphics g, GridStyle GridStyle, PrintOutputControl Control, int Left, int Top, int[] ColumnWidths)
        {
            // Height is measured from a sample with tall and low letters so it fits any text in
            // the font, plus 1 for spacing.
            int headerHeight = Convert.ToInt32(g.MeasureString("Xj_", Control.Font).Height + 1);

            int columnLeft = Left;

            int columnWidth;
            Rectangle columnRect;
            GridDisplayInfo displayVal;

            for (uint columnIndex = 0; columnIndex < ColumnWidths.Length; columnIndex++)
            {
                columnWidth = ColumnWidths[columnIndex];
                if (columnWidth > 0)
                {
                    columnRect = new Rectangle(columnLeft, Top, columnWidth, headerHeight);
                    // Grid values use 1-based column numbers, hence the +1 on the array index.
                    displayVal = Control.GetGridPrintValue(0, columnIndex + 1);
                    ClientGrid.DrawGridDisplayInfo(g, Control.Font, displayVal, false, columnRect, GridStyle);

                    columnLeft += columnWidth;
                }
            }

            return Top + headerHeight;
        }

        /// <summary>
        /// Draws one data row over the visible columns and returns the Y position where the next
        /// row starts.
        /// </summary>
        private static int DrawDataRow(Graphics g, GridStyle GridStyle, PrintOutputControl Control, uint DataRow, int Left, int Top, int[] ColumnWidths)
        {
            int dataRowHeight = Convert.ToInt32(g.MeasureString("Xj_", Control.Font).Height);
            // A positive DataRowHeight overrides the measured height and is scaled from 96 per
            // inch to hundredths, e.g. 24 gives 25.
            if (GridStyle.DataRowHeight > 0)
            {
                dataRowHeight = Convert.ToInt32((100.0F * (GridStyle.DataRowHeight / 96.0F)));
            }

            int columnLeft = Left;

            int columnWidth;
            Rectangle columnRect;
            GridDisplayInfo displayVal;

            for (uint columnIndex = 0; columnIndex < ColumnWidths.Length; columnIndex++)
            {
                columnWidth = ColumnWidths[columnIndex];
                if (columnWidth > 0)
                {
                    columnRect = new Rectangle(columnLeft, Top, columnWidth, dataRowHeight);
                    displayVal = Control.GetGridPrintValue(DataRow, columnIndex + 1);
                    ClientGrid.DrawGridDisplayInfo(g, Control.Font, displayVal, false, columnRect, GridStyle);

                    columnLeft += columnWidth;
                }
            }

            return Top + dataRowHeight;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Only drops the references to the form and the manager; a later OutputSendData call fails
        /// because parentForm is then null.
        /// </summary>
        public void Dispose()
        {
            parentManager = null;
            parentForm = null;
        }
        #endregion
    }
}
