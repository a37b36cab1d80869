/*
 * Callbacks a client step control makes to its host to report clicks, key presses, focus and grid
 * actions, and to read or write step values and properties. Apart from key handling, every call
 * names the step by session ID and step name rather than passing the step object.
 */
using System.Collections.Generic;
using System.Windows.Forms;


using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.ScreenDesign;

namespace TelleRa.DotNet.Controls
{
    public interface IClientStepEventHandler
    {
        void ButtonClick(string SessionID, string StepName);
        void LinkClick(string SessionID, string StepName);
        void KeyNavigation(Control StepOrGrid, KeyEventArgs e);
        void GridActionRequest(string SessionID, string StepName, GridActionRequest ActionRequest);
        void ClientStepKeyPressed(ClientStep ClientStep, TextBox InternalTextBox, KeyPressEventArgs e);
        void FocusChanged(string SessionID, string StepName);

        /// <summary>
        /// Display getters return text and styling for a whole step or for a single grid cell given
        /// by row and column.
        /// </summary>
        StepDisplayInfo GetStepDisplayValue(string SessionID, string StepName);
        GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName, GridStyle Style, int Row, int Column);
        object GetStepProperty(string SessionID, string StepName, string PropertyName);
        List<RunningListEntry> GetStepListValues(string SessionID, string StepName);

        void SetStepProperty(string SessionID, string StepName, string PropertyName, object Value);
        void SetStepValue(string SessionID, string StepName, object Value);
        object GetStepEditValue(string SessionID, string StepName);

        /// <summary>
        /// Read-only flag the implementer exposes about whether input is enabled.
        /// </summary>
        bool InputEnabled { get; }
    }
}
