/*
 * Supplies shared drawing resources for the controls: theme-dependent text colours, embedded PNG
 * bitmaps, per-colour brushes and pens, and lazily built StringFormat and ImageAttributes objects,
 * all held in static fields. Colours are derived from DesktopUI.Current on every read. Each image
 * getter passes a string key and its embedded bitmap to DesktopUI.Current.GetDisplayImage, and
 * GetAvailableSystemImages lists the same keys. GetBrush and GetPen fill dictionaries under locks.
 * ResetCache moves the cached brushes, pens and most string formats into a kill list that a
 * one-shot timer disposes 15 seconds later, while Dispose on any instance stops that timer and
 * disposes the kill list and both dictionaries at once.
 */
#region Using regions

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Threading;
using TelleRa.DotNet;
using TelleRa.DotNet.UserInterface;

#endregion

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// It implements IDisposable, but all of its state is static, so an instance serves only as a
	/// handle for Dispose. Disposing any instance releases the resources shared by every caller.
	/// </summary>
	public class GraphicCache : IDisposable
	{
		/// <summary>
		/// One SolidBrush per distinct Color, created on first request by GetBrush and shared by
		/// all callers, and guarded by locking the dictionary itself. Color equality compares the
		/// name as well as the ARGB value, so Color.Red and Color.FromArgb(255, 0, 0) get separate
		/// entries.
		/// </summary>
		private static Dictionary<System.Drawing.Color, SolidBrush> solidBrushCache = new Dictionary<System.Drawing.Color, SolidBrush>();
		/// <summary>
		/// Pen counterpart of solidBrushCache, filled by GetPen with the same keying and locking
		/// rules; each pen is created with the default width of 1.
		/// </summary>
		private static Dictionary<System.Drawing.Color, System.Drawing.Pen> penCache = new Dictionary<System.Drawing.Color, System.Drawing.Pen>();
		/// <summary>
		/// Objects retired by ResetCache wait here until DisposeKillList disposes them, and locking
		/// this list also serialises ResetCache against that disposal. Every entry must implement
		/// IDisposable, because DisposeKillList casts each one.
		/// </summary>
		private static List<Object> killList = new List<Object>();
		/// <summary>
		/// One-shot System.Threading.Timer armed by ResetCache; it is null when no delayed disposal
		/// is pending and is set back to null by TimeToDisposeKillList or Dispose.
		/// </summary>
		private static Timer killTimer = null;

		/// <summary>
		/// Secondary and tertiary colours are read from DesktopUI.Current on every access, so a
		/// later change to those DesktopUI values is picked up on the next read without resetting
		/// anything here.
		/// </summary>
		public static Color SecondaryTextColor
		{
			get { return DesktopUI.Current.GridTextColorSecondary; }
		}
		public static Color TertiaryTextColor
		{
			get { return DesktopUI.Current.GridTextColorTertiary; }
		}
		/// <summary>
		/// HTML forms of the same colours via ColorTranslator.ToHtml: known colours come back as
		/// their name and others as #RRGGBB, e.g. ARGB (255, 153, 204, 255) gives #99CCFF.
		/// </summary>
		public static string SecondaryTextColorString
		{
			get { return System.Drawing.ColorTranslator.ToHtml(DesktopUI.Current.GridTextColorSecondary); }
		}
		public static string TertiaryTextColorString
		{
			get { return System.Drawing.ColorTranslator.ToHtml(DesktopUI.Current.GridTextColorTertiary); }
		}

		/// <summary>
		/// Picks a green that contrasts with the grid background. The background is converted to
		/// MFHSLColor and its Luminosity compared with 0.5, so a dark background at 0.2 gets
		/// LightGreen and anything at 0.5 or above gets DarkGreen.
		/// </summary>
		public static Color PositiveTextColor
		{
			get
			{
				MFHSLColor c = new MFHSLColor(DesktopUI.Current.GridBackColor);
				if (c.Luminosity < 0.5)
					return Color.LightGreen;
				else
					return Color.DarkGreen;
			}
		}
		/// <summary>
		/// Uses the same luminosity test on the grid background as PositiveTextColor, choosing Pink
		/// below 0.5 and Maroon otherwise.
		/// </summary>
		public static Color AttentionTextColor
		{
			get
			{
				MFHSLColor c = new MFHSLColor(DesktopUI.Current.GridBackColor);
				if (c.Luminosity < 0.5)
					return Color.Pink;
				else
					return Color.Maroon;
			}
		}
		/// <summary>
		/// These strings recompute the colour on each read, so they follow the same luminosity
		/// choice; on a dark grid this returns "LightGreen".
		/// </summary>
		public static string PositiveTextColorString
		{
			get { return System.Drawing.ColorTranslator.ToHtml(PositiveTextColor); }
		}
		public static string AttentionTextColorString
		{
			get { return System.Drawing.ColorTranslator.ToHtml(AttentionTextColor); }
		}
		/// <summary>
		/// Tests the dialog text colour rather than the grid background. Dark dialog text
		/// (luminosity below 0.5) yields Blue, and light text yields the pale blue RGB 153, 204,
		/// 255.
		/// </summary>
		public static Color LinkTextColor
		{
			get
			{
				MFHSLColor c = new MFHSLColor(DesktopUI.Current.DialogTextColor);
				if (c.Luminosity < 0.5)
					return Color.Blue;
				else
					return Color.FromArgb(0x99, 0xcc, 0xff);
			}
		}

		#region Private static bitmap data items

		/// <summary>
		/// Each bitmap is decoded once from an embedded resource when the class is first used. If a
		/// name does not match the manifest, GetManifestResourceStream returns null, the Bitmap
		/// constructor throws, and the whole type fails with a TypeInitializationException, so
		/// these names must match the embedded file names exactly.
		/// </summary>
		private static Bitmap dragArrow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.DragArrow.png"));
		private static Bitmap groupClosed = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.FolderClosed.png"));
		private static Bitmap groupOpen = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.FolderOpen.png"));
		private static Bitmap searchBarSearch = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.SearchPic.png"));
		private static Bitmap customSQL = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.CustomSQL.png"));
		private static Bitmap wizardSQL = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.WizardSQL.png"));
		private static Bitmap expandedArrow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.ExpandedArrow.png"));
		private static Bitmap collapsedArrow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.CollapsedArrow.png"));
		private static Bitmap functionStep = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.FunctionStep.png"));
		private static Bitmap settingStep = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Settings.png"));
		private static Bitmap propertyController = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Properties.png"));
		private static Bitmap error = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Error.png"));
		private static Bitmap warning = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Warning.png"));
		private static Bitmap edit = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Edit.png"));
		private static Bitmap ballActive = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.greenBall.png"));
		private static Bitmap ballPending = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.yellowBall.png"));
		private static Bitmap ballIdle = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.grayBall.png"));
		private static Bitmap ballStopped = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.redBall.png"));
		private static Bitmap ballWaiting = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.waitBall.png"));
		private static Bitmap ballSuccess = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.successBall.png"));
		private static Bitmap ballFailure = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.failureBall.png"));
		private static Bitmap imageServerWorkflow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.ServerWorkflow.png"));
		private static Bitmap imageAppStart = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.AppStart.png"));
		private static Bitmap imageBreakpoint = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Breakpoint.png"));
		private static Bitmap imageDisabledWorkflow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Disabled.png"));
		private static Bitmap imageEmpty = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Empty.png"));
		private static Bitmap imageWorkflow = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Workflow-20.png"));
		private static Bitmap imagePeek = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.peek.png"));
		private static Bitmap imageSharedApp = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.SharedApp.png"));
		private static Bitmap imagePrivate = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Private.png"));
		private static Bitmap imageProtected = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Protected.png"));
		private static Bitmap imageMessage = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Message.png"));
		private static Bitmap imagePauseSmall = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.PauseSmall.png"));
		private static Bitmap imageServer = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Server.png"));
		private static Bitmap imageWebServer = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Web.png"));
		private static Bitmap imageWebServerAuthenticated = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.WebAuthenticated.png"));
		private static Bitmap imageDesktopLogo = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.DesktopLogo.png"));
		private static Bitmap imageApp = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.App-20.png"));
		private static Bitmap imageProjectDeployment = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.DeploymentProject-20.png"));
		private static Bitmap imageProjectBackgroundJob = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.BackgroundJob-20.png"));
		private static Bitmap imageProjectWeb = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.WebProject-20.png"));
		private static Bitmap imageFreezeOn = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Frozen.png"));
		private static Bitmap imageFreezeOff = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.Freeze.png"));
		private static Bitmap imageShowChannelsOn = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.View2.png"));
		private static Bitmap imageShowChannelsOff = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.View1.png"));
		private static Bitmap imageColumns1 = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.SingleColumn.png"));
		private static Bitmap imageColumns2 = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.TwoColumns.png"));
		private static Bitmap imageColumns3 = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Controls.Pictures.ThreeColumns.png"));
		/// <summary>
		/// Built in the static constructor rather than from a resource; the static field
		/// initialisers above run before that constructor body.
		/// </summary>
		private static Bitmap imageBlankImage;

		#endregion

		/// <summary>
		/// Runs after all field initialisers, so every resource bitmap is already loaded when the
		/// blank image is made.
		/// </summary>
		static GraphicCache()
		{
			// A 24x24 bitmap gets the default 32bpp ARGB pixel format, which is what lets
			// Clear(Color.Transparent) leave fully transparent pixels.
			imageBlankImage = new Bitmap(24, 24);
			using (Graphics g = Graphics.FromImage(imageBlankImage))
			{
				g.Clear(Color.Transparent);
			}
		}

		/// <summary>
		/// Builds a fresh dictionary on every call, keyed by the same strings the Image getters
		/// pass to GetDisplayImage, with each key mapped to a display label and the built-in
		/// bitmap. Dictionary.Add throws on a repeated key, so each entry needs a unique key, and a
		/// key renamed here must also be renamed in its getter to stay matched.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, DesktopUI.ToolImage> GetAvailableSystemImages()
		{
			System.Collections.Generic.Dictionary<string, DesktopUI.ToolImage> ret = new System.Collections.Generic.Dictionary<string, DesktopUI.ToolImage>();
			ret.Add("MFSystemImage.BallActive", new DesktopUI.ToolImage("System Image->Active Ball", ballActive));
			ret.Add("MFSystemImage.BallFailure", new DesktopUI.ToolImage("System Image->Failure Ball", ballFailure));
			ret.Add("MFSystemImage.BallIdle", new DesktopUI.ToolImage("System Image->Idle Ball", ballIdle));
			ret.Add("MFSystemImage.BallPending", new DesktopUI.ToolImage("System Image->Pending Ball", ballPending));
			ret.Add("MFSystemImage.BallStopped", new DesktopUI.ToolImage("System Image->Stopped Ball", ballStopped));
			ret.Add("MFSystemImage.BallSuccess", new DesktopUI.ToolImage("System Image->Success Ball", ballSuccess));
			ret.Add("MFSystemImage.BallWaiting", new DesktopUI.ToolImage("System Image->Waiting Ball", ballWaiting));
			ret.Add("MFSystemImage.Breakpoint", new DesktopUI.ToolImage("System Image->Breakpoint", imageBreakpoint));
			// Clear and DropDownArrow take their bitmaps from Utility rather than from this
			// class's own resources.
			ret.Add("MFSystemImage.Clear", new DesktopUI.ToolImage("System Image->Clear", Utility.ImageClear));
			ret.Add("MFSystemImage.CollapsedArrow", new DesktopUI.ToolImage("System Image->Arrow Collapsed", collapsedArrow));
			ret.Add("MFSystemImage.ExpandedArrow", new DesktopUI.ToolImage("System Image->Arrow Expanded", expandedArrow));
			ret.Add("MFSystemImage.AppStart", new DesktopUI.ToolImage("System Image->App Start", imageAppStart));
			ret.Add("MFSystemImage.CustomSQL", new DesktopUI.ToolImage("System Image->Custom SQL", customSQL));
			ret.Add("MFSystemImage.DisabledWorkflow", new DesktopUI.ToolImage("System Image->Disabled Workflow", imageDisabledWorkflow));
			ret.Add("MFSystemImage.DragArrow", new DesktopUI.ToolImage("System Image->Drag Arrow", dragArrow));
			ret.Add("MFSystemImage.DropDownArrow", new DesktopUI.ToolImage("System Image->Drop Down Arrow", Utility.ImageDropDownArrow));
			ret.Add("MFSystemImage.Edit", new DesktopUI.ToolImage("System Image->Edit", edit));
			ret.Add("MFSystemImage.Empty", new DesktopUI.ToolImage("System Image->Empty", imageEmpty));
			ret.Add("MFSystemImage.Error", new DesktopUI.ToolImage("System Image->Error", error));
			ret.Add("MFSystemImage.FunctionStep", new DesktopUI.ToolImage("System Image->Function Step", functionStep));
			ret.Add("MFSystemImage.GroupClosed", new DesktopUI.ToolImage("System Image->Group Closed", groupClosed));
			ret.Add("MFSystemImage.GroupOpen", new DesktopUI.ToolImage("System Image->Group Open", groupOpen));
			ret.Add("MFSystemImage.Peek", new DesktopUI.ToolImage("System Image->Peek", imagePeek));
			ret.Add("MFSystemImage.PropertyController", new DesktopUI.ToolImage("System Image->Property Controller", propertyController));
			ret.Add("MFSystemImage.Search", new DesktopUI.ToolImage("System Image->Search", searchBarSearch));
			ret.Add("MFSystemImage.ServerWorkflow", new DesktopUI.ToolImage("System Image->Server Workflow", imageServerWorkflow));
			ret.Add("MFSystemImage.Settings", new DesktopUI.ToolImage("System Image->Settings", settingStep));
			ret.Add("MFSystemImage.Warning", new DesktopUI.ToolImage("System Image->Warning", warning));
			ret.Add("MFSystemImage.WizardSQL", new DesktopUI.ToolImage("System Image->Wizard SQL", wizardSQL));
			ret.Add("MFSystemImage.Workflow", new DesktopUI.ToolImage("System Image->Workflow", imageWorkflow));
			ret.Add("MFSystemImage.SharedApp", new DesktopUI.ToolImage("System Image->Shared App", imageSharedApp));
			ret.Add("MFSystemImage.Private", new DesktopUI.ToolImage("System Image->Private", imagePrivate));
			ret.Add("MFSystemImage.Protected", new DesktopUI.ToolImage("System Image->Protected", imageProtected));
			ret.Add("MFSystemImage.Message", new DesktopUI.ToolImage("System Image->Message", imageMessage));
			ret.Add("MFSystemImage.PauseSmall", new DesktopUI.ToolImage("System Image->Pause", imagePauseSmall));
			ret.Add("MFSystemImage.MFServer", new DesktopUI.ToolImage("System Image->Server", imageServer));
			ret.Add("MFSystemImage.Web", new DesktopUI.ToolImage("System Image->Web Server (Anonymous)", imageWebServer));
			ret.Add("MFSystemImage.WebAuthenticated", new DesktopUI.ToolImage("System Image->Web Server (Authenticated)", imageWebServerAuthenticated));
			ret.Add("MFSystemImage.App", new DesktopUI.ToolImage("System Image->App", imageApp));
			ret.Add("MFSystemImage.ProjectDeployment", new DesktopUI.ToolImage("System Image->Deployment Project", imageProjectDeployment));
			ret.Add("MFSystemImage.ProjectBackgroundJob", new DesktopUI.ToolImage("System Image->Background Job Project", imageProjectBackgroundJob));
			ret.Add("MFSystemImage.ProjectWeb", new DesktopUI.ToolImage("System Image->Web Project)", imageProjectWeb));
			ret.Add("MFSystemImage.FreezeOff", new DesktopUI.ToolImage("System Image->Freeze Off", imageFreezeOff));
			ret.Add("MFSystemImage.FreezeOn", new DesktopUI.ToolImage("System Image->Freeze On", imageFreezeOn));
			ret.Add("MFSystemImage.ShowChannelsOff", new DesktopUI.ToolImage("System Image->Show Channels Off", imageShowChannelsOff));
			ret.Add("MFSystemImage.ShowChannelsOn", new DesktopUI.ToolImage("System Image->Show Channels On", imageShowChannelsOn));
			ret.Add("MFSystemImage.Columns1", new DesktopUI.ToolImage("System Image->Single Column", imageColumns1));
			ret.Add("MFSystemImage.Columns2", new DesktopUI.ToolImage("System Image->Two Columns", imageColumns2));
			ret.Add("MFSystemImage.Columns3", new DesktopUI.ToolImage("System Image->Three Columns", imageColumns3));

			return ret;            
		}

        

		/// <summary>
		/// Each getter hands DesktopUI.Current.GetDisplayImage its catalogue key plus the built-in
		/// bitmap, and the choice of which image comes back is made there, not here.
		/// </summary>
		public static Bitmap ImageDragArrow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.DragArrow", dragArrow); }
		}

		public static Bitmap ImageGroupClosed
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.GroupClosed", groupClosed); }
		}

		public static Bitmap ImageGroupOpen
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.GroupOpen", groupOpen); }
		}

		public static Bitmap ImageSearch
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Search", searchBarSearch); }
		}

		public static Bitmap ImageClear
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Clear", Utility.ImageClear); }
		}

		public static Bitmap ImageCustomSQL
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.CustomSQL", customSQL); }
		}

		public static Bitmap ImageWizardSQL
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.WizardSQL", wizardSQL); }
		}

		public static Bitmap ImageDropDownArrow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.DropDownArrow", Utility.ImageDropDownArrow); }
		}

		public static Bitmap ImageCollapsedArrow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.CollapsedArrow", collapsedArrow); }
		}

		public static Bitmap ImageExpandedArrow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ExpandedArrow", expandedArrow); }
		}

		public static Bitmap ImageFunctionStep
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.FunctionStep", functionStep); }
		}

		public static Bitmap ImageSettings
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Settings", settingStep); }
		}

		public static Bitmap ImagePropertyController
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.PropertyController", propertyController); }
		}

		public static Bitmap ImageWarning
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Warning", warning); }
		}

		public static Bitmap ImageError
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Error", error); }
		}

		public static Bitmap ImageEdit
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Edit", edit); }
		}

		public static Bitmap ImageBallActive
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallActive", ballActive); }
		}

		public static Bitmap ImageBallPending
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallPending", ballPending); }
		}

		public static Bitmap ImageBallIdle
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallIdle", ballIdle); }
		}

		public static Bitmap ImageBallStopped
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallStopped", ballStopped); }
		}

		public static Bitmap ImageBallWaiting
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallWaiting", ballWaiting); }
		}

		public static Bitmap ImageBallSuccess
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallSuccess", ballSuccess); }
		}

		public static Bitmap ImageBallFailure
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.BallFailure", ballFailure); }
		}

		public static Bitmap ImageServerWorkflow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ServerWorkflow", imageServerWorkflow); }
		}

		public static Bitmap ImageAppStart
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.AppStart", imageAppStart); }
		}

		public static Bitmap ImageBreakpoint
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Breakpoint", imageBreakpoint); }
		}

		public static Bitmap ImageDisabledWorkflow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.DisabledWorkflow", imageDisabledWorkflow); }
		}

		public static Bitmap ImageEmpty
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Empty", imageEmpty); }
		}

		public static Bitmap ImageWorkflow
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Workflow", imageWorkflow); }
		}

		public static Bitmap ImagePeek
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Peek", imagePeek); }
		}

		public static Bitmap ImageSharedApp
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.SharedApp", imageSharedApp); }
		}

		public static Bitmap ImagePrivate
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Private", imagePrivate); }
		}

		public static Bitmap ImageProtected
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Protected", imageProtected); }
		}

		public static Bitmap ImageMessage
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Message", imageMessage); }
		}

		public static Bitmap ImagePauseSmall
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.PauseSmall", imagePauseSmall); }
		}

		public static Bitmap ImageMFServer
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.MFServer", imageServer); }
		}

		public static Bitmap ImageWeb
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Web", imageWebServer); }
		}

		public static Bitmap ImageWebAuthenticated
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.WebAuthenticated", imageWebServerAuthenticated); }
		}

		/// <summary>
		/// Unlike the other image getters, the logo and the blank image return the static bitmaps
		/// directly with no GetDisplayImage lookup, and neither appears in
		/// GetAvailableSystemImages.
		/// </summary>
		public static Bitmap ImageDesktopLogo
		{
			get { return imageDesktopLogo; }
		}

		public static Bitmap ImageApp
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.App", imageApp); }
		}

		public static Bitmap ImageProjectDeployment
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ProjectDeployment", imageProjectDeployment); }
		}

		public static Bitmap ImageProjectBackgroundJob
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ProjectBackgroundJob", imageProjectBackgroundJob); }
		}

		public static Bitmap ImageProjectWeb
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ProjectWeb", imageProjectWeb); }
		}

		public static Bitmap ImageFreezeOn
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.FreezeOn", imageFreezeOn); }
		}

		public static Bitmap ImageFreezeOff
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.FreezeOff", imageFreezeOff); }
		}

		public static Bitmap ImageShowChannelsOn
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ShowChannelsOn", imageShowChannelsOn); }
		}

		public static Bitmap ImageShowChannelsOff
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.ShowChannelsOff", imageShowChannelsOff); }
		}

		public static Bitmap ImageColumns1
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Columns1", imageColumns1); }
		}

		public static Bitmap ImageColumns2
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Columns2", imageColumns2); }
		}

		public static Bitmap ImageColumns3
		{
			get { return DesktopUI.Current.GetDisplayImage("MFSystemImage.Columns3", imageColumns3); }
		}

		public static Bitmap ImageBlankImage
		{
			get { return imageBlankImage; }
		}

		/// <summary>
		/// Returns the shared brush for a colour and creates it on first use. The lock makes the
		/// check-then-add step atomic; without it two threads could both miss and the second Add
		/// would throw. Callers get a shared object and should not dispose it, because it stays in
		/// the cache until ResetCache or Dispose.
		/// </summary>
		public static SolidBrush GetBrush(Color Color)
		{
			SolidBrush ret;
			lock (solidBrushCache)
			{
				if (!solidBrushCache.ContainsKey(Color))
					solidBrushCache.Add(Color, new SolidBrush(Color));
				// Read inside the lock so that ResetCache or Dispose cannot clear the entry
				// between the add and the lookup.
				ret = solidBrushCache[Color];
			}
			return ret;
		}

		/// <summary>
		/// Follows the same pattern as GetBrush for pens: two calls with Color.Gray return the same
		/// Pen instance until the cache is reset.
		/// </summary>
		public static Pen GetPen(Color Color)
		{
			Pen ret;
			lock (penCache)
			{
				if (!penCache.ContainsKey(Color))
					penCache.Add(Color, new System.Drawing.Pen(Color));
				ret = penCache[Color];
			}
			return ret;
		}

		#region StringFormats
		/// <summary>
		/// Created lazily on first read and reused afterwards. ResetCache sets this field back to
		/// null after queuing the old instance for disposal, so the next read builds a new one.
		/// </summary>
		static private StringFormat centerCenterFormat = null;
		static public StringFormat CenterCenterFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (centerCenterFormat == null)
				{
					centerCenterFormat = new StringFormat();
					// Alignment sets horizontal placement and LineAlignment sets vertical
					// placement; Center on both centres the text in the layout rectangle.
					centerCenterFormat.Alignment = StringAlignment.Center;
					centerCenterFormat.LineAlignment = StringAlignment.Center;
				}
				return centerCenterFormat;
			}//get
		}

		static private StringFormat leftTopFormat = null;
		static public StringFormat LeftTopFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (leftTopFormat == null)
				{
					leftTopFormat = new StringFormat();
					// Near on both axes puts the text at the top-left in left-to-right layout.
					leftTopFormat.Alignment = StringAlignment.Near;
					leftTopFormat.LineAlignment = StringAlignment.Near;
				}
				return leftTopFormat;
			}//get
		}

		static private StringFormat leftCenterFormat = null;
		static public StringFormat LeftCenterFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (leftCenterFormat == null)
				{
					leftCenterFormat = new StringFormat();
					leftCenterFormat.Alignment = StringAlignment.Near;
					leftCenterFormat.LineAlignment = StringAlignment.Center;
				}
				return leftCenterFormat;
			}//get
		}

		static private StringFormat leftCenterSingleLineFormat = null;
		/// <summary>
		/// Left-aligned, vertically centred and kept to a single line.
		/// </summary>
		static public StringFormat LeftCenterSingleLineFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (leftCenterSingleLineFormat == null)
				{
					leftCenterSingleLineFormat = new StringFormat();
					leftCenterSingleLineFormat.Alignment = StringAlignment.Near;
					leftCenterSingleLineFormat.LineAlignment = StringAlignment.Center;
					// EllipsisCharacter trims at a character boundary and appends an ellipsis when
					// the text is wider than the rectangle. Together with NoWrap, a long label
					// ends as, for example, "Workflow na…" instead of wrapping onto a second line.
					leftCenterSingleLineFormat.Trimming = StringTrimming.EllipsisCharacter;
					// Assigning FormatFlags replaces any flags already set on this instance rather
					// than adding to them.
					leftCenterSingleLineFormat.FormatFlags = StringFormatFlags.NoWrap;
				}
				return leftCenterSingleLineFormat;
			}//get
		}

		static private StringFormat leftBottomFormat = null;
		static public StringFormat LeftBottomFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (leftBottomFormat == null)
				{
					leftBottomFormat = new StringFormat();
					leftBottomFormat.Alignment = StringAlignment.Near;
					// Far on LineAlignment places the text at the bottom of the rectangle.
					leftBottomFormat.LineAlignment = StringAlignment.Far;
				}
				return leftBottomFormat;
			}//get
		}

		static private StringFormat rightCenterFormat = null;
		static public StringFormat RightCenterFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (rightCenterFormat == null)
				{
					rightCenterFormat = new StringFormat();
					// Far on Alignment right-aligns the text in left-to-right layout.
					rightCenterFormat.Alignment = StringAlignment.Far;
					rightCenterFormat.LineAlignment = StringAlignment.Center;
				}
				return rightCenterFormat;
			}//get
		}

		static private StringFormat rightTopFormat = null;
		static public StringFormat RightTopFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (rightTopFormat == null)
				{
					rightTopFormat = new StringFormat();
					rightTopFormat.Alignment = StringAlignment.Far;
					rightTopFormat.LineAlignment = StringAlignment.Near;
				}
				return rightTopFormat;
			}//get
		}

		static private StringFormat rightBottomFormat = null;
		static public StringFormat RightBottomFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (rightBottomFormat == null)
				{
					rightBottomFormat = new StringFormat();
					rightBottomFormat.Alignment = StringAlignment.Far;
					rightBottomFormat.LineAlignment = StringAlignment.Far;
				}
				return rightBottomFormat;
			}//get
		}

		static private StringFormat centerTopFormat = null;
		static public StringFormat CenterTopFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (centerTopFormat == null)
				{
					centerTopFormat = new StringFormat();
					centerTopFormat.Alignment = StringAlignment.Center;
					centerTopFormat.LineAlignment = StringAlignment.Near;
				}
				return centerTopFormat;
			}//get
		}

		static private StringFormat centerBottomFormat = null;
		static public StringFormat CenterBottomFormat
		{
			get
			{
				//To ensure that the StringFormat returned isn't operated upon while it's disposed
				if (centerBottomFormat == null)
				{
					centerBottomFormat = new StringFormat();
					centerBottomFormat.Alignment = StringAlignment.Center;
					centerBottomFormat.LineAlignment = StringAlignment.Far;
				}
				return centerBottomFormat;
			}//get
		}
		#endregion

		#region ImageAttributes
		#region Get12Transparent
		/// <summary>
		/// Cached attributes whose colour matrix leaves RGB unchanged and scales alpha by 0.125;
		/// the object is built on first read and then returned as is.
		/// </summary>
		static private ImageAttributes att12Transparency = null;
		static public ImageAttributes Attributes12Transparent
		{
			get
			{
				// Neither ResetCache nor Dispose touches the ImageAttributes fields, so once built
				// this instance is kept from then on.
				if (att12Transparency != null)
					return att12Transparency;

				att12Transparency = new ImageAttributes();
				float[][] colorMatrixElements;
				// GDI+ multiplies each pixel as the row vector (R, G, B, A, 1) by this matrix, so
				// the 0.125 in the alpha row gives new alpha = 0.125 × old alpha; a fully opaque
				// pixel at 255 becomes about 32.
				colorMatrixElements = new float[][]{
					new float[]{1, 0, 0, 0, 0},
					new float[]{0, 1, 0, 0, 0},
					new float[]{0, 0, 1, 0, 0},
					new float[]{0, 0, 0, .125f, 0},
					new float[]{0, 0, 0, 0, 1}};
				att12Transparency.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return att12Transparency;
			}//get
		}
		#endregion

		#region Get25Transparent
		static private ImageAttributes att25Transparency = null;
		static public ImageAttributes Attributes25Transparent
		{
			get
			{
				if (att25Transparency != null)
					return att25Transparency;

				att25Transparency = new ImageAttributes();
				float[][] colorMatrixElements;
				// Alpha factor 0.25, so an opaque 255 becomes about 64 while RGB is untouched.
				colorMatrixElements = new float[][]{
					new float[]{1, 0, 0, 0, 0},
					new float[]{0, 1, 0, 0, 0},
					new float[]{0, 0, 1, 0, 0},
					new float[]{0, 0, 0, .25f, 0},
					new float[]{0, 0, 0, 0, 1}};
				att25Transparency.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return att25Transparency;
			}//get
		}
		#endregion

		#region Get50Transparent
		static private ImageAttributes att50Transparency = null;
		static public ImageAttributes Attributes50Transparent
		{
			get
			{
				if (att50Transparency != null)
					return att50Transparency;

				att50Transparency = new ImageAttributes();
				float[][] colorMatrixElements;
				// Alpha factor 0.5, so an opaque 255 becomes about 128 while RGB is untouched.
				colorMatrixElements = new float[][]{
					new float[]{1, 0, 0, 0, 0},
					new float[]{0, 1, 0, 0, 0},
					new float[]{0, 0, 1, 0, 0},
					new float[]{0, 0, 0, .50f, 0},
					new float[]{0, 0, 0, 0, 1}};
				att50Transparency.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return att50Transparency;
			}//get
		}
		#endregion

		#region Get75Transparent
		static private ImageAttributes att75Transparency = null;
		static public ImageAttributes Attributes75Transparent
		{
			get
			{
				if (att75Transparency != null)
					return att75Transparency;

				att75Transparency = new ImageAttributes();
				float[][] colorMatrixElements;
				// Alpha factor 0.75, so an opaque 255 becomes about 191.
				colorMatrixElements = new float[][]{
					new float[]{1, 0, 0, 0, 0},
					new float[]{0, 1, 0, 0, 0},
					new float[]{0, 0, 1, 0, 0},
					new float[]{0, 0, 0, .75f, 0},
					new float[]{0, 0, 0, 0, 1}};
				att75Transparency.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return att75Transparency;
			}//get
		}
		#endregion

		#region Get85Transparent
		static private ImageAttributes att85Transparency = null;
		static public ImageAttributes Attributes85Transparent
		{
			get
			{
				if (att85Transparency != null)
					return att85Transparency;

				att85Transparency = new ImageAttributes();
				float[][] colorMatrixElements;
				// Alpha factor 0.85, so an opaque 255 becomes about 217.
				colorMatrixElements = new float[][]{
					new float[]{1, 0, 0, 0, 0},
					new float[]{0, 1, 0, 0, 0},
					new float[]{0, 0, 1, 0, 0},
					new float[]{0, 0, 0, .85f, 0},
					new float[]{0, 0, 0, 0, 1}};
				att85Transparency.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return att85Transparency;
			}//get
		}
		#endregion

		#region GetGrayscaleWithTransparency
		static private ImageAttributes attGrayscale = null;
		static public ImageAttributes AttributesGrayscale
		{
			get
			{
				if (attGrayscale != null)
					return attGrayscale;

				attGrayscale = new ImageAttributes();
				// Each input channel's row feeds the same weight into R, G and B, so all three
				// outputs equal 0.30·R + 0.59·G + 0.11·B and the pixel turns grey. For example,
				// (200, 100, 50) maps to about 124.5 in every channel. The alpha row is identity,
				// so transparency is preserved.
				float[][] colorMatrixElements = { 
								  new float[] {.30f,  .30f,  .30f,  0,      0},
								  new float[] {.59f,  .59f,  .59f,  0,      0},
								  new float[] {.11f,  .11f,  .11f,  0,      0},
								  new float[] {0,     0,     0,     1,      0},
								  new float[] {0,     0,     0,     0,      1}
							  };
				attGrayscale.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return attGrayscale;
			}//get
		}
		#endregion

		#region GetDisabledToolImageColors

		static private ImageAttributes attDisabledToolImage = null;
		static public ImageAttributes AttributesDisabledToolImage
		{
			get
			{
				if (attDisabledToolImage != null)
					return attDisabledToolImage;

				attDisabledToolImage = new ImageAttributes();
				// Uses the same grey weights as AttributesGrayscale but scales alpha by 0.42, so a
				// fully opaque pixel at 255 ends near 107.
				float[][] colorMatrixElements = { 
								  new float[] {.30f,  .30f,  .30f,  0,      0},
								  new float[] {.59f,  .59f,  .59f,  0,      0},
								  new float[] {.11f,  .11f,  .11f,  0,      0},
								  new float[] {0,     0,     0,     .42f,   0},
								  new float[] {0,     0,     0,     0,      1}
							  };
				attDisabledToolImage.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(colorMatrixElements));

				return attDisabledToolImage;
			}//get
		}
		#endregion
		#endregion

		/// <summary>
		/// Number of distinct colours currently holding a brush; it drops to zero after ResetCache
		/// or Dispose.
		/// </summary>
		static public int BrushCount
		{
			get { return solidBrushCache.Count; }
		}

		static public int PenCount
		{
			get { return penCache.Count; }
		}

		/// <summary>
		/// Retires cached drawing objects without disposing them at once. Brushes, pens and the
		/// string formats queued below move to killList and their caches are emptied, so later
		/// requests create fresh objects. Objects already handed out stay usable until the timer
		/// fires 15 seconds later.
		/// </summary>
		static public void ResetCache()
		{
			// killList is locked outermost and each cache lock is taken inside it. DisposeKillList
			// takes only the killList lock, so the two cannot interleave on the list.
			lock (killList)
			{
				lock (solidBrushCache)
				{
					foreach (SolidBrush br in solidBrushCache.Values)
						killList.Add(br);
					// Clearing after copying makes the next GetBrush call create a new brush for
					// the same colour instead of returning one that is queued for disposal.
					solidBrushCache.Clear();
				}

				lock (penCache)
				{
					foreach (Pen pen in penCache.Values)
						killList.Add(pen);
					penCache.Clear();
				}

				// Each format is queued only if it was ever built, and setting the field to null
				// makes its property getter build a replacement on the next read.
				if (centerCenterFormat != null)
				{
					killList.Add(centerCenterFormat);
					centerCenterFormat = null;
				}

				if (leftCenterFormat != null)
				{
					killList.Add(leftCenterFormat);
					leftCenterFormat = null;
				}

				if (leftCenterSingleLineFormat != null)
				{
					killList.Add(leftCenterSingleLineFormat);
					leftCenterSingleLineFormat = null;
				}

				if (rightCenterFormat != null)
				{
					killList.Add(rightCenterFormat);
					rightCenterFormat = null;
				}

				if (rightTopFormat != null)
				{
					killList.Add(rightTopFormat);
					rightTopFormat = null;
				}

				if (centerTopFormat != null)
				{
					killList.Add(centerTopFormat);
					centerTopFormat = null;
				}

				if (leftBottomFormat != null)
				{
					killList.Add(leftBottomFormat);
					leftBottomFormat = null;
				}

				if (rightBottomFormat != null)
				{
					killList.Add(rightBottomFormat);
					rightBottomFormat = null;
				}

				if (centerBottomFormat != null)
				{
					killList.Add(centerBottomFormat);
					centerBottomFormat = null;
				}
			}

			// A due time of 15000 ms with period Timeout.Infinite makes the timer fire exactly
			// once.
			killTimer = new System.Threading.Timer(new TimerCallback(TimeToDisposeKillList), null, 15000, Timeout.Infinite);
		}

		/// <summary>
		/// Timer callback running on a thread-pool thread. It stops the timer, disposes everything
		/// queued, then disposes the timer and clears the field so that Dispose finds nothing
		/// pending.
		/// </summary>
		private static void TimeToDisposeKillList(object State)
		{
			// An exception escaping a System.Threading.Timer callback is unhandled and would end
			// the process, which is why everything is caught.
			try
			{
				// Setting an infinite due time stops any further firing before the disposal work
				// starts.
				killTimer.Change(Timeout.Infinite, Timeout.Infinite);
				DisposeKillList();
				killTimer.Dispose();
				killTimer = null;
			}
			catch
			{
				//Ensure that there are no undhandled exceptions
			}
		}

		/// <summary>
		/// Disposes and empties the kill list under its lock, so ResetCache cannot add entries in
		/// the middle of the loop.
		/// </summary>
		private static void DisposeKillList()
		{
			lock (killList)
			{
				try
				{
					// The foreach casts each entry to IDisposable. If one Dispose throws, the
					// catch ends this pass, later entries in that pass are not disposed, and the
					// list is still cleared below.
					foreach(IDisposable o in killList)
						o.Dispose();
				}
				catch
				{
					//It doesn't matter if we get an exception here.
				}

				// Runs even after a Dispose failure, so a failing object is dropped rather than
				// retried on a later pass.
				killList.Clear();
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Tears down shared state for every user of the class. It cancels any pending delayed
		/// disposal, disposes the kill list immediately instead of waiting, then disposes and
		/// clears both dictionaries. Later GetBrush or GetPen calls simply repopulate the caches.
		/// </summary>
		public void Dispose()
		{
			try
			{
				// The timer is stopped and disposed before it can fire, because the kill list is
				// disposed directly below.
				if (killTimer != null)
				{
					killTimer.Change(Timeout.Infinite, Timeout.Infinite);
					killTimer.Dispose();
					killTimer = null;
				}
			}
			catch
			{
				//Eat the exception, don't worry about it.
			}

			//Dispose of any sitting in the kill list
			DisposeKillList();
			
			//Dispose of any that might still be in the cache
			lock (solidBrushCache)
			{
				// Brushes still held by callers are disposed here as well, without the delay that
				// ResetCache gives.
				foreach(SolidBrush br in solidBrushCache.Values)
					br.Dispose();
				solidBrushCache.Clear();
			}

			// Pens get the same immediate disposal and clearing as the brushes above.
			lock (penCache)
			{
				foreach(Pen pen in penCache.Values)
					pen.Dispose();
				penCache.Clear();
			}
		}

		#endregion
	}
}
