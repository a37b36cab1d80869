/*
 * Lists the kinds of value a result can hold, each with a Description attribute that gives its
 * display text. Members are int-backed with explicit values, and they are declared out of numeric
 * order, so only the number identifies a member, not its position. For example, Image (1001) is
 * declared long after File (1000) yet sits right between File and Video (1002). The numbers
 * cluster in bands: negatives at -4 to -1, small codes for text and date kinds, 100-103 for
 * numbers, 1000-1010 for files and media, 2000 and 3000 for scans, 8000-8009 for structured data
 * and 9980-9999 for the rest.
 */
using System;
using System.ComponentModel;
namespace TelleRa.AppRuntime
{
    public enum ResultType
    {
        /// <summary>
        /// String is 0, so default(ResultType) and any uninitialised field of this type read as
        /// String.
        /// </summary>
        [Description("Text")]
        String = 0,
        [Description("Date/Time")]
        DateTime = 10,
        [Description("Whole Number")]
        Integer = 100,
        [Description("Decimal Number")]
        Double = 101,
        [Description("Currency")]
        Currency = 102,
        [Description("Drawing")]
        Drawing = 1003,
        [Description("Audio Clip (Sound)")]
        Sound = 1004,
        [Description("Photograph")]
        Photo = 1005,
        [Description("Digital Signature")]
        DigitalSignature = 1006,
        [Description("Fingerprint Data")]
        FingerprintData = 1007,
        [Description("Barcode Scan")]
        Barcode = 2000,
        [Description("Raw Data (Magnetic Strip, RFID etc...)")]
        RawData = 3000,
        [Description("File Attachment")]
        File = 1000,
        [Description("Multiple Value Grid")]
        MultiValueGrid = 8000,
        [Description("Property Controller")]
        PropertyController = 9997,
        [Description("Function")]
        Function = 9998,
        [Description("User Comment")]
        UserComment = 9999,
        /// <summary>
        /// The four negative members, -1 to -4, sit apart from every positive kind and below the
        /// default String (0).
        /// </summary>
        [Description("Null")]
        Null = -1,
        [Description("Unspecified")]
        Unspecified = -2,
        [Description("Unknown")]
        Unknown = -3,
        [Description("Any Type")]
        Any = -4,
        /// <summary>
        /// EmailAddress through Label take 1 to 8, filling the gap between String (0) and DateTime
        /// (10).
        /// </summary>
        [Description("Email Address")]
        EmailAddress = 1,
        [Description("Phone Number")]
        PhoneNumber = 2,
        [Description("Path")]
        Path = 3,
        [Description("GUID")]
        Guid = 4,
        [Description("Identifier")]
        Identifier = 5,
        [Description("Drop-down List")]
        DropDownList = 6,
        [Description("Radio Buttons")]
        RadioButtons = 7,
        [Description("Label")]
        Label = 8,
        /// <summary>
        /// Date, TimeOfDay, Hours and Minutes take 11 to 14, directly after DateTime (10).
        /// </summary>
        [Description("Date")]
        Date = 11,
        [Description("Time of Day")]
        TimeOfDay = 12,
        [Description("Hours")]
        Hours = 13,
        [Description("Minutes")]
        Minutes = 14,
        /// <summary>
        /// The GPS kinds use 20 and 21, while Boolean and Toggle below use 50 and 51.
        /// </summary>
        [Description("GPS Coordinate")]
        GPSCoordinate = 20,
        [Description("Geocode Result")]
        GeoCodeResult = 21,
        [Description("Yes/No")]
        Boolean = 50,
        [Description("Toggle")]
        Toggle = 51,
        /// <summary>
        /// Percentage takes 103, the next number after Currency (102).
        /// </summary>
        [Description("Percentage")]
        Percentage = 103,
        /// <summary>
        /// Image through Blob fill 1001, 1002 and 1008 to 1010 around the earlier 1000 and
        /// 1003-1007 members.
        /// </summary>
        [Description("Image")]
        Image = 1001,
        [Description("Video Clip")]
        Video = 1002,
        [Description("Screen Shot")]
        ScreenShot = 1008,
        [Description("PNG Image")]
        PNGImage = 1009,
        [Description("Binary Data")]
        Blob = 1010,
        /// <summary>
        /// 8001 to 8009 continue the block opened by MultiValueGrid (8000).
        /// </summary>
        [Description("Grid Single Value")]
        GridSingleValue = 8001,
        [Description("Table")]
        Table = 8002,
        [Description("Bar Graph")]
        BarGraph = 8003,
        [Description("Name/Value List")]
        NVPList = 8004,
        [Description("Playlist")]
        Playlist = 8005,
        [Description("Data Import")]
        DataImport = 8006,
        [Description("Business Object")]
        BusinessObject = 8007,
        [Description("Step Data")]
        StepData = 8008,
        [Description("User Object Block")]
        UserObjectBlock = 8009,
        /// <summary>
        /// 9980 to 9994 fill the range below PropertyController (9997), Function (9998) and
        /// UserComment (9999), which leaves 9995 and 9996 unused.
        /// </summary>
        [Description("Page")]
        Page = 9980,
        [Description("Container")]
        Container = 9981,
        [Description("Shape")]
        ShapeControl = 9982,
        [Description("Reserved")]
        Reserved = 9983,
        [Description("Action")]
        Action = 9984,
        [Description("App Event")]
        AppEvent = 9985,
        [Description("Process Code")]
        ProcessCodeStep = 9986,
        [Description("Process Code Reset")]
        ProcessCodeReset = 9987,
        [Description("Ad Hoc Parts Usage")]
        AdHocPartsUsage = 9988,
        [Description("Temporary Text Variable")]
        VarTempString = 9989,
        [Description("Temporary Number Variable")]
        VarTempNumeric = 9990,
        [Description("Scalar Variable")]
        ScalarVariable = 9991,
        [Description("Manual")]
        Manual = 9992,
        [Description("Step")]
        Step = 9993,
        [Description("Filtered")]
        Filtered = 9994
    }
}
