using System.Linq;


namespace TelleRa.DeviceManager
{
    /// <summary>
    /// Size 8 equals its single field, which holds one native instance reference.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct DeviceEngineHost
    {
        /// <summary>
        /// The only contents are the native instance value. Managed code has no other state here.
        /// </summary>
        private long __native_instance;
    }
    /// <summary>
    /// Types of devices that can be created, both input and output devices are defined here 
    /// </summary>
    public enum IODeviceType : short
    {
        /// <summary>
        /// No device exists
        /// </summary>
        [global::System.ComponentModel.Description("NoDevice")]
        NoDevice = 9999,
        #region INPUT DEVICES 
        /// <summary>
        /// File attachment - from a local folder or remote url.
        /// ValueParameter is URL, RemoteFilePath or LocalFilePath
        /// </summary>
        [global::System.ComponentModel.Description("FileAttachment")]
        InputFileAttachment = 0,
        /// <summary>
        /// Barcode Sensor, including 2D barcodes
        /// NSData, string, UIImage
        /// </summary>
        [global::System.ComponentModel.Description("BarcodeScanner")]
        InputBarcodeScanner = 1,
        /// <summary>
        /// Camera
        /// NSData (jpeg), UIImage
        /// </summary>
        [global::System.ComponentModel.Description("Camera")]
        InputCamera = 2,
        /// <summary>
        /// Mag Strip Reader - credit cards etc.
        /// string, MFMagStripInfo
        /// </summary>
        [global::System.ComponentModel.Description("MagneticStripReader")]
        InputMagStripReader = 3,
        /// <summary>
        /// Sketch Pad, off screen bitmap where user can draw
        /// UIImage 
        /// </summary>
        [global::System.ComponentModel.Description("SketchPad")]
        InputSketchPad = 4,
        /// <summary>
        /// Signature capture
        /// UIImage 
        /// </summary>
        [global::System.ComponentModel.Description("SignatureCapture")]
        InputSignatureCapture = 5,
        /// <summary>
        /// Audio recorder
        /// </summary>
        [global::System.ComponentModel.Description("AudioRecorder")]
        InputAudio = 6,
        /// <summary>
        /// RFID Reader
        /// string
        /// </summary>
        [global::System.ComponentModel.Description("RFIDReader")]
        InputRFIDReader = 7,
        /// <summary>
        /// Fingerprint scanner
        /// </summary>
        [global::System.ComponentModel.Description("FingerprintScanner")]
        InputFingerprintScanner = 8,
        #endregion
        #region OUTPUT DEVICES 
        /// <summary>
        /// File Preview, e.g. Microsoft RDP file, PDF, Acrobat, etc.
        /// </summary>
        [global::System.ComponentModel.Description("FileViewer")]
        OutputFileViewer = 1000,
        /// <summary>
        /// Printer: Bluetooth, wireless or native port
        /// </summary>
        [global::System.ComponentModel.Description("Printer")]
        OutputPrinter,
        /// <summary>
        /// PDF Writer
        /// </summary>
        [global::System.ComponentModel.Description("PDFWriter")]
        OutputPDFWriter,
        /// <summary>
        /// Audio Player
        /// </summary>
        [global::System.ComponentModel.Description("AudioPlayer")]
        OutputAudioPlayer = 1006,
        /// <summary>
        /// RFIDWriter
        /// string
        /// </summary>
        [global::System.ComponentModel.Description("RFIDWriter")]
        OutputRFIDWriter,

        #endregion
    }
    /// <summary>
    /// Opaque 48-byte native value.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFDeviceManager
    {
        /// <summary>
        /// 8 of 48 bytes are declared.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Size 8 equals the single field with no padding. It shares its name with the public MFIDevice
    /// interface in another namespace.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFIDevice
    {
        /// <summary>
        /// Fills the whole 8-byte layout.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Size 16 with one 8-byte field declared, so 8 bytes are reserved after _Filepath.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    internal struct SoundOutputParameter
    {
        /// <summary>
        /// Named as a file path but declared as a long, so the native side owns how it is read.
        /// </summary>
        private long _Filepath;
    }
}

// Named in the usings of DotNet/DeviceManager/DevEngineHost.cs; they have no types of their own.
namespace TelleRa.DesignTime
{
}
namespace TelleRa.DotNet.DesignTime
{
}
