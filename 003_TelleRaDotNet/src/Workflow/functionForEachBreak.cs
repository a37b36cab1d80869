using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Web;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Authoring;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Allows the user to break out of a for each grid row loop.
	/// </summary>
	public partial class functionForEachBreak : MFFunctionInterface
	{
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Stores the icon
		/// </summary>
        private Bitmap icon = null;
		
		#region MFFunctionInterface Members

		/// <summary>
		/// Gets the name
		/// </summary>
		public string DisplayName
		{
			// This function has no parameters, references or dialog, so it has nothing to validate
			// or rename.
			get
			{
                return "Stop Processing For Each";
			}
		}

		/// <summary>
		/// Returns the summary of the workflow
		/// </summary>
		/// <returns></returns>
		public string GetConfigSummary(LibraryWorkflow Workflow)
		{
            return DisplayName;
		}

        /// <summary>
        /// Returns that this workflow supports button-based events
        /// </summary>
        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.ButtonWorkflow;
            }
        }

        /// <summary>
        /// ID of the UniqueFunctionID
        /// </summary>
        public string UniqueID
        {
            get
            {
                return "{ABB2E5E4-E8EE-4a4d-884C-A0F5E40D1E73}";
            }
        }

		/// <summary>
		/// Gets the icon
		/// </summary>
        public Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        icon = new Bitmap(assembly.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GridForEachBreak.png"));
                    }
                }
                catch { }
                return icon;
            }
        }

        /// <summary>
        /// Returns the category
        /// </summary>
        public string Category
        {
            get
            {
                return "Multi-Value Grid";
            }
        }

        /// <summary>
        /// Returns the description
        /// </summary>
        public string Description
        {
            get
            {
                return "Breaks out of a for each grid row loop";
            }
        }

        /// <summary>
        /// Author
        /// </summary>
        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        /// <summary>
        /// Configures the function
        /// </summary>
        /// <param name="Workflow">The target workflow</param>
        /// <param name="Validating">Whether or not this is a validation call or a configuration call</param>
        /// <returns>True if successful, false if the user cancelled</returns>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // Always valid, even outside a loop; nothing here checks that it sits inside a For
            // Each.
            return true;
        }

        /// <summary>
        /// Auto corrects a reference change
        /// CHANGE TYPES: StepNameChanged  = Source = old step name, Target = new step name
        /// UpgradeParameters - can't be rolled back..
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
        }


        #endregion
    }
}
