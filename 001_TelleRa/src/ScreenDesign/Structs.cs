/*
 * Byte-backed enumerations that describe a designed screen: the kind of control, label placement,
 * layout target, shape drawing style and the input or display style of a step. Each member pairs
 * its numeric value with a Description attribute holding user-facing text, which for several
 * members differs from the member name.
 */
using System;
using System.ComponentModel;

namespace TelleRa.ScreenDesign
{
    /// <summary>
    /// Members have no explicit values, so they number from 0 in declaration order: Step 0,
    /// GroupBox 1, Shape 2, Grid 3. Inserting a member before Grid would change the number of every
    /// member after it.
    /// </summary>
    public enum ControlType : byte
    {
        [Description("Step")] Step,
        [Description("Group Box")] GroupBox,
        [Description("Shape")] Shape,
        [Description("Grid")] Grid
    }



    public enum LabelPosition : byte
    {
        [Description("None")] None = 0,
        [Description("Left")] Left = 1,
        [Description("Top")] Top = 2,
        [Description("Right")] Right = 3,
        /// <summary>
        /// The member name is Below while its display text is Bottom, so code matching on the text
        /// and code matching on the name see different words.
        /// </summary>
        [Description("Bottom")] Below = 4
    }



    public enum ScreenLayoutType : byte
    {
        [Description("Device")] Device = 0,
        [Description("Print")] Print = 1,
        [Description("Web")] Web = 2,
        [Description("Windows")] Windows = 3,
        [Description("Portrait")] Portrait = 4,
        /// <summary>
        /// The display text says Landscape Only while the name is LandscapeAll; the underlying byte
        /// is 5 either way.
        /// </summary>
        [Description("Landscape Only")] LandscapeAll = 5
    }



    /// <summary>
    /// Values run 0 to 7 without gaps. Image and Label here are shape styles, distinct from the
    /// StepStyle members ImageOnly and LabelOnly.
    /// </summary>
    public enum ShapeStyle : byte
    {
        [Description("Rectangle")] Rectangle = 0,
        [Description("Horizontal Line")] HorizontalLine = 1,
        [Description("Vertical Line")] VerticalLine = 2,
        [Description("Image")] Image = 3,
        [Description("Label")] Label = 4,
        [Description("Circle")] Circle = 5,
        [Description("Rounded Rectangle")] RoundedRectangle = 6,
        [Description("Cylinder")] Cylinder = 7
    }



    /// <summary>
    /// Explicit values 0 through 52 are contiguous, and the byte backing caps any further member at
    /// 255.
    /// </summary>
    public enum StepStyle : byte
    {
        [Description("Combo Box")] ComboBox = 0,
        [Description("Drop-down List")] ComboList = 1,
        [Description("Calendar")] Calendar = 2,
        [Description("Single-line Text Box")] TextBox = 3,
        [Description("Multi-line Text Box")] MultilineTextBox = 4,
        [Description("Check Box")] CheckBox = 5,
        [Description("File Attachment")] FileAttachment = 6,
        /// <summary>
        /// Several members are named differently from their display text; for example, Photograph
        /// shows as Camera Capture and Startbox as Attachment Button.
        /// </summary>
        [Description("Camera Capture")] Photograph = 7,
        [Description("Audio File Attachment")] Audio = 8,
        [Description("Function Button")] FunctionButton = 9,
        [Description("Barcode Scanner")] Barcode = 10,
        [Description("Signature Capture")] DigitalSignature = 11,
        [Description("Read-only Label")] LabelOnly = 12,
        [Description("Sketchpad")] Drawing = 13,
        [Description("Magnetic Strip Reader")] MagneticStripReader = 14,
        [Description("Numeric Keypad")] NumericKeypad = 15,
        [Description("Fingerprint Scan")] FingerprintScan = 16,
        [Description("Image Display")] ImageOnly = 17,
        [Description("Image Display (Stretch)")] ImageOnlyStretch = 18,
        [Description("Image Function Button")] ImageFunctionButton = 19,
        [Description("Drop-down Keyboard")] AlphaKeypad = 20,
        [Description("Barcode Image")] BarcodeImage = 21,
        [Description("RFID Capture")] RFID = 22,
        [Description("Image Display (Zoom)")] ImageOnlyZoom = 23,
        [Description("Normal")] Normal = 24,
        [Description("Multiple Choice Box")] MultipleChoice = 25,
        [Description("Printer List")] PrinterList = 26,
        [Description("Printer List Caption")] PrinterListCaption = 27,
        [Description("Attachment Button")] Startbox = 28,
        /// <summary>
        /// Members 29 to 34 share the Client_Default prefix, and their text drops it, showing only
        /// size and widget, such as Small Gauge.
        /// </summary>
        [Description("Small Up-Down")] Client_DefaultSmallUpDown = 29,
        [Description("Small Calculator")] Client_DefaultSmallCalculator = 30,
        [Description("Small Picture Slide Show")] Client_DefaultSmallPictureSlideShow = 31,
        [Description("Small Timespan")] Client_DefaultSmallTimespan = 32,
        [Description("Middle Pop-up")] Client_DefaultMiddlePopup = 33,
        [Description("Small Gauge")] Client_DefaultSmallGauge = 34,
        [Description("Data")] Data = 35,
        [Description("Stored Data")] Store_Data = 36,
        [Description("Disabled")] Disabled = 37,
        [Description("Focus")] Focus = 38,
        [Description("Press Effect")] PressEffect = 39,
        [Description("Identical")] TotallyIdentical = 40,
        [Description("Editable Field")] FieldEditable = 41,
        [Description("Field Label")] FieldLabel = 42,
        [Description("Entry Combo Box")] InputEntryCombo = 43,
        [Description("Field Label (Left, Stacked)")] FieldLabelLeftStacked = 44,
        [Description("Field Label (Right, Stacked)")] FieldLabelRightStacked = 45,
        [Description("List Box")] ListBox = 46,
        [Description("List Search Box")] ListSearchBox = 47,
        [Description("Multiple Value Display")] MultiDisplay = 48,
        [Description("Multiple Selection")] InputMultiSelect = 49,
        [Description("Square Button")] Square = 50,
        [Description("Oval Button")] Oval = 51,
        [Description("Label (As Is)")] LabelAsis = 52
    }
}
