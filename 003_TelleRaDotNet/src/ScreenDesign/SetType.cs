/*
 * Describes what kind of designer control something is: a control type, plus a step style or shape
 * style where that type uses one. The constructors fill it from explicit values, from an
 * MFControl, or from a Windows Forms control by testing its runtime type. A style that does not
 * apply to the control type is held at StepStyle.Normal or ShapeStyle.Label. IsEqualTo, the style
 * properties and the display text rely on these defaults or ignore the unused style. Serialize and
 * the internal serializer constructor must write and read the same sequence: a version byte, then
 * three Int32 values.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Design;
using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Serialization;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    public class SetType:TelleRa.DotNet.Serialization.MFISerialize
    {
        //Attributes
        ControlType controlType;
        StepStyle stepStyle;
        ShapeStyle shapeType;

        public SetType(ControlType ControlType, StepStyle StepStyle, ShapeStyle ShapeType)
        {
            controlType = ControlType;

            // Defaults are set before the branch, so the style that does not match the control
            // type is always fixed. For example, a Grid built with any step style still stores
            // Normal, so two Grid sets produce the same Key.
            stepStyle = StepStyle.Normal;
            shapeType = ShapeStyle.Label;

            if (controlType == ControlType.Step)
                stepStyle = StepStyle;
            else if (controlType == ControlType.Shape)
                shapeType = ShapeType;
        }

        public SetType(MFControl Control)
            : this(Control.ControlType, Control.StepStyle, Control.ShapeStyle)
        {
        }

        /// <summary>
        /// A control that matches none of the tested types leaves all three fields at their zero
        /// enum values.
        /// </summary>
        public SetType(System.Windows.Forms.Control Control)
        {
            // Proxy and client classes are mapped alike, so a design-time proxy and its runtime
            // control yield equal sets.
            if (Control is StepControlProxy)
            {
                controlType = ControlType.Step;
                stepStyle = (Control as StepControlProxy).Style;
                shapeType = ShapeStyle.Label;
            }
            else if (Control is TelleRa.DotNet.Controls.ClientStep)
            {
                controlType = ControlType.Step;
                stepStyle = (Control as TelleRa.DotNet.Controls.ClientStep).Style;
                shapeType = ShapeStyle.Label;
            }
            else if (Control is ShapeProxy)
            {
                controlType = ControlType.Shape;
                stepStyle = StepStyle.Normal;
                shapeType = (Control as ShapeProxy).Style;
            }
            else if (Control is TelleRa.DotNet.Controls.Shape)
            {
                controlType = ControlType.Shape;
                stepStyle = StepStyle.Normal;
                shapeType = (Control as TelleRa.DotNet.Controls.Shape).Style;
            }
            else if (Control is ClientGridProxy || Control is TelleRa.DotNet.Controls.ClientGrid)
            {
                controlType = ControlType.Grid;
                stepStyle = StepStyle.Normal;
                shapeType = ShapeStyle.Label;
            }
            else if (Control is GroupBoxProxy || Control is TelleRa.DotNet.Controls.GroupBox)
            {
                controlType = ControlType.GroupBox;
                stepStyle = StepStyle.Normal;
                shapeType = ShapeStyle.Label;
            }

        }


        //Properties
        public ControlType ControlType
        {
            get { return controlType; }
        }

        public StepStyle StepStyle
        {
            get
            {
                if (this.controlType == ControlType.Step)
                    return this.stepStyle;
                else
                    return StepStyle.Normal;
            }
        }

        public ShapeStyle ShapeType
        {
            get 
            {
                if (this.controlType == ControlType.Shape)
                    return this.shapeType;
                else
                    return ShapeStyle.Label;
            }
        }

        //Methods
        public bool IsEqualTo(SetType SetType)
        {
            // Steps compare by step style, shapes by shape style, and every other type only by
            // control type. For example, Shape/Label against Shape/Image gives false, and Grid
            // against Grid gives true.
            if (this.controlType == SetType.controlType &&
                this.controlType == ControlType.Step)
                return (this.stepStyle == SetType.stepStyle);

            else if (this.controlType == SetType.controlType &&
                this.controlType == ControlType.Shape)
                return (this.shapeType == SetType.shapeType);

            else
                return (this.controlType == SetType.controlType);
        }

        public string GetDisplayAs(bool Plural)
        {
            switch (controlType)
            {
                case ControlType.Grid:    return "Grid" + (Plural ? "s" : "");
                case ControlType.GroupBox: return "Group Box" + (Plural ? "es" : "");
                case ControlType.Shape:
                    // Named shape styles get fixed text. Any other style falls back to the enum
                    // display name with a plain "s" appended.
                    switch (shapeType)
                    {
                        case ShapeStyle.Label: return "Label" + (Plural ? "s" : "");
                        case ShapeStyle.Image: return "Image" + (Plural ? "s" : "");
                        case ShapeStyle.HorizontalLine: return "Horizontal Line" + (Plural ? "s" : "");
                        case ShapeStyle.VerticalLine: return "Vertical Line" + (Plural ? "s" : "");
                        case ShapeStyle.Rectangle: return "Rectangle" + (Plural ? "s" : "");
                        default: return TelleRa.DotNet.EnumDescription<ShapeStyle>.GetDisplayName(shapeType) + (Plural ? "s" : "");
                    }

                // Step names come straight from the enum display name, and the Plural flag is
                // ignored here.
                case ControlType.Step: return TelleRa.DotNet.EnumDescription<StepStyle>.GetDisplayName(this.stepStyle);
                // Remaining control types get " Step" or " Steps" appended to their display name.
                default: return TelleRa.DotNet.EnumDescription<ControlType>.GetDisplayName(controlType) + (Plural ? " Steps" : " Step");
            }
        }

        public string Key
        {
            // All three fields are joined by enum member name, for example "Shape:Normal:Image"
            // for an image shape. The constructor defaults keep the key stable for the unused
            // style.
            get { return this.controlType.ToString() + ":" + this.stepStyle.ToString() + ":" + this.shapeType.ToString(); }
        }

        public void Serialize(MFSerializer Serializer)
        {
            // The leading byte marks the format version, and the reading constructor consumes it
            // before the three values.
            Serializer.PushByte(1); // Version
            Serializer.PushInt32(Convert.ToInt32(controlType));
            Serializer.PushInt32(Convert.ToInt32(stepStyle));
            Serializer.PushInt32(Convert.ToInt32(shapeType));
        }

        internal SetType(MFSerializer Serializer)
        {
            // The version byte is read and discarded. The fields must then be read in the order
            // Serialize wrote them.
            Serializer.GetByte();
            controlType = (ControlType)Serializer.GetInt32();
            stepStyle = (StepStyle)Serializer.GetInt32();
            shapeType = (ShapeStyle)Serializer.GetInt32();
        }
    }
}
