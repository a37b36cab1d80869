/*
 * Maps each of seven GPS readings to an optional target step and saves that mapping into the
 * workflow's Parameters. The settings object comes from the caller rather than from Parameters,
 * and RealizeChanges updates that same object in place before serialising it.
 */
using System;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Get GPS Information line: the step that receives each GPS value; a value
	/// with no step is not captured.
	/// </summary>
	public class frmGetGPSInformation : frmFunctionConfigure
	{
		private GetGPSInfoConfig config;
		private CommonStepCombo cmbLatitude, cmbLongitude, cmbHeading, cmbSpeed, cmbAltitude, cmbHorizontal, cmbVertical;

		public frmGetGPSInformation(LibraryWorkflow Workflow, GetGPSInfoConfig Config)
			: base(Workflow, "Get GPS Information")
		{
			config = Config;
			cmbLatitude = AddStep("L&atitude:", config.LatitudeStep);
			cmbLongitude = AddStep("L&ongitude:", config.LongitudeStep);
			cmbHeading = AddStep("&Heading:", config.HeadingStep);
			cmbSpeed = AddStep("&Speed:", config.SpeedStep);
			cmbAltitude = AddStep("A&ltitude:", config.AltitudeStep);
			cmbHorizontal = AddStep("Ho&rizontal dilution of precision:", config.HorizontalPrecisionStep);
			cmbVertical = AddStep("&Vertical dilution of precision:", config.VerticalPrecisionStep);
		}

		protected override void RealizeChanges()
		{
			config.LatitudeStep = StepNameOf(cmbLatitude);
			config.LongitudeStep = StepNameOf(cmbLongitude);
			config.HeadingStep = StepNameOf(cmbHeading);
			config.SpeedStep = StepNameOf(cmbSpeed);
			config.AltitudeStep = StepNameOf(cmbAltitude);
			config.HorizontalPrecisionStep = StepNameOf(cmbHorizontal);
			config.VerticalPrecisionStep = StepNameOf(cmbVertical);
			// C# concatenation treats null as an empty string, so the joined length is 0 only when
			// every combo gave null or empty. With only Speed mapped to a step named Speed1, the
			// length is 6 and the save goes ahead. The config fields above are already updated
			// when this throws, but Parameters is not rewritten.
			if ((config.LatitudeStep + config.LongitudeStep + config.HeadingStep + config.SpeedStep + config.AltitudeStep + config.HorizontalPrecisionStep + config.VerticalPrecisionStep).Length == 0)
				throw new Exception("Please choose at least one step to put GPS information into.");
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
