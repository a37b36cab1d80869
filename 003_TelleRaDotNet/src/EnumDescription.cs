using System;
using System.Windows.Forms;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Pairs an enum value with the text shown for it, so a ComboBox can hold the value while
    /// displaying a readable name through ToString.
    /// </summary>
    public class EnumDescription<Enum_Template>
    {
        Enum_Template value;
        string displayAs;

        /// <summary>Gets the value of this EnumDescription</summary>
        public Enum_Template Value { get { return value; } }
        /// <summary>Gets the string that is to be displayed</summary>
        public string DisplayName { get { return displayAs; } }

        /// <summary>Static method that returns the string that is to be displayed</summary>
        /// <param name="EnumValue">The Enum that you want to find the string/description name for</param>
        /// <remarks>
        /// EnumDescription allows you to better display enum values to users.  For example, you can display:
        /// "Your name please" instead of "StepInput_Name".  The enum DESCRIPTION will be what is displayed,
        /// e.g.:  [Description("Your name please")], else, it will use the TOSTRING() of the enum value.
        /// </remarks>
        /// <see cref="EnumDescription"/>
        public static string GetDisplayName(Enum_Template EnumValue)
        {
            try
            {
                // The field is looked up by the enum's ToString name, so a value with no named
                // member (such as a combined or out-of-range number) finds no field and falls into
                // the catch below.
                System.Reflection.FieldInfo fi = typeof(Enum_Template).GetField(EnumValue.ToString());
                object[] attribute = fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attribute.Length > 0)
                    return ((System.ComponentModel.DescriptionAttribute)attribute[0]).Description;
                else
                    return EnumValue.ToString();
            }
            catch
            {
                // Any lookup failure ends here and falls back to the plain ToString text rather
                // than throwing, so filling a combo box never fails on one odd value.
                if (EnumValue == null)
                    return "(null)";
                else
                    return EnumValue.ToString();
            }
        }

        /// <summary>Constructor to build an EnumDescription</summary>
        /// <param name="EnumValue">The enum you are building the description around</param>
        public EnumDescription(Enum_Template EnumValue)
        {
            value = EnumValue;
            // The display name is fixed once, at construction; a later change to the Description
            // attribute is not picked up by existing items.
            displayAs = GetDisplayName(EnumValue);
        }

        /// <summary>Constructor to build an EnumDescription</summary>
        /// <param name="EnumValue">The enum you are building the description around</param>
        /// <param name="DisplayName">The value to use for the description, instead of enum lookup</param>
        public EnumDescription(Enum_Template EnumValue, string DisplayName)
        {
            value = EnumValue;
            displayAs = DisplayName;
        }

        /// <summary>Checks if the passed value equals the value of this object</summary>
        /// <param name="obj"></param>
        /// <returns>returns if the (dis)object has the same value as this object</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || obj == DBNull.Value)
                return false;

            // Values are matched by hash code, so two enum values with the same underlying number
            // count as equal, whatever their names.
            if (obj is EnumDescription<Enum_Template>)
                return ((EnumDescription<Enum_Template>)obj).value.GetHashCode() == value.GetHashCode();
            else if (obj is Enum)
                return ((Enum)obj).GetHashCode() == value.GetHashCode();

            return false;
        }

        /// <summary>
        /// Kept in step with Equals, which also compares the value's hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        /// <summary>Generate the value to display for this enum description</summary>
        /// <returns>Generate the value to display for this enum description</returns>
        public override string ToString()
        {
            return displayAs;
        }

        /// <summary>Populate a combo box with enum values of this EnumDescription type</summary>
        /// <param name="ComboControl">The combo box to fill with the enum values</param>
        public static void PopulateEnumToCombo(System.Windows.Forms.ComboBox ComboControl)
        {
            PopulateEnumToCombo(ComboControl, null);
        }

        /// <summary>Populate a combo box with enum values of this EnumDescription type</summary>
        /// <param name="ComboControl">The combo box to fill with the enum values</param>
        /// <param name="SkipTypes">A list of enum values that will not be populated in the combo box</param>
        public static void PopulateEnumToCombo(System.Windows.Forms.ComboBox ComboControl, Enum_Template[] SkipTypes)
        {
            // Any items already in the combo box are removed first, so repeated calls do not add
            // duplicates.
            ComboControl.Items.Clear();
            Array values = Enum.GetValues(typeof(Enum_Template));
            bool skip;
            foreach (object value in values)
            {
                // A null skip list means every enum value is added; an empty list has the same
                // effect.
                if (SkipTypes != null)
                {
                    skip = false;
                    foreach (Enum_Template skipValue in SkipTypes)
                    {
                        // The boxed enum from GetValues is compared with Equals, so a skip value
                        // matches only when type and value are both the same.
                        if (skipValue.Equals(value))
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                        continue;
                }   //End of skip types scan loop

                // Items go in the order Enum.GetValues returns them, which is the order of the
                // underlying numbers, not the order the members are declared in.
                ComboControl.Items.Add(new EnumDescription<Enum_Template>((Enum_Template)value));
            }   //End of enum combo box population loop
        }

        /// <summary>Searches for the provided EnumValue on a combobox of EnumDescriptions.</summary>
        /// <param name="ComboControl">The combobox, filled with enum descriptions</param>
        /// <param name="EnumValue">The enum value to search for on the combo box.</param>
        /// <param name="SelectFirstEntryIfNotFound">if true, automatically selects the first item if the enum value is not found - else nothing is selected.</param>
        public static void SelectEnumValueOnCombo(System.Windows.Forms.ComboBox ComboControl, Enum_Template EnumValue, bool SelectFirstEntryIfNotFound)
        {
            // Every item must be an EnumDescription of this enum type; any other item in the list
            // makes the cast in this loop throw.
            foreach (EnumDescription<Enum_Template> value in ComboControl.Items)
                if (value.Value.Equals(EnumValue))
                {   //Found the enum value for this enum description- select it.
                    ComboControl.SelectedItem = value;
                    return; //Break out of the search early
                }   //End of if this enum description contains the value we're searching for
            // When nothing matches and the first entry is not wanted, the current selection is
            // left as it was rather than cleared.
            if (SelectFirstEntryIfNotFound && ComboControl.Items.Count > 0)
                ComboControl.SelectedIndex = 0;
        }
    }
}
