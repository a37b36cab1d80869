using System;
using System.Device;
using System.Web.UI.WebControls;
using System.Data.Common;
using System.ComponentModel;
using System.Xml.Serialization;
namespace TelleRa.Database
{
    //#Enum ColumnInputMechanism : "Column Input Mechanism"
    public enum ColumnInputMechanism : byte
    {
        //#EnumValue TextBox : "Textbox"
        [ Description("Textbox")]
		TextBox=0,
        //#EnumValue MultiLineTextBox : "Multi-Line Textbox"
        [ Description("Multi-Line Textbox")]
		MultiLineTextBox=1,
        //#EnumValue ComboList : "Combo List"
        [ Description("Combo List")]
		ComboList=2,
        //#EnumValue ComboBox : "Combo Box"
        [ Description("Combo Box")]
		ComboBox=3,
        //#EnumValue Calendar : "Calendar"
        [ Description("Calendar")]
		Calendar=4,
        //#EnumValue CheckBox : "Checkbox"
        [ Description("Checkbox")]
        CheckBox = 5,
        //#EnumValue FileAttachment : "File Attachment"
        [ Description("File Attachment")]
		FileAttachment=6,
        //#EnumValue MultipleChoiceBox : "Multiple Choice Box"
        [ Description("Multiple Choice Box")]
		MultipleChoiceBox=7,
        //#EnumValue PrinterList : "Printer List"
        [ Description("Printer List")]
		PrinterList=8,
        //#EnumValue PrinterListCaption : "Printer List Caption"
        [ Description("Printer List Caption")]
		PrinterListCaption=9,
        //#EnumValue RevealButton : "Reveal Button"
        [ Description("Reveal Button")]
		RevealButton=10
	}
}
