using System;
using System.Device;
using System.ComponentModel;
namespace TelleRa.Database
{
    //#Enum DBType : "External Database"
    public enum DBType : byte
    {
        //#EnumValue SQLite : "SQL Lite"
        [ Description("SQL Lite")]
		SQLite=0,
        //#EnumValue MSSQLServer : "Microsoft SQL Server"
        [ Description("Microsoft SQL Server")]
		MSSQLServer=1,
        //#EnumValue Oracle : "Oracle"
        [ Description("Oracle")]
		Oracle=2,
        //#EnumValue DB2 : "DB2"
        [ Description("DB2")]
		DB2=4
	}
}
