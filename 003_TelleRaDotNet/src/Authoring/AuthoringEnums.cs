#define MFWINAPI

using TelleRa.DotNet.AppRuntime;

namespace TelleRa.DotNet.Authoring
{
    public enum UserAssignmentType
    {
            /// <summary>
            /// AllProjectUsers is 0, the value of an unset field.
            /// </summary>
            AllProjectUsers,
            StaticUserList,
            DynamicUserAssignment
    }
    public enum ScheduledProjectStatuses
    {
        Inactive,
        Pending,
        Active
    }

    #region Deployment Task change events
    /// <summary>
    /// Byte-backed; values run 0 to 8 in declaration order, so inserting a member renumbers the
    /// ones after it.
    /// </summary>
    public enum LibraryStepChange : byte
    {
        StepAdded,
        StepRenamed,
        StepDeleted,
        GridDefinitionChanged,
        InputMechanismChanged,
        DefaultPromptChanged,
        InputTypeChanged,
        GroupAssignmentChanged,
    }

    // this will allow us to share info about what has changed in our step
    public delegate void StepChangeHandler(LibraryStepChange ChangeType, LibraryStep ChangedStep, object OldData);
    #endregion //Deployment Task change events
}
