using System;
using System.ComponentModel;
using System.Device.Location;
using System.Timers;
using System.Windows.Forms;
namespace TelleRa.AppRuntime
{
    //#Enum ResultInputMechanism : "Result Entry"
    public enum ResultInputMechanism
    {
        //#EnumValue TextBox : "Single-line Text Box"
        [Description("Single-line Text Box")]  
        TextBox = 0,
        //#EnumValue MultilineTextBox : "Multi-line Text Box"
        [Description("Multi-line Text Box")]
        MultilineTextBox = 1,
        //#EnumValue ComboList : "Drop-down List"
        [Description("Drop-down List")]
        ComboList = 2,
        //#EnumValue ComboBox : "ComboBox (Drop-down List or Text Entry)"
        [Description("ComboBox (Drop-down List or Text Entry)")]
        ComboBox = 3,
        //#EnumValue Calendar : "Calendar"
        [Description("Calendar")]
        Calendar = 4,
        //#EnumValue CheckBox : "Checkbox"
        [Description("Checkbox")]
        CheckBox = 5,
        //#EnumValue RadioButtons : "Radio Buttons"
        [Description("Radio Buttons")]
        RadioButtons = 6,
        //#EnumValue NumericKeypad : "Numeric Keypad"
        [Description("Numeric Keypad")]
        NumericKeypad = 7,
        //#EnumValue AlphaKeypad : "Drop-down Keyboard"
        [Description("Drop-down Keyboard")]
        AlphaKeypad = 8,

        //#EnumValue FunctionButton : "Push Button"
        [Description("Push Button")]
        FunctionButton = 101,


        //#EnumValue FileAttachment : "File Attachment"
        [Description("File Attachment")]
        FileAttachment = 1000,
        //#EnumValue Camera : "Camera Capture"
        [Description("Camera Capture")]
        Camera = 1001,
        //#EnumValue AudioRecorder : "Audio Recorder"
        [Description("Audio Recorder")]
        AudioRecorder = 1002,
        //#EnumValue FingerprintScanner : "Fingerprint Scanner"
        [Description("Fingerprint Scanner")]
        FingerprintScanner = 1003,
        //#EnumValue DigitalSignatureCapture : "Signature Capture"
        [Description("Signature Capture")]
        DigitalSignatureCapture = 1006,
        //#EnumValue BarcodeReader : "Barcode Scanner"
        [Description("Barcode Scanner")]
        BarcodeReader = 1007,
        //#EnumValue SketchPad : "Sketchpad"
        [Description("Sketchpad")]
        SketchPad = 1008,
        //#EnumValue MagneticStripReader : "Magnetic Stripe Scanner"
        [Description("Magnetic Stripe Scanner")]
        MagneticStripReader = 1009,
        //#EnumValue Grid : "Grid"
        [Description("Grid")]
        Grid = 1010,
        //#EnumValue RFIDScanner : "RFID Scanner"
        [Description("RFID Scanner")]
        RFIDScanner = 1011,
        //#EnumValue NotSpecified : "Not Specified"
        [Description("Not Specified")]
        NotSpecified = -1,
        //#EnumValue Password : "Password Text Box"
        [Description("Password Text Box")]
        Password = 9,
        //#EnumValue Slider : "Slider"
        [Description("Slider")]
        Slider = 10,
        //#EnumValue Slider_Dotted : "Dotted Slider"
        [Description("Dotted Slider")]
        Slider_Dotted = 11,
        //#EnumValue Lookup_Multiple : "Multiple Selection Lookup"
        [Description("Multiple Selection Lookup")]
        Lookup_Multiple = 12,
        //#EnumValue Popup_Calculator : "Pop-up Calculator"
        [Description("Pop-up Calculator")]
        Popup_Calculator = 20,
        //#EnumValue Popup_Timespan : "Pop-up Timespan"
        [Description("Pop-up Timespan")]
        Popup_Timespan = 21,
        //#EnumValue Popup_Gauge : "Pop-up Gauge"
        [Description("Pop-up Gauge")]
        Popup_Gauge = 22,
        //#EnumValue Offline : "Offline"
        [Description("Offline")]
        Offline = 30,
        //#EnumValue VideoRecorder : "Video Recorder"
        [Description("Video Recorder")]
        VideoRecorder = 1012,
        //#EnumValue Slide_Show : "Picture Slide Show"
        [Description("Picture Slide Show")]
        Slide_Show = 1013,
        //#EnumValue Zoom_Picture : "Zoomable Picture"
        [Description("Zoomable Picture")]
        Zoom_Picture = 1014,
        //#EnumValue GPSReceiver : "GPS Receiver"
        [Description("GPS Receiver")]
        GPSReceiver = 1015,
        //#EnumValue MapPicker : "Map Picker"
        [Description("Map Picker")]
        MapPicker = 1016,
        //#EnumValue External_CSV : "External CSV File"
        [Description("External CSV File")]
        External_CSV = 1017,
        //#EnumValue External_XML : "External XML File"
        [Description("External XML File")]
        External_XML = 1018
    }
}
