using System;
using System.Collections.Generic;
using System.Drawing;

using TelleRa.DotNet.Authoring;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Kind of change a function is asked to correct itself for
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// Values follow declaration order from 0, so new kinds belong at the end to keep existing
        /// numbers.
        /// </summary>
        StepRenamed = 0,
        StepDeleted,
        UpgradeParameters,
        GridDefinitionChanged,
        UIPageNameChanged,
        UIPrintLayoutNameChanged
    }

    /// <summary>
    /// The only value is 1, so default(ProcessNowOption), which is 0, names no option.
    /// </summary>
    public enum ProcessNowOption : byte
    {
        DynamicDataEntry = 1
    }

    /// <summary>
    /// Keys for MFFunctionUsabilityInterface.GetOption; the built-in functions ask for none.
    /// </summary>
    public enum UsabilityOptions
    {
    }

    /// <summary>
    /// Implemented by every workflow function; UniqueID must differ between functions, as its
    /// summary states.
    /// </summary>
    public interface MFFunctionInterface
    {
        /// <summary>
        /// Name used for display on the function list
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Configuration settings as a displayable string
        /// </summary>
        string GetConfigSummary(LibraryWorkflow Workflow);

        /// <summary>
        /// Type of event this functions supports.  Ex: Begin, Item, End, Cancel
        /// </summary>
        WorkflowEventType SupportedEvent { get; }

        /// <summary>
        /// Unique ID for each function.  Ex: MF.ObtainUserReply
        /// </summary>
        string UniqueID { get; }

        /// <summary>
        /// 24x24 function icon for display on tabs and workflow lists
        /// </summary>
        Bitmap Icon { get; }

        /// <summary>
        /// Default category in the function list
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Description on workflow functions used on the education toolbox.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Author name displayed in the toolbox 
        /// </summary>
        string Author { get; }

        #region Operations
            /// <summary>
            /// Displays a configuration dialog
            /// </summary>
            /// <param name="Workflow">Workflow target for the configuration, if no modifications are made to the configuration cancel the workflow otherwise *only* update the workflow configuration</param>
            /// <param name="Validating">True if the dialog is for validation or false if it's to edit the configuration</param>
            /// <returns>True to accept the changes, false to cancel or if no changes were made to the workflow configuration</returns>
            bool Configure(LibraryWorkflow Workflow, bool Validating);

            /// <summary>
            /// Allows function to autocorrect and change to source or target change
            /// </summary>
            void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target);

            /// <summary>
            /// Executes the function, expects a result, only implemented if the function can execute on the client
            /// </summary>
            WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo);
        #endregion Operations
    }

    public interface MFFunctionUsabilityInterface
    {
        /// <summary>
        /// Each receives the current indent and returns the one to use; returning CurrentIndent
        /// leaves it unchanged.
        /// </summary>
        int ChangePreIndentLevel(int CurrentIndent);
        int ChangePostIndentLevel(int CurrentIndent);

        /// <summary>
        /// Additional functions can be added in the future that don't change break backwards compatibility using this method.  
        /// </summary>
        /// <param name="Option">Unique ID for the option key</param>
        /// <param name="Parameters">Parameter for Get, Property for Set, ignored for invoke.  use List[object]</param>
        object GetOption(UsabilityOptions Option, object Parameters);

        /// <summary>
        /// The style is asked for per workflow, so one function can look different in each use.
        /// </summary>
        UsabilityStyle GetStyle(LibraryWorkflow Workflow);

        /// <summary>
        /// Implementers should return False unless you are implementing a custom drawing function where variable height makes sense versus just using a normal step or some other function.  
        /// </summary>
        bool UseVariableRowHeight { get; }
    }

    /// <summary>
    /// Invoked if a workflow is referenced
    /// </summary>
    public interface MFFunctionReferences
    {
        /// <summary>
        /// The TaskReferences collection is supplied by the caller rather than returned.
        /// </summary>
        void GetReferences(LibraryWorkflow Workflow, TaskReferences References);
    }

    /// <summary>
    /// Difference between two workflows 
    /// </summary>
    public interface MFFunctionCompare
    {
        bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2);
    }

    /// <summary>
    /// Product-based licensing:
    /// Certain plugins require that a given product's license be activated before
    /// they can be licensed. This interface is implemented by MFFunctionInterface
    /// implementations that require this additional level of security.
    /// 
    /// Note that this does not replace end-user or session license checking
    /// </summary>
    public interface MFLicensedPluginInterface
    {
            string LicensedProductSKU { get; }
    }

    /// <summary>
    /// Is called to allow a function to provide the peek view with a bitmap representation
    /// of its current configuration.
    /// </summary>
    public interface MFFunctionPeekConfigurationInterface
    {
        /// <summary>
        /// Get a snapshot of its configuration form.
        /// </summary>
        Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow);
    }
}
