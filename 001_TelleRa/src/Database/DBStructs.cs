/*
 * Declares fixed-size opaque value types for native database objects, along with enums for list
 * sources, message sources and severities, scheduled project types and user roles. Each struct
 * declares a single private long and takes its full byte length from the StructLayout Size value.
 * Managed code can therefore hold, copy or embed these values but cannot read their contents. The
 * types share no state and need no call order; what matters is that their names and sizes agree
 * with the native side. Many enum members carry a Description attribute that supplies display text
 * separate from the identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TelleRa.Database
{
    /// <summary>
    /// NativeCppClass marks the struct as the managed view of a native C++ type. With Sequential
    /// layout and Size = 40, the runtime reserves 40 bytes even though only the first 8 are
    /// declared.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
    internal struct IndexDefinitionCollection
    {
        /// <summary>
        /// This is the only declared field and it covers the first 8 bytes. The remaining bytes up
        /// to Size exist only as padding, so no managed code can address them by name.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// ItemEntry is 72 bytes, of which 8 are declared; copying the value moves all 72 bytes.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 72)]
    internal struct ItemEntry
    {
        private long __fields;
    }
    /// <summary>
    /// UnsafeValueType marks the struct as holding an unmanaged buffer. Here Size reserves 128
    /// bytes, of which only 8 are declared.
    /// </summary>
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 128)]
    internal struct ItemEntryPointer
    {
        private long __fields;
    }
    /// <summary>
    /// ListDefinition is 264 bytes. If the native definition changes size, this Size must change
    /// with it, because the value is copied and embedded at exactly this length.
    /// </summary>
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 264)]
    internal struct ListDefinition
    {
        private long __fields;
    }
    /// <summary>
    /// Type of list that contents are pulled from
    /// </summary>
    public enum ListType : byte
    {
        /// <summary>
        /// Static List - user created list
        /// </summary>
        [global::System.ComponentModel.Description("User created list")]
        Static = 0,
        /// <summary>
        /// Dynamic List - auto populating list from database
        /// </summary>
        [global::System.ComponentModel.Description("Auto populated list from database")]
        Dynamic = 1,
        /// <summary>
        /// Custom Query List - list built from custom query
        /// </summary>
        [global::System.ComponentModel.Description("List from a custom query")]
        CustomQuery,
        /// <summary>
        /// List from a data grid
        /// </summary>
        [global::System.ComponentModel.Description("List from a grid step")]
        Grid,
    }
    /// <summary>
    /// The attribute order differs from the structs above but has no effect; the layout is still
    /// sequential with a fixed 176 bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 176)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    internal struct MFCriteria
    {
        private long __fields;
    }
    /// <summary>
    /// At 8 bytes the Size matches the declared long exactly, so this struct, like the other 8-byte
    /// structs in this namespace, carries no padding.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFDBConnectionBase
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFDBReaderBase
    {
        private long __fields;
    }
    /// <summary>
    /// MFDBValues is 80 bytes, while MFValues below is 24 bytes; the two are distinct types with
    /// different lengths.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 80)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFDBValues
    {
        private long __fields;
    }
    /// <summary>
    /// Despite its name this is a value type, not a System.Exception, so managed code cannot throw
    /// or catch it.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFInvalidDBCredentialsException
    {
        private long __fields;
    }
    /// <summary>
    /// MFRecord is 32 bytes and MFRecords is 72 bytes; the difference in length is fixed here, not
    /// computed from their contents.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFRecord
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 72)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFRecords
    {
        private long __fields;
    }
    /// <summary>
    /// This struct is public, unlike most here, and CLSCompliant(false) exempts it from the CLS
    /// compliance rules for public types. It reserves 112 bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 112)]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.CLSCompliant(false)]
    public struct MFSQLServerConnection
    {
        private long __fields;
    }
    /// <summary>
    /// Public and CLS-exempt in the same way as MFSQLServerConnection; it reserves 48 bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.CLSCompliant(false)]
    public struct MFSQLServerReader
    {
        private long __fields;
    }
    /// <summary>
    /// UnsafeValueType with 56 bytes reserved, of which the first 8 are declared.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 56)]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFValue
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFValues
    {
        private long __fields;
    }



    /// <summary>
    /// Whatever source is posting the messages 
    /// </summary>
    public enum MessageSource
    {
        /// <summary>
        /// Values are implicit from 0: Sync = 0, DatabaseMonitor = 1, ServerWorkflowEngine = 2,
        /// MessagingEngine = 3, ThinClientServer = 4, Licensing = 5. Inserting a member above any
        /// of these shifts the value of every later one.
        /// </summary>
        [global::System.ComponentModel.Description("Sync")]
        Sync,
        [global::System.ComponentModel.Description("Database Monitor")]
        DatabaseMonitor,
        [global::System.ComponentModel.Description("Server Workflow Engine")]
        ServerWorkflowEngine,
        /// <summary>
        /// The identifier says Engine but the Description says Messaging Server, so any match on
        /// the display text must use the Description string.
        /// </summary>
        [global::System.ComponentModel.Description("Messaging Server")]
        MessagingEngine,
        /// <summary>
        /// ThinClientServer = 4 by position; its Description, Thin Client Server, differs from the
        /// identifier only by spacing.
        /// </summary>
        [global::System.ComponentModel.Description("Thin Client Server")]
        ThinClientServer,
        [global::System.ComponentModel.Description("Licensing Component")]
        Licensing,
        /// <summary>
        /// Implicit value 6.
        /// </summary>
        [global::System.ComponentModel.Description("Server")]
        Server,
        /// <summary>
        /// Implicit value 7.
        /// </summary>
        [global::System.ComponentModel.Description("Project Manager")]
        ProjectManager,
        /// <summary>
        /// Implicit value 8.
        /// </summary>
        [global::System.ComponentModel.Description("Unknown")]
        Unknown,
        /// <summary>
        /// Implicit value 9.
        /// </summary>
        [global::System.ComponentModel.Description("Not Applicable")]
        NA,
        /// <summary>
        /// The explicit 999 leaves 10 through 998 undefined. Casting such an int yields a value
        /// with no named member, whose ToString returns just the number.
        /// </summary>
        [global::System.ComponentModel.Description("Other Component")]
        Other = 999,
    }
    /// <summary>
    /// Severity of logged messages
    /// </summary>
    public enum MessageSeverity
    {
        /// <summary>
        /// Values rise with severity, so a numeric comparison orders them: Information 0 &lt;
        /// Warning 1 &lt; Error 2.
        /// </summary>
        Information = 0,
        Warning = 1,
        /// <summary>
        /// Error is the highest defined value; casting 3 or more gives an unnamed severity.
        /// </summary>
        Error = 2,
    }
    /// <summary>
    /// Public and CLS-exempt; MetaData reserves 64 bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.CLSCompliant(false)]
    public struct MetaData
    {
        private long __fields;
    }
    /// <summary>
    /// OLEDBConnection reserves 88 bytes, while OLEDBReader below reserves 48.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 88)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.CLSCompliant(false)]
    public struct OLEDBConnection
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.CLSCompliant(false)]
    public struct OLEDBReader
    {
        private long __fields;
    }
    /// <summary>
    /// This has the same 440-byte size as ObjectInfo below, but the two are distinct types, so one
    /// cannot be assigned to the other.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 440)]
    internal struct ObjectDefinition
    {
        private long __fields;
    }
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 440)]
    internal struct ObjectInfo
    {
        private long __fields;
    }
    /// <summary>
    /// The summary reserves 104 bytes, far fewer than the 440 of ObjectInfo.
    /// </summary>
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 104)]
    internal struct ObjectInfoSummary
    {
        private long __fields;
    }
    /// <summary>
    /// SQLiteConnection is 32 bytes and SQLiteReader below is 40; both are internal, unlike the
    /// public SQL Server and OLE DB structs.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct SQLiteConnection
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct SQLiteReader
    {
        private long __fields;
    }
    /// <summary>
    /// Type of scheduled project to run
    /// </summary>
    public enum ScheduledProjectType : byte
    {
        /// <summary>
        /// Deployment project 
        /// </summary>
        Deployment = 0,
        /// <summary>
        /// Web request, for a website project via a url
        /// </summary>
        Web = 1,
        /// <summary>
        /// Client device background operation
        /// </summary>
        Background = 2,
        /// <summary>
        /// Deployment started on demand, e.g. from a published package
        /// </summary>
        OnDemandDeployment = 3,
        /// <summary>
        /// Comparison project, never processed for data
        /// </summary>
        Comparison = 4,
    }
    /// <summary>
    /// User role type for: Mobile Worker, Administrator
    /// </summary>
    public enum UserRoleType : byte
    {
        /// <summary>
        /// Mobile Worker account, e.g. "Field Worker"
        /// </summary>
        [global::System.ComponentModel.Description("Mobile Worker")]
        MobileWorker = 0,
        /// <summary>
        /// Business Administrator account
        /// </summary>
        [global::System.ComponentModel.Description("Business Administrator")]
        BusinessAdministrator = 1,
        /// <summary>
        /// System Administrator account
        /// </summary>
        [global::System.ComponentModel.Description("System Administrator")]
        SystemAdministrator = 2,
        /// <summary>
        /// Anonymous Publication Viewer, e.g. for web apps where login is not required
        /// </summary>
        [global::System.ComponentModel.Description("Anonymous User Account")]
        AnonymousUser = 10,
        /// <summary>
        /// Shared login of a thin client server's concurrent login pool
        /// </summary>
        [global::System.ComponentModel.Description("Concurrent Login")]
        ConcurrentLogin = 11,
    }
    /// <summary>
    /// Opaque native values that the wrappers only point at; their managed state lives on the
    /// wrapper classes in TelleRa.DotNet.Database.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct DBConnection
    {
        /// <summary>
        /// The Size equals the declared long, so the whole value is that single 8-byte field.
        /// </summary>
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct ColumnInfo
    {
        /// <summary>
        /// Also exactly 8 bytes. ColumnInfo, ColumnEntry and ColumnDefinition have identical
        /// layouts but remain separate types.
        /// </summary>
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct ColumnEntry
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct ColumnDefinition
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct IndexDefinition
    {
        /// <summary>
        /// IndexDefinition is 8 bytes, unlike the 40-byte IndexDefinitionCollection at the top of
        /// this namespace.
        /// </summary>
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct ExternalDBConnectionInfo
    {
        /// <summary>
        /// Exactly 8 bytes, the same as the other single-field structs above.
        /// </summary>
        private long __fields;
    }
}
