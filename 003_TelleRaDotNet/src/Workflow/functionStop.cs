using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Drawing;

using TelleRa.DotNet;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Struct;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;

using MicroObject__KO;

namespace TelleRa.DotNet.Workflow
{
    public class functionStop : MFFunctionInterface
    {

        #region "MFFunction Interface"

        private Bitmap icon = null;

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // This line will just not be compiled into the built in, so we are not required to implement the execute.  
            // This tells the identifier to keep and not dynamically load this method at runtime.
#if(__SHARED_WORKFLOW_CODE)
            return TelleRa.DotNet.Workflow.Built_In_Functions.functionStop.Execute(ExecutionInfo);
#else
            throw new NotSupportedException();
#endif
        }

        public string DisplayName
        {
            get
            {
                return "Stop";
            }
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.OnKnockoutChange | WorkflowEventType.OnContainerActionIconClick;
            }
        }

        public string UniqueID
        {
            get
            {
                return "*END";
            }
        }

        /// <summary>
        ///     This method will return a text summary of the Function
        /// </summary>
        /// <param name="Workflow">The workflow holding the configuration data</param>
        /// <returns>A text summary of the Function</returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            return "Stop processing workflow for this event";
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if ((icon == null))
                    {
                        icon = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Built_In_Functions.Icons.Stop.png"));
                    }
                }
                catch
                {
                }

                return icon;
            }
        }

        public string Category
        {
            get
            {
                return "Branching";
            }
        }

        public string Description
        {
            get
            {
                return "Ends workflow processing upon execution.";
            }
        }

        public string Author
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
                // no validation
                return true;
            }
            else
            {
                // no configuration
                return true;
            }
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            return;
        }

        #endregion
    }
}
