using System;
using TelleRa.Database;
using TelleRa.Serialization;
using TelleRa.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Database
{
    /// <summary>
    /// Local database value for a single field - internal
    /// </summary>
    public enum MFValueType : byte
    {
        /// <summary>
        /// Null is 0, so a default-initialized MFValueType reads as Null.
        /// </summary>
        Null = 0,
        /// <summary>
        /// The numbering 1 to 6 is explicit, so the values stay fixed even if members are
        /// reordered.
        /// </summary>
        String = 1,
        /// <summary>
        /// Value 2.
        /// </summary>
        DateTime = 2,
        /// <summary>
        /// Value 3.
        /// </summary>
        Int32 = 3,
        /// <summary>
        /// Value 4.
        /// </summary>
        Int64 = 4,
        /// <summary>
        /// Value 5.
        /// </summary>
        Double = 5,
        /// <summary>
        /// Value 6, the highest defined.
        /// </summary>
        ByteArray = 6,
    };

    /// <summary>
    /// Type of data for a column 
    /// </summary>
    public enum ColumnDataType : int
    {
        /// <summary>
        /// Type not given, e.g. for a NULL value
        /// </summary>
        [global::System.ComponentModel.Description("Unknown")]
        Unknown = -1,
        /// <summary>
        /// String - unicode string
        /// </summary>
        [global::System.ComponentModel.Description("String")]
        MF_String = 0,
        /// <summary>
        /// Boolean
        /// </summary>
        [global::System.ComponentModel.Description("Yes/No")]
        MF_Boolean = 1,
        /// <summary>
        /// MFDateTime
        /// </summary>
        [global::System.ComponentModel.Description("Date/Time")]
        MF_DateTime = 10,
        /// <summary>
        /// int
        /// </summary>
        [global::System.ComponentModel.Description("Large Integer")]
        MF_Integer = 100,
        /// <summary>
        /// double
        /// </summary>
        [global::System.ComponentModel.Description("Decimal")]
        MF_Double,
        /// <summary>
        /// Currency 
        /// </summary>
        [global::System.ComponentModel.Description("Currency")]
        MF_Currency,
        /// <summary>
        /// Small integer - for storage - normal interface will be int
        /// </summary>
        [global::System.ComponentModel.Description("Small Integer")]
        MF_SmallInteger,
        /// <summary>
        /// Blob
        /// </summary>
        [global::System.ComponentModel.Description("Blob Data")]
        MF_BlobData = 9000,
        /// <summary>
        /// Text
        /// </summary>
        [global::System.ComponentModel.Description("Text Blob")]
        MF_Text,
    };

    /// <summary>
    /// Type of custom external connection for a data view - determines the type of adapter to use and how the 
    /// string is interpreted - such as an Excel file or an MS SQL connection - same as the Data source dropdown in ADO.NET
    /// </summary>
    public enum ExternalDBType : byte
    {
        /// <summary>
        /// Custom connection string
        /// </summary>
        [global::System.ComponentModel.Description("Custom Connection")]
        ExternalCustom = 0,
        /// <summary>
        /// Microsoft SQL Server connection string
        /// </summary>
        [global::System.ComponentModel.Description("Microsoft SQL Server")]
        ExternalMSSQLServer = 1,
        /// <summary>
        /// Oracle database connection string
        /// </summary>
        [global::System.ComponentModel.Description("Oracle")]
        ExternalOracle,
        /// <summary>
        /// Microsoft Access connectoin string
        /// </summary>
        [global::System.ComponentModel.Description("Microsoft Access")]
        ExternalMSAccess,
        /// <summary>
        /// IBM DB/2 connection string
        /// </summary>
        [global::System.ComponentModel.Description("DB/2")]
        ExternalDB2,
        /// <summary>
        /// Connection given by a provider's own string only, e.g. an Excel file
        /// </summary>
        [global::System.ComponentModel.Description("None")]
        ExternalNone,
        /// <summary>
        /// ODBC data source
        /// </summary>
        [global::System.ComponentModel.Description("ODBC Data Source")]
        ExternalODBC,
    };
}
