using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa;
using System.Drawing.Design;

using DotNetType = System.Type;

namespace TelleRa.DotNet.Controls
{
    [Serializable]
    public class SelectedWorkflow
    {
       /// <summary>
       /// Index i in all four lists describes the same function, in workflow order; nothing here
       /// keeps the lengths equal, so edit them together.
       /// </summary>
       public List<string> FunctionIDs = new List<string>();      // List of function IDs
       public List<byte[]> Parameters = new List<byte[]>();       // Associated function parameters (function dependent)
       public List<bool> Disabled = new List<bool>();           // Flag to disabled the function
       public List<bool> Collapsed = new List<bool>();          // Flag to collapse the function
    }
}
