/*
 * Screen designer host a designer control talks to: its control collection, adding components,
 * current page, view and layout, the current selection, the task, and property-change notices.
 */
#define MFWINAPI
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.ScreenDesign
{
    public interface IMFDesignerHost
    {
        Control.ControlCollection ControlCollection { get; }

        void Add(IComponent NewControl);

        MFPageView CurrentPageView { get; }
        MFPage CurrentPage { get; }
        MFScreenLayout CurrentLayout { get; }

        void PropertiesChanged(Control Control);

        List<Control> CurrentSelection { get; }
        LibraryTask Task { get; }
    }
}
