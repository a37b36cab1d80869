/*
 * Pairs display text with a typed value, so a ComboBox shows the text through ToString while code
 * reads Value. SelectItemInCombo picks an entry by its value.
 */
using System;

namespace TelleRa.DotNet
{
    public class ListEntry<ValueType>
    {
        private string displayName;
        private ValueType itemValue;

        public ListEntry(string DisplayName, ValueType Value)
        {
            displayName = DisplayName;
            itemValue = Value;
        }

        public string DisplayName
        {
            get
            {
                return (displayName);
            }
        }

        public ValueType Value
        {
            get
            {
                return (itemValue);
            }
        }

        public override string ToString()
        {
            if (displayName != null) return (displayName);
            else return ("");
        }

        public static void SelectItemInCombo(System.Windows.Forms.ComboBox ComboBox, ValueType Value, bool ChooseFirstEntryIfNotFound)
        {
            // Every item in the combo must be a ListEntry of this ValueType, because foreach casts
            // each one. The first item whose Value Equals the target is selected; otherwise index
            // 0 is chosen if asked for and the list is non-empty.
            foreach (ListEntry<ValueType> item in ComboBox.Items)
            {
                if (item.Value.Equals(Value))
                {
                    ComboBox.SelectedItem = item;
                    return;
                }
            }

            if (ChooseFirstEntryIfNotFound)
            {
                if (ComboBox.Items.Count > 0) ComboBox.SelectedIndex = 0;
            }

        }

    }
}
