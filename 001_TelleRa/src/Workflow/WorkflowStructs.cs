/*
 * Declares the fixed-size native workflow configuration structs and the public enums that name the
 * options of several workflow functions. Each struct holds one private long and takes its full
 * byte size, from 8 up to 368, from StructLayout, so it is handled through pointers rather than
 * fields. ChangePhotoConfig, CreateChartConfig, EncryptionConfig and GetMapConfig add static
 * pointer helpers. Construct hands back the block it was given, Attach copies a source block over
 * a target, and Destruct or Destroy ends the block's use. Enum members are numbered from zero by
 * position, and five of the eight enums give every member a Description text.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelleRa.Workflow
{
    /// <summary>
    /// Opaque native AddressLookupConfig of 8 bytes. Like every struct here, the managed wrapper
    /// keeps its settings itself, so the block only stands behind the wrapper's pointer.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct AddressLookupConfig
    {
        /// <summary>
        /// A long is 8 bytes, so here the one field covers the whole declared Size. It is private
        /// and no member reads it, so its value carries no meaning on the managed side.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native AppOperationConfig of 160 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 160)]
    internal struct AppOperationConfig
    {
        /// <summary>
        /// The field covers only the first 8 of the 160 declared bytes; the other 152 exist only as
        /// size. Assigning one AppOperationConfig to another still moves all 160 bytes.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native AutoPopulateConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct AutoPopulateConfig
    {
        /// <summary>
        /// The Size equals the long's 8 bytes, so the block has no room beyond its one field.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native CalculateConfig of 272 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 272)]
    internal struct CalculateConfig
    {
        /// <summary>
        /// The long covers 8 of 272 bytes, which leaves 264 that no field names. Those bytes can be
        /// reached only through a pointer to the whole block.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native ChangePhotoConfig of 176 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 176)]
    internal struct ChangePhotoConfig
    {
        /// <summary>
        /// The field is 8 of the 176 declared bytes. The helpers below never touch single bytes;
        /// they only return, copy or leave the struct as a whole.
        /// </summary>
        private long __fields;

        /// <summary>
        /// Construct does no setup: it writes nothing and returns the same pointer. The block
        /// therefore keeps whatever bytes its memory already held, and a null Block comes back as
        /// null. A caller that needs a known state must fill the block, for instance through
        /// Attach.
        /// </summary>
        public static unsafe ChangePhotoConfig* Construct(ChangePhotoConfig* Block)
        {
            return Block;
        }

        /// <summary>
        /// Attach overwrites the whole Target with Source. Target itself is not checked, so it must
        /// point at writable memory of at least 176 bytes whenever Source is non-null.
        /// </summary>
        public static unsafe void Attach(ChangePhotoConfig* Target, ChangePhotoConfig* Source)
        {
            // With Source null, Attach returns at once and Target keeps its bytes. Otherwise the
            // struct assignment moves the full declared Size, all 176 bytes, and not only the
            // 8-byte field.
            if (Source != null)
                *Target = *Source;
        }

        /// <summary>
        /// Destruct is empty: it neither clears nor frees the block. The memory stays with whoever
        /// allocated it, and any Block value, null included, is accepted.
        /// </summary>
        public static unsafe void Destruct(ChangePhotoConfig* Block)
        {
        }
    }
    /// <summary>
    /// Opaque native ChangePropertiesConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct ChangePropertiesConfig
    {
        /// <summary>
        /// Like AddressLookupConfig, this struct is exactly the size of its long.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native CommentConfig of 144 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 144)]
    internal struct CommentConfig
    {
        /// <summary>
        /// 144 bytes are declared against the field's 8, so 136 lie beyond it. This struct has no
        /// helpers of its own for building or copying a block.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native CreateChartConfig of 216 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 216)]
    internal struct CreateChartConfig
    {
        /// <summary>
        /// 216 bytes in all, of which the long names the first 8. The three helpers follow the same
        /// contract as those of ChangePhotoConfig.
        /// </summary>
        private long __fields;

        /// <summary>
        /// The pointer passes straight through with nothing written, so a fresh block keeps the
        /// bytes it had.
        /// </summary>
        public static unsafe CreateChartConfig* Construct(CreateChartConfig* Block)
        {
            return Block;
        }

        /// <summary>
        /// Target is dereferenced without a check, so it must be a valid block whenever Source is
        /// not null.
        /// </summary>
        public static unsafe void Attach(CreateChartConfig* Target, CreateChartConfig* Source)
        {
            // A null Source makes Attach a no-op; otherwise all 216 bytes of Source replace
            // Target. For example, Attach(t, s) followed by Attach(t, null) leaves t equal to s.
            if (Source != null)
                *Target = *Source;
        }

        /// <summary>
        /// There is nothing to release here, so the memory of the block stays with whoever
        /// allocated it.
        /// </summary>
        public static unsafe void Destruct(CreateChartConfig* Block)
        {
        }
    }
    /// <summary>
    /// Opaque native CreatePdfConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct CreatePdfConfig
    {
        /// <summary>
        /// These 8-byte structs, from CreatePdfConfig onward, declare no helpers and are only
        /// pointed at.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native DBQueryConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct DBQueryConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native DateTimeOperationConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct DateTimeOperationConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native DeleteEDConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct DeleteEDConfig
    {
        /// <summary>
        /// 8 bytes, exactly the one long.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native EncryptionConfig of 112 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 112)]
    internal struct EncryptionConfig
    {
        /// <summary>
        /// The field is 8 of 112 bytes. Unlike the other structs with helpers, EncryptionConfig
        /// ends with Destroy, which can hand the block to the heap, instead of an empty Destruct.
        /// </summary>
        private long __fields;

        /// <summary>
        /// Returns Block unchanged, so a block built here stays as allocated until Attach copies
        /// into it.
        /// </summary>
        public static unsafe EncryptionConfig* Construct(EncryptionConfig* Block)
        {
            return Block;
        }

        /// <summary>
        /// Target must be writable for 112 bytes whenever Source is non-null, since it is not
        /// checked.
        /// </summary>
        public static unsafe void Attach(EncryptionConfig* Target, EncryptionConfig* Source)
        {
            // When Source is non-null, all 112 bytes of Source are copied over Target; with null,
            // Target is left as it was.
            if (Source != null)
                *Target = *Source;
        }

        /// <summary>
        /// Frees the block when Free is set (as the delete form of the native destructor does).
        /// </summary>
        public static unsafe void Destroy(EncryptionConfig* Block, uint Free)
        {
            // Any nonzero Free selects the delete path, not only 1. Destroy(p, 0) returns with p
            // untouched, while Destroy(p, 2) passes p on to NativeHeap.Delete. With Free equal to
            // 0, the block is still the caller's to release.
            if (Free != 0)
                DotNet.NativeHeap.Delete(Block);
        }
    }
    /// <summary>
    /// Opaque native ExecuteFunctionConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct ExecuteFunctionConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native FileOperationConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct FileOperationConfig
    {
        /// <summary>
        /// As with the other 8-byte structs, the size here is just the long.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native ForEachConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct ForEachConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native GetDeviceStatusesConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct GetDeviceStatusesConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native GetGPSInfoConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct GetGPSInfoConfig
    {
        /// <summary>
        /// Only 8 bytes, with no helpers declared.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native GetMapConfig of 368 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 368)]
    internal struct GetMapConfig
    {
        /// <summary>
        /// At 368 bytes this is the largest Size in the file, and the long covers only its first 8.
        /// </summary>
        private long __fields;

        /// <summary>
        /// No bytes are written; the same pointer, null included, is returned.
        /// </summary>
        public static unsafe GetMapConfig* Construct(GetMapConfig* Block)
        {
            return Block;
        }

        /// <summary>
        /// Target is trusted to be a writable 368-byte block whenever Source is non-null.
        /// </summary>
        public static unsafe void Attach(GetMapConfig* Target, GetMapConfig* Source)
        {
            // Source is tested for null first, so Attach(t, null) is allowed and changes nothing.
            // Otherwise one struct assignment copies all 368 bytes.
            if (Source != null)
                *Target = *Source;
        }

        /// <summary>
        /// Empty, like the other Destruct helpers here: nothing is cleared or freed.
        /// </summary>
        public static unsafe void Destruct(GetMapConfig* Block)
        {
        }
    }
    /// <summary>
    /// Opaque native GridOperationConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct GridOperationConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native IfConfig of 336 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 336)]
    internal struct IfConfig
    {
        /// <summary>
        /// IfConfig declares 336 bytes, second only to GetMapConfig's 368, and only 8 of them are
        /// in the field.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native JumpToStepConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct JumpToStepConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native LaunchExternalAppConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct LaunchExternalAppConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native LogMessageConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct LogMessageConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native MessageBoxConfig of 120 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 120)]
    internal struct MessageBoxConfig
    {
        /// <summary>
        /// 120 bytes declared, 112 of them beyond the field.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native PlaySoundConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct PlaySoundConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native PopulateGridConfig of 176 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 176)]
    internal struct PopulateGridConfig
    {
        /// <summary>
        /// 176 bytes, the same Size as ChangePhotoConfig, yet the two are distinct types, so a
        /// pointer to one converts to the other only through a cast.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native PrintingConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct PrintingConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native QueryExternalSourceConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct QueryExternalSourceConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native SendRemoteActionConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct SendRemoteActionConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native SetStepValueConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct SetStepValueConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native SystemOperationConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct SystemOperationConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native URLOperationConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct URLOperationConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native UpdateEDConfig of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct UpdateEDConfig
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native WorkflowEngine of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct WorkflowEngine
    {
        /// <summary>
        /// The engine block is just 8 bytes, the size of its one long.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque native WorkflowExecuteInfo of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct WorkflowExecuteInfo
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native WorkflowOperation of 8 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct WorkflowOperation
    {
        /// <summary>
        /// Like the other 8-byte blocks, it has no helpers and no readable field.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Step properties that the Change Properties function sets
    /// </summary>
    public enum PropertyType : int
    {
        /// <summary>
        /// Members take their values by position from 0, so Visible is 0 and Runtime is 18.
        /// Inserting or reordering members renumbers every later one, and any value already stored
        /// as a number would then name a different member. The Description text is read through
        /// reflection and does not change the value.
        /// </summary>
        [global::System.ComponentModel.Description("Visible")]
        Visible,
        [global::System.ComponentModel.Description("Enabled")]
        Enabled,
        [global::System.ComponentModel.Description("Read Only")]
        ReadOnly,
        [global::System.ComponentModel.Description("Required")]
        Required,
        [global::System.ComponentModel.Description("Caption")]
        Caption,
        [global::System.ComponentModel.Description("Label Caption")]
        LabelCaption,
        [global::System.ComponentModel.Description("Fore Color")]
        ForeColor,
        [global::System.ComponentModel.Description("Back Color")]
        BackColor,
        [global::System.ComponentModel.Description("Back Color Pressed")]
        BackColorPressed,
        [global::System.ComponentModel.Description("Text Color")]
        TextColor,
        [global::System.ComponentModel.Description("Border Color")]
        BorderColor,
        [global::System.ComponentModel.Description("Line Color")]
        LineColor,
        [global::System.ComponentModel.Description("Image Fore Color")]
        ImageForeColor,
        [global::System.ComponentModel.Description("Image Back Color")]
        ImageBackColor,
        /// <summary>
        /// This member, value 14, shares its name with the struct TelleRa.ScreenDesign.GridStyle,
        /// but it is reached only as PropertyType.GridStyle.
        /// </summary>
        [global::System.ComponentModel.Description("Grid Style")]
        GridStyle,
        [global::System.ComponentModel.Description("Grid Header Text Color")]
        GridHeaderTextColor,
        [global::System.ComponentModel.Description("Grid Header Background Color")]
        GridHeaderBackgroundColor,
        [global::System.ComponentModel.Description("Action")]
        Action,
        /// <summary>
        /// Runtime closes the list at 18, so a member added after it would take 19 and leave the
        /// existing values as they are.
        /// </summary>
        [global::System.ComponentModel.Description("Runtime")]
        Runtime,
    }
    /// <summary>
    /// The choices of the Set Step Value function
    /// </summary>
    public static class SetStepValueTypes
    {
        /// <summary>
        /// Where the value comes from
        /// </summary>
        public enum ValueOption : byte
        {
            /// <summary>
            /// The byte base limits ValueOption to 0 through 255; DesignatedValue is 0 and
            /// DeviceVariable is 5.
            /// </summary>
            [global::System.ComponentModel.Description("A value you type")]
            DesignatedValue,
            [global::System.ComponentModel.Description("A value taken from a step")]
            ParsedStep,
            /// <summary>
            /// User (2) and Step (3) have the same descriptions as DesignatedValue (0) and
            /// ParsedStep (1) plus an older-form note. They remain separate values, so a comparison
            /// against one never matches the other.
            /// </summary>
            [global::System.ComponentModel.Description("A value you type (older form)")]
            User,
            [global::System.ComponentModel.Description("A step's value (older form)")]
            Step,
            [global::System.ComponentModel.Description("A predefined value")]
            PredefinedValue,
            [global::System.ComponentModel.Description("A device variable")]
            DeviceVariable,
        }
        /// <summary>
        /// How a value taken from a step is worked on
        /// </summary>
        public enum ParseOption : byte
        {
            /// <summary>
            /// No ParseOption member has a Description, so a DescriptionAttribute lookup on these
            /// finds none. Its 35 members run from Normal at 0 to DivideBlanks at 34, well within
            /// the byte range.
            /// </summary>
            Normal,
            CopyValue,
            GetLeft,
            GetRight,
            GetMiddle,
            BetweenString,
            ReturnItem,
            ReplaceText,
            FormatValue,
            TrimString,
            ToUpperCase,
            ToLowerCase,
            GetLength,
            GetSize,
            /// <summary>
            /// Characters through Replace take values 14 to 19. They are separate members from
            /// similar earlier names such as GetLength or ReplaceText, not aliases of them.
            /// </summary>
            Characters,
            Length,
            Middle,
            Delimited,
            Found,
            Replace,
            /// <summary>
            /// The arithmetic options come in threes (plain, Zeros, Blanks) for Add, Sum, Subtract,
            /// Multiply and Divide, spanning 20 to 34. For example, Subtract is 26, SubtractZeros
            /// 27 and SubtractBlanks 28.
            /// </summary>
            Add,
            AddZeros,
            AddBlanks,
            Sum,
            SumZeros,
            SumBlanks,
            Subtract,
            SubtractZeros,
            SubtractBlanks,
            Multiply,
            MultiplyZeros,
            MultiplyBlanks,
            Divide,
            DivideZeros,
            DivideBlanks,
        }
        /// <summary>
        /// Values the system supplies
        /// </summary>
        public enum PredefinedValue : byte
        {
            /// <summary>
            /// Values follow position, from Date at 0 to ThinClientSessionID at 23, 24 members in
            /// all.
            /// </summary>
            [global::System.ComponentModel.Description("Current date")]
            Date,
            [global::System.ComponentModel.Description("Current time")]
            Time,
            [global::System.ComponentModel.Description("Current date as a number")]
            DateNumber,
            [global::System.ComponentModel.Description("Day of the week")]
            DayOfTheWeek,
            [global::System.ComponentModel.Description("User id")]
            UserID,
            [global::System.ComponentModel.Description("User name")]
            UserName,
            [global::System.ComponentModel.Description("Login name")]
            LoginName,
            [global::System.ComponentModel.Description("Device id")]
            DeviceID,
            [global::System.ComponentModel.Description("Device name")]
            DeviceName,
            [global::System.ComponentModel.Description("Device platform")]
            DevicePlatform,
            [global::System.ComponentModel.Description("IP address")]
            IPAddress,
            [global::System.ComponentModel.Description("Language id (LCID)")]
            LCID,
            [global::System.ComponentModel.Description("New unique id")]
            NewGUID,
            /// <summary>
            /// NewGUID (12) and NewGUIDLong (13) are two distinct values, and the Description alone
            /// marks the second as the long form.
            /// </summary>
            [global::System.ComponentModel.Description("New unique id (long form)")]
            NewGUIDLong,
            [global::System.ComponentModel.Description("App id")]
            AppID,
            [global::System.ComponentModel.Description("App instance id")]
            AppInstanceID,
            [global::System.ComponentModel.Description("App library id")]
            AppLibraryID,
            [global::System.ComponentModel.Description("App version number")]
            AppVersionNumber,
            [global::System.ComponentModel.Description("App form")]
            Appform,
            [global::System.ComponentModel.Description("Current page")]
            Page,
            [global::System.ComponentModel.Description("Parent app instance id")]
            ParentAppInstanceID,
            [global::System.ComponentModel.Description("Project id")]
            ProjectID,
            [global::System.ComponentModel.Description("Running app list")]
            RunningAppList,
            [global::System.ComponentModel.Description("Thin client session id")]
            ThinClientSessionID,
        }
    }
    /// <summary>
    /// The choices of the Grid Operation function
    /// </summary>
    public static class GridOperationTypes
    {
        /// <summary>
        /// What is done to the grid
        /// </summary>
        public enum GridOperation : byte
        {
            /// <summary>
            /// No GridOperation member has a Description. AddRow is 0 and FindValue is 7.
            /// </summary>
            AddRow,
            RemoveRow,
            ChangeCurrentRow,
            ReadValues,
            CopyRowValuesToSteps,
            CopyStepValuesToRow,
            Sort,
            FindValue,
        }
        /// <summary>
        /// The value read from a grid
        /// </summary>
        public enum GridValue : byte
        {
            [global::System.ComponentModel.Description("Current row number")]
            CurrentRowNumber,
            /// <summary>
            /// GridValue runs from CurrentRowNumber at 0 to Maximum at 5. Here the description
            /// "Count of rows" differs from the member name CurrentCountOfRows, so display text and
            /// name should not be assumed equal.
            /// </summary>
            [global::System.ComponentModel.Description("Count of rows")]
            CurrentCountOfRows,
            [global::System.ComponentModel.Description("Sum")]
            Sum,
            [global::System.ComponentModel.Description("Average")]
            Average,
            [global::System.ComponentModel.Description("Minimum")]
            Minimum,
            [global::System.ComponentModel.Description("Maximum")]
            Maximum,
        }
    }
}

namespace TelleRa.Workflow.DateTimeOperationTypes
{
    /// <summary>
    /// What the Date/Time Operation function does
    /// </summary>
    public enum DateTimeOption : byte
    {
        /// <summary>
        /// Create is 0 through Convert at 4. As in ParseOption and GridOperation, no member has a
        /// Description.
        /// </summary>
        Create,
        Add,
        Difference,
        Extract,
        Convert,
    }
    /// <summary>
    /// The unit of a date/time interval
    /// </summary>
    public enum DateTimeInterval : byte
    {
        /// <summary>
        /// Member names are singular while their descriptions are plural; for example, Year
        /// displays as "Years". Values run from Year at 0 to Second at 6.
        /// </summary>
        [global::System.ComponentModel.Description("Years")]
        Year,
        [global::System.ComponentModel.Description("Months")]
        Month,
        [global::System.ComponentModel.Description("Weeks")]
        Week,
        [global::System.ComponentModel.Description("Days")]
        Day,
        [global::System.ComponentModel.Description("Hours")]
        Hour,
        [global::System.ComponentModel.Description("Minutes")]
        Minute,
        [global::System.ComponentModel.Description("Seconds")]
        Second,
    }
}
