/*
 * Background colour, text colour and bold flag; defaults are black on white.
 */
using System.Drawing;

namespace TelleRa.DotNet.Workflow
{
	public class UsabilityStyle
	{
		public Color BackgroundColor = Color.White;
		public System.Drawing.Color TextColor = System.Drawing.Color.Black;
		public bool Bold = false;
	}
}
