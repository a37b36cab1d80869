using System;
using System.Drawing;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet
{
    /// <summary>
    /// A group header row of a list: its name, whether its members are shown and how the row is
    /// drawn. GroupID is a new unique id, under which the group is stored.
    /// </summary>
    public class UIGroupInfo : MFISerialize
    {
        private string groupID;
        private string displayName;
        private bool expanded = true;
        private bool bold = true;
        private Color textColor = Color.Empty;
        private Color backColor = Color.Empty;

        public UIGroupInfo(string DisplayName)
        {
            groupID = Guid.NewGuid().ToString();
            displayName = DisplayName;
        }

        internal UIGroupInfo(MFSerializer Serializer)
        {
            Serializer.GetByte(); // version
            groupID = Serializer.GetString();
            displayName = Serializer.GetString();
            expanded = Serializer.GetBoolean();
            bold = Serializer.GetBoolean();
            textColor = Serializer.GetColor();
            backColor = Serializer.GetColor();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1); // version
            Serializer.PushString(groupID);
            Serializer.PushString(displayName);
            Serializer.PushBoolean(expanded);
            Serializer.PushBoolean(bold);
            Serializer.PushColor(textColor);
            Serializer.PushColor(backColor);
        }

        public string GroupID
        {
            get { return groupID; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }

        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        /// <summary>
        /// The theme's grid text colour unless set.
        /// </summary>
        public Color TextColor
        {
            get { return textColor.IsEmpty ? DesktopUI.Current.GridFixedTextColor : textColor; }
            set { textColor = value; }
        }

        /// <summary>
        /// The theme's fixed cell colour unless set.
        /// </summary>
        public Color BackColor
        {
            get { return backColor.IsEmpty ? DesktopUI.Current.GridFixedBackColorStart : backColor; }
            set { backColor = value; }
        }

        public override string ToString()
        {
            return displayName;
        }

        /// <summary>
        /// A group row is shaded from a lighter tone of BackColor at the top to BackColor.
        /// </summary>
        public static void DrawDefaultGroupRowBackground(Graphics Graphics, Rectangle Area, Color BackColor)
        {
            UI.DrawVerticalGradient(Graphics, Area, UI.AdjustColorBrightness(BackColor, 0.4), BackColor);
        }
    }

    /// <summary>
    /// A list cell value that belongs to a group, so the row hides when its group is collapsed.
    /// </summary>
    public class UIGroupedItem
    {
        private string groupName;
        private object cellValue;

        public UIGroupedItem(string GroupName, object CellValue)
        {
            groupName = GroupName;
            cellValue = CellValue;
        }

        public string GroupName
        {
            get { return groupName; }
        }

        public object CellValue
        {
            get { return cellValue; }
            set { cellValue = value; }
        }

        public override string ToString()
        {
            return (cellValue == null ? "" : cellValue.ToString());
        }
    }
}
