/*
 * Describes the Change Properties workflow function, which changes step properties such as
 * visibility, enabled, read only, colours, label captions and grid style during screen events. Its
 * ChangePropertiesConfig is a list of entries, each read through GetEntry as an object array of
 * property type, step name and new value, where a null value means the default. GetConfigSummary
 * builds readable text from the entries through getAttibuteDescription, and Configure validates
 * them or opens the editor. AutoCorrect keeps the entries in line with step renames, grid
 * definition changes and parameter upgrades, and GetReferences lists their steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Data;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.Communication;
using TelleRa.Database;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionChangeProperties : MFFunctionInterface, MFFunctionReferences, MFFunctionUsabilityInterface, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon; it stays null until the resource loads successfully.
        /// </summary>
        private Bitmap icon;

        /// <summary>
        /// Builds one phrase for an entry, starting from the step name formatted by MakeStepName
        /// and appending wording chosen by the property type. Boolean-like properties pass the
        /// value through Convert.ToBoolean, so the value must be convertible. A null value produces
        /// the "default" wording of each type, and types with no case get " (Unknown)".
        /// </summary>
        private string getAttibuteDescription(PropertyType PropertyType, string StepName, object Value)
        {
            string description = TelleRa.DotNet.Utility.MakeStepName(StepName);

            switch (PropertyType)
            {
                case PropertyType.Visible:
                    if (Value == null)
                    {
                        description += " to the default visibility";
                    }
                    else if (Convert.ToBoolean(Value))
                    {
                        description += " to visible";
                    }
                    else
                    {
                        description += " to not visible";
                    }
                    break;

                case PropertyType.Enabled:
                    if (Value == null)
                    {
                        description += " to the default enable";
                    }
                    else if (Convert.ToBoolean(Value))
                    {
                        description += " to enabled";
                    }
                    else
                    {
                        description += " to not enabled";
                    }
                    break;

                case PropertyType.Required:
                    if (Value == null)
                    {
                        description += " the default required";
                    }
                    else if (Convert.ToBoolean(Value))
                    {
                        description += " to required";
                    }
                    else
                    {
                        description += " to not required";
                    }
                    break;

                case PropertyType.ForeColor:
                case PropertyType.BackColor:
                case PropertyType.TextColor:
                case PropertyType.GridHeaderBackgroundColor:
                case PropertyType.GridHeaderTextColor:
                case PropertyType.BorderColor:
                    // The display name of the enum value is lower-cased and placed between the
                    // step name and the new colour.
                    description += " " + EnumDescription<PropertyType>.GetDisplayName(PropertyType).ToLower() + " to ";
                    if (Value == null)
                    {
                        description += "the default";
                    }
                    else
                    {
                        // A non-null colour value must be a boxed Color. For an unnamed colour
                        // such as Color.FromArgb(18, 52, 86), the text ends with "#123456
                        // {C:#123456}": first the HTML form from ColorTranslator, then a {C:...}
                        // token built from the red, green and blue bytes in two-digit hex. Alpha
                        // is left out.
                        Color colorValue = (Color)Value;
                        description += ColorTranslator.ToHtml(colorValue).ToString();
                        description += " {C:#" + colorValue.R.ToString("X2") + colorValue.G.ToString("X2") + colorValue.B.ToString("X2") + "}";
                    }
                    break;

                case PropertyType.LabelCaption:
                    if (Value == null)
                    {
                        description += " to the default";
                    }
                    else
                    {
                        // The caption value is concatenated in quotes as it stands, so any step
                        // reference inside it shows as raw text.
                        description += " label caption to \"" + Value + "\"";
                    }
                    break;

                case PropertyType.ReadOnly:
                    if (Value == null)
                    {
                        description += " to the default read only";
                    }
                    else if (Convert.ToBoolean(Value))
                    {
                        description += " to read only";
                    }
                    else
                    {
                        description += " to not read only";
                    }
                    break;

                // Only the presence of a style matters for the text; any non-null value reads as a
                // custom style.
                case PropertyType.GridStyle:
                    if (Value == null)
                    {
                        description += " to the default grid style.";
                    }
                    else
                    {
                        description += " to a custom style.";
                    }
                    break;

                default:
                    description += " (Unknown)";
                    break;
            }

            return description;
        }

        public System.String DisplayName
        {
            get
            {
                return "Change Properties";
            }
        }

        public System.String GetConfigSummary(LibraryWorkflow Workflow)
        {
            ChangePropertiesConfig config = ChangePropertiesConfig.GetConfig(Workflow.Parameters);

            // The shape of the summary depends on the count: 0 gives an invalid-configuration
            // message, 1 or 2 give a single sentence, and 3 or more give a header line plus one
            // line per entry.
            int configCount = config.Count;

            if (configCount == 0)
            {
                return "Invalid Configuration: There are no steps configured";
            }
            else if (configCount <= 2)
            {
                // Index 0 holds the property type, index 1 the step name and index 2 the value.
                // The casts fail if the config holds other types at those positions.
                object[] configEntry = config.GetEntry(0);
                PropertyType changePropertyType = (PropertyType)configEntry[0];
                string stepName = (string)configEntry[1];

                string description = "Change " + getAttibuteDescription(changePropertyType, stepName, configEntry[2]);
                // For two entries, Visible false on step A and Enabled true on step B, the result
                // is "Change ", A's formatted name, " to not visible and ", B's formatted name, "
                // to enabled".
                if (configCount > 1)
                {
                    configEntry = config.GetEntry(1);
                    description += " and " + getAttibuteDescription((PropertyType)configEntry[0], (string)configEntry[1], configEntry[2]);
                }

                return description;
            }

            string changePropertiesDescription = "Change these " + configCount + " step properties:\r\n";
            // Entries are separated by CRLF with none after the last. With 3 entries, x runs from
            // 0 to 2 and the separator is added only for x 0 and 1.
            for (uint x = 0; x < configCount; x++)
            {
                object[] configEntry = config.GetEntry(x);
                PropertyType changePropertyType = (PropertyType)configEntry[0];
                string stepName = (string)configEntry[1];

                changePropertiesDescription += getAttibuteDescription(changePropertyType, stepName, configEntry[2]);
                if (x < configCount - 1)
                {
                    changePropertiesDescription += "\r\n";
                }
            }
            return changePropertiesDescription;
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                // A flags value that names three screen events rather than a single event.
                return WorkflowEventType.ScreenLoading | WorkflowEventType.ScreenLoaded | WorkflowEventType.ScreenContinue;
            }
        }

        public System.String UniqueID
        {
            get
            {
                return "*SSA";
            }
        }

        // Leave this code as-is.  It pulls the image from a resource
        public Bitmap Icon
        {
            // The bitmap is loaded once and cached. A load failure is swallowed, null is returned,
            // and the next get retries.
            get
            {
                try
                {
                    if (icon == null)
                    {
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.ChangeProperties.png"));
                    }
                }
                catch
                {
                }

                return icon;
            }
        }

        public System.String Category
        {
            get
            {
                return "General";
            }
        }

        public System.String Description
        {
            get
            {
                return "Modify the properties of the listed steps.";
            }
        }

        public System.String Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            if (Validating)
            {
                // Validation reads the saved entries and throws on the first problem found. It
                // first rejects an empty list, then checks each entry in order for an unknown step
                // name, the Required property, a grid style on a step that is not a MultiValueGrid
                // or whose column count differs, and unresolved step references in a label
                // caption.
                ChangePropertiesConfig config = ChangePropertiesConfig.GetConfig(Workflow.Parameters);

                // Check if there are no steps on which to change properties
                int stepCount = config.Count;
                if (stepCount == 0)
                {
                    throw new System.Exception("There are no steps configured on which to adjust the properties.");
                }

                for (uint x = 0; x < stepCount; x++)
                {
                    object[] stepProperties = config.GetEntry(x);
                    PropertyType propertyType = (PropertyType)stepProperties[0];
                    string stepName = (string)stepProperties[1];

                    if (!Workflow.ParentTask.LibrarySteps.HasStepName(stepName))
                    {
                        throw new WorkflowValidationException("Step \"" + stepName + "\" is not valid.", false);
                    }

                    if (propertyType == PropertyType.Required)
                    {
                        // Required entries are rejected even though getAttibuteDescription can
                        // still describe them, so a configuration that contains one fails
                        // validation until it is edited.
                        throw new System.Exception("This set of property changes includes the Required property which is no longer supported.  Please open the configuration and adjust your workflow logic as necessary.");
                    }

                    if (propertyType == PropertyType.GridStyle)
                    {
                        LibraryStep gridInputStep = Workflow.ParentTask.LibrarySteps[stepName];
                        if (gridInputStep.InputType != ResultType.MultiValueGrid)
                        {
                            throw new WorkflowValidationException("The step configured to adjust the grid style on is not valid and needs to be corrected.", false);
                        }

                        // Index 2 of a GridStyle entry holds a GridStyle or null.
                        GridStyle configuredGridStyle = (GridStyle)stepProperties[2];
                        GridDefinition stepGridColumns = gridInputStep.Attributes.GridDefinition;

                        // A null style stands for the grid's default and skips the column check. A
                        // custom style built for 5 columns fails here on a grid that now defines
                        // 6.
                        if (configuredGridStyle != null && stepGridColumns.Count != configuredGridStyle.ColumnCount)
                        {
                            throw new WorkflowValidationException("The grid style setting to change on the grid step \"" + stepName + "\" is not compatible with the step's current grid definition.  The number of columns on the style to change does not match the number of columns in the grid's definition.  It is recommended that this step property change be removed and recreated.", false);
                        }
                    }
                    else if (propertyType == PropertyType.LabelCaption)
                    {
                        if (stepProperties[2] != null)
                        {
                            AuthoringUtility.ConfirmStepReferences(stepProperties[2].ToString(), Workflow.ParentTask, true);
                        }
                    }
                }

                return true;
            }


            // Only OK counts as configured; Cancel or any other result returns false.
            using (frmChangePropertiesConfigure dialog = new frmChangePropertiesConfigure(Workflow))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
            }

            return false;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            ChangePropertiesConfig config = ChangePropertiesConfig.GetConfig(Workflow.Parameters);

            // Re-saves whatever GetConfig read, using the format SaveToBytes writes, with no other
            // change to the entries.
            if (Change == ChangeType.UpgradeParameters)
            {
                Workflow.Parameters = config.SaveToBytes();
            }
            else if (Change == ChangeType.GridDefinitionChanged)
            {
                // For grid definition changes, Source is the old GridDefinition and Target is the
                // LibraryStep whose grid changed. Only GridStyle entries for that step that carry
                // a non-null style are adapted.
                LibraryStep step = (LibraryStep)Target;
                int entryCount = config.Count;
                bool changesMade = false;
                for (uint x = 0; x < entryCount; x++)
                {
                    object[] entry = config.GetEntry(x);
                    if ((PropertyType)entry[0] == PropertyType.GridStyle && entry[1].ToString() == step.StepName && entry[2] != null)
                    {
                        GridDefinition oldDefinition = (GridDefinition)Source;
                        GridDefinition newDefinition = step.Attributes.GridDefinition;

                        // First check if this is a grid formatting problem
                        GridStyle gridStyle = AuthoringUtility.EnsureGridStyleCompatible((GridStyle)entry[2], oldDefinition, newDefinition);
                        // The entry keeps its type and step name; only the style is replaced with
                        // the one made compatible with the new definition.
                        config.ChangeEntry(x, (PropertyType)entry[0], (string)entry[1], gridStyle);
                        changesMade = true;
                    }
                }

                // Parameters are written back only when at least one entry was rewritten.
                if (changesMade == true)
                {
                    Workflow.Parameters = config.SaveToBytes();
                }
            }
            else if (Change == ChangeType.StepRenamed)
            {
                bool changesMade = false;
                int entryCount = config.Count;
                // Walks the entries from last to first and handles two cases for each: the entry's
                // own step name equal to the old name, and a string value that is a step reference
                // to the old name, which becomes MakeStepName of the new name. Parameters are
                // saved only when some entry matched.
                for (int x = entryCount - 1; x >= 0; x--)
                {
                    object[] entry = config.GetEntry(System.Convert.ToUInt32(x));
                    string stepName = (string)entry[1];
                    if (stepName == Source.ToString())
                    {
                        if (Change == ChangeType.StepRenamed)
                        {
                            config.ChangeEntry(System.Convert.ToUInt32(x), (PropertyType)entry[0], Target.ToString(), entry[2]);
                        }

                        changesMade = true;
                    }

                    // If a step name is specified in the values, then update it too
                    if (entry.Length >= 2 && entry[2] is string)
                    {
                        string sEntryParam = (string)entry[2];
                        if (TelleRa.DotNet.Utility.IsStep(sEntryParam) && TelleRa.DotNet.Utility.ConvertStepName(sEntryParam) == Source.ToString())
                        {
                            if (Change == ChangeType.StepRenamed)
                            {
                                // This ChangeEntry runs after the one above, so it passes the
                                // renamed step name when the entry matched both checks.
                                config.ChangeEntry(System.Convert.ToUInt32(x), (PropertyType)entry[0], stepName == Source.ToString() ? Target.ToString() : (string)entry[1], TelleRa.DotNet.Utility.MakeStepName(Target.ToString()));
                            }

                            changesMade = true;
                        }
                    }
                }

                if (changesMade)
                {
                    Workflow.Parameters = config.SaveToBytes();
                }
            }
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            ChangePropertiesConfig config = ChangePropertiesConfig.GetConfig(Workflow.Parameters);

            // Create a list of steps to update
            List<string> stepList = new List<string>();

            // Collects the step name of each entry in order. A step used by several entries
            // appears several times in the array given to AddSteps, and values such as label
            // captions are not scanned for step references here.
            for (uint x = 0; x < config.Count; x++)
            {
                stepList.Add(config.GetEntry(x)[1].ToString());
            }

            References.AddSteps(stepList.ToArray());
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmChangePropertiesConfigure(Workflow));
        }

        /// <summary>
        /// Indentation is passed through unchanged both before and after this line.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent;
        }

        public int ChangePostIndentLevel(int CurrentIndent)
        {
            return CurrentIndent;
        }

        public UsabilityStyle GetStyle(LibraryWorkflow Workflow)
        {
            // Null means no custom row style is supplied for this line.
            return null;
        }

        public object GetOption(UsabilityOptions Option, object Parameters)
        {
            // Nothing is needed by this function
            return null;
        }

        public bool UseVariableRowHeight
        {
            get
            {
                return true;
            }
        }
    }
}
