using System;
using System.Collections.Generic;
using System.Linq;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Template control for dragging and dropping to create new user controls.
    /// </summary>
    public class ControlTemplate
    {
        public System.Drawing.Size Size;

        public TelleRa.ScreenDesign.ControlType ControlType;

        public string LabelCaption;

        public string Text;

        public System.Drawing.Color BackColor = System.Drawing.Color.Transparent;

        public System.Drawing.Color ForeColor = System.Drawing.Color.Black;

        public TelleRa.ScreenDesign.LabelPosition LabelPosition = TelleRa.ScreenDesign.LabelPosition.Top; 

        public TelleRa.ScreenDesign.ShapeStyle ShapeStyle;

        public TelleRa.ScreenDesign.StepStyle StepStyle;

        public double LineWidth;

        public double CornerWidth;

        public TelleRa.AppRuntime.ResultType InputType;

        public TelleRa.AppRuntime.ResultInputMechanism InputMechanism;

        public System.Drawing.Bitmap ToolImage;

        public string DisplayName;

        /// <summary>
        /// Form a new control template instance.
        /// </summary>
        /// <param name="Type">The type of control for this template.</param>
        /// <param name="Size">The size for this generated control template.</param>
        /// <param name="TemplateDisplayName">The display name for the control (for example,
        /// if Type is a Label and Size is 200, 20, the TemplateDisplayName will probably be "Label").</param>
        public ControlTemplate(TelleRa.ScreenDesign.ControlType Type, System.Drawing.Size Size, string TemplateDisplayName)
        {
            this.ControlType = Type;
            this.Size = Size;
            this.DisplayName = TemplateDisplayName;
        }

        public ControlTemplate(TelleRa.AppRuntime.ResultType StepInputType,
            TelleRa.AppRuntime.ResultInputMechanism StepInputMechanism, System.Drawing.Size Size,
            string TemplateDisplayName)
        {
            // A List result type always becomes a ListInput (grid) template; every other result
            // type becomes a StepInput, whatever the input mechanism.
            if (StepInputType == TelleRa.AppRuntime.ResultType.MultiValueGrid)
                this.ControlType = TelleRa.ScreenDesign.ControlType.Grid;
            else
                this.ControlType = TelleRa.ScreenDesign.ControlType.Step;

            this.Size = Size;
            this.InputType = StepInputType;
            this.InputMechanism = StepInputMechanism;
            this.DisplayName = TemplateDisplayName;
        }

        /// <summary>
        /// Display the template as a control name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Gets the type of new control to create by this template.
        /// </summary>
        /// <param name="DesignTimeVersion">If set to true, returns the design time proxy version
        /// of this control.</param>
        /// <returns></returns>
        public Type GetControlType(bool DesignTimeVersion)
        {
            // Each supported ControlType maps to a runtime control and a design-time proxy; adding
            // a ControlType without a case here makes GetControlType and
            // ApplyTemplatePropertiesToControl throw.
            switch (this.ControlType)
            {
                case TelleRa.ScreenDesign.ControlType.Step:
                    {
                        if (!DesignTimeVersion)
                            return typeof(TelleRa.DotNet.Controls.ClientStep);
                        else
                            return typeof(TelleRa.DotNet.ScreenDesign.StepControlProxy);
                    }

                case TelleRa.ScreenDesign.ControlType.Grid:
                    {
                        if (!DesignTimeVersion)
                            return typeof(TelleRa.DotNet.Controls.ClientGrid);
                        else
                            return typeof(TelleRa.DotNet.ScreenDesign.ClientGridProxy);
                    }
                case TelleRa.ScreenDesign.ControlType.GroupBox:
                    {
                        if (!DesignTimeVersion)
                            return typeof(TelleRa.DotNet.Controls.GroupBox);
                        else
                            return typeof(TelleRa.DotNet.ScreenDesign.GroupBoxProxy);
                    }
                case TelleRa.ScreenDesign.ControlType.Shape:
                    {
                        if (!DesignTimeVersion)
                            return typeof(TelleRa.DotNet.Controls.Shape);
                        else
                            return typeof(TelleRa.DotNet.ScreenDesign.ShapeProxy);
                    }
                default:
                    {
                        throw new Exception("Unknown control type template.");
                    }
            }

        }

        /// <summary>
        /// Applies the properties from this control template to the control (based on the
        /// assumption that the control was created from this control template or is of the
        /// same type).
        /// </summary>
        /// <param name="TargetControl">The target control to apply properties to
        /// (it must be the same control type or a base class of the control type
        /// as this template).</param>
        public void ApplyTemplatePropertiesToControl(Theme Theme, System.Windows.Forms.Control
            TargetControl, MFPageView CurrentPageView, string StepName, TelleRa.DotNet.Authoring.LibraryTask Task)
        {
            // Compares against the runtime type, never the proxy, so a design-time proxy passed
            // here must derive from the runtime control or the check below throws.
            System.Type screenDesignerType = this.GetControlType(false);
            System.Type targetControlType = TargetControl.GetType();

            // An exact type match or any subclass of the template's runtime type is accepted;
            // anything else throws before any property is touched.
            if (screenDesignerType != targetControlType)
            {
                if (!screenDesignerType.IsAssignableFrom(targetControlType))
                    throw new System.Exception("Cannot apply template properties to control.  Expected control type doesn't match template type.");
            }

            if (this.ControlType == TelleRa.ScreenDesign.ControlType.Step)
            {
                TelleRa.DotNet.Controls.ClientStep targetStep = (TelleRa.DotNet.Controls.ClientStep)TargetControl;
                targetStep.Style = this.StepStyle;
                targetStep.Name = StepName;
            }
            else if (this.ControlType == TelleRa.ScreenDesign.ControlType.Grid)
            {
                TelleRa.DotNet.Controls.ClientGrid clientGrid = (TelleRa.DotNet.Controls.ClientGrid)TargetControl;

                clientGrid.Name = StepName;

            }
            else if (this.ControlType == TelleRa.ScreenDesign.ControlType.GroupBox)
            {
                TelleRa.DotNet.Controls.GroupBox groupBox = (TelleRa.DotNet.Controls.GroupBox)TargetControl;
                groupBox.Text = this.Text;
                // Group boxes are sent to the back so controls dropped onto the same area stay on
                // top and clickable.
                groupBox.SendToBack();

                // With no page view there is no control collection to check for duplicates, so a
                // GUID suffix keeps the name distinct instead.
                if (CurrentPageView != null)
                    groupBox.Name = CurrentPageView.Controls.GetUniqueControlName("Group",
                        this.ControlType);
                else
                    groupBox.Name = "Group_" + TelleRa.DotNet.Utility.CreateGuid(true);


            }
            else if (this.ControlType == TelleRa.ScreenDesign.ControlType.Shape)
            {
                TelleRa.DotNet.Controls.Shape shape = (TelleRa.DotNet.Controls.Shape)TargetControl;
                shape.Style = this.ShapeStyle;
                shape.LineWidth = this.LineWidth;
                shape.CornerWidth = this.CornerWidth;

                // Only label-style shapes get default text; other shape styles keep whatever Text
                // they already had.
                if (this.ShapeStyle == TelleRa.ScreenDesign.ShapeStyle.Label)
                    shape.Text = "New Label";

                if (CurrentPageView != null)
                    shape.Name = CurrentPageView.Controls.GetUniqueControlName("Shape",
                        this.ControlType);
                else
                    shape.Name = "Shape_" + TelleRa.DotNet.Utility.CreateGuid(true);
            }

            // The theme style is applied last, after the type-specific properties, so style values
            // win over anything set above for the same properties.
            Theme.GetDefaultStyleForControl(TargetControl).ApplyStyleToControl(Task, TargetControl);
        }
    }
}
