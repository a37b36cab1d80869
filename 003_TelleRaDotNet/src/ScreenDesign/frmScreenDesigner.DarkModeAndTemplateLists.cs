/*
 * Adds static state shared by every screen designer form: a dark-mode background colour and two
 * control template lists.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
    public partial class frmScreenDesigner : Form
    {
        // Make a dark mode background variable.
        private static Color darkModeBackground = Color.FromArgb(41, 57, 85);
        /// <summary>
        /// Starts null, so code reading either template list must allow for it being unset.
        /// </summary>
        private static List<ControlTemplate> toolsTemplates = null;
        private static List<ControlTemplate> newStepTemplates = null;
    }
}
