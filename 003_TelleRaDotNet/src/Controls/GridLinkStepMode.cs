/*
 * Link modes for a grid step; Off is zero, the default value.
 */
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
        public enum GridLinkStepMode
        {
            Off = 0,
                ListLink,
                FunctionLink
        }
}
