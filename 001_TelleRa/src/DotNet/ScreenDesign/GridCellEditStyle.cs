namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Edit style of a grid cell
    /// </summary>
    public enum GridCellEditStyle : byte
    {
        /// <summary>
        /// Value 0, so a default edit style is None.
        /// </summary>
        [global::System.ComponentModel.Description("None")]
        GridEditNone = 0,
        /// <summary>
        /// Value 1. All values are explicit, so stored numbers stay stable.
        /// </summary>
        [global::System.ComponentModel.Description("TextBox")]
        GridEditTextBox = 1,
        /// <summary>
        /// Value 2.
        /// </summary>
        [global::System.ComponentModel.Description("DropDownList")]
        GridEditDropDownList = 2,
        /// <summary>
        /// Value 3.
        /// </summary>
        [global::System.ComponentModel.Description("ComboBox")]
        GridEditComboBox = 3,
        /// <summary>
        /// Value 4.
        /// </summary>
        [global::System.ComponentModel.Description("Checkbox")]
        GridEditCheckbox = 4,
        /// <summary>
        /// Value 5.
        /// </summary>
        [global::System.ComponentModel.Description("FunctionButton")]
        GridEditFunctionButton = 5,
        /// <summary>
        /// Value 6, the highest defined: a picture that acts as a button.
        /// </summary>
        [global::System.ComponentModel.Description("PictureButton")]
        ButtonPicture = 6,
    }
}
