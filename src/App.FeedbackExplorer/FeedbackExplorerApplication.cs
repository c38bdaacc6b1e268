/*
 * Describes the feedback explorer to the shared application framework. Read-only property
 * overrides give its registry key, title, images and release status, the constructor sets start-up
 * flags, and two protected overrides supply file-type registration and help links. Main builds the
 * instance, runs the shared start-up so those settings apply, then hands control to the editor
 * window.
 */
namespace App.FeedbackExplorer
{
	public class FeedbackExplorerApplication : TELTATRO.AppKit.Application
	{
		/// <summary>
		/// The same key also seeds the update checker in InitShared, so changing it moves both
		/// settings together.
		/// </summary>
		public override string RegistryRoot
		{
			get
			{
				return "FeedbackExplorer";
			}
		}

		public override string Title
		{
			get
			{
				return "Fabrikam Feedback Explorer V3";
			}
		}

		public override string AboutImageFile
		{
			get
			{
				return "resources:Images/About.bmp";
			}
		}

		/// <summary>
		/// Reuses the about-box image, so one resource serves both the about box and the splash
		/// screen.
		/// </summary>
		public override string SplashImageFile
		{
			get
			{
				return "resources:Images/About.bmp";
			}
		}

		public override TELTATRO.CoreKit.ReleaseStatus ReleaseStatus
		{
			get
			{
				return TELTATRO.CoreKit.ReleaseStatus.Final;
			}
		}
		/// <summary>
		/// These flags are set here, before Main calls StartUpShared, so they are already in place
		/// when start-up runs.
		/// </summary>
		public FeedbackExplorerApplication()
		{
			this.RunSplash = true;
			this.SupportsLocalization = true;
			this.SupportsLocalizationEditor = true;
			TELTATRO.CoreKit.Branding.Name = TELTATRO.CoreKit.Brand.TorbeTra;

			// Set the version expiration date if the application has not been released.
			if (this.ReleaseStatus != TELTATRO.CoreKit.ReleaseStatus.Final)
			{
				this.ExpiresOn = System.DateTime.Parse("June 1, 2010", new System.Globalization.NumberFormatInfo());
			}
			this.Icon = TELTATRO.AppKit.ApplicationResources.Shared.GetSharedIcon(typeof(TELTATRO.FeedbackExplorerMdiEditorApi.Resources), "Application.Icon");
		}

		protected override void RegisterFileExtensions()
		{
			TELTATRO.InstallFeedbackExplorerKit.FeedbackExplorerFileExtensions.Install();
		}

		protected override void InitShared()
		{
			// Base set-up runs first, and the assignments below then add this application's own
			// links and guides.
			base.InitShared();
			TELTATRO.CoreKit.GlobalVariables.ApplicationReleaseDate = TELTATRO.CoreKit.Value.GetDateTimeValue("June 15, 2010", System.DateTime.MinValue);
			this.CheckForUpdatesController = new TELTATRO.CheckForUpdatesKit.CheckForUpdatesController(this.RegistryRoot);
			this.StartPageUrl = new TELTATRO.CoreKit.Url("http://register.fabrikam.example/StartPage/FeedbackExplorer/RTM_3.0/FabrikamFeedbackExplorer.xml");
			this.GettingStartedGuideUrl = new TELTATRO.CoreKit.Url("resources:Guides/FeedbackExplorerGettingStartedGuide.pdf");
			this.UserForumsUrl = new TELTATRO.CoreKit.Url("http://forums.fabrikam.example/");
			this.DebugReportUrl = new TELTATRO.CoreKit.Url("http://www.fabrikam.example/bugs/submit.aspx?p=FeedbackExplorer&v=3.0");
			// The getting-started guide appears both in this list and as the dedicated guide link
			// set above.
			this.HelpGuides.Add(TELTATRO.CoreKit.Url.CreateWithTitle("resources:Guides/FeedbackExplorerQuickGuide.pdf", "Quick Guide"));
			this.HelpGuides.Add(TELTATRO.CoreKit.Url.CreateWithTitle("resources:Guides/FeedbackExplorerGettingStartedGuide.pdf", "Getting Started Guide"));
			this.HelpGuides.Add(TELTATRO.CoreKit.Url.CreateWithTitle("resources:Guides/FeedbackExplorerWhatsNewGuide.pdf", "What’s New Guide"));
			this.HelpGuides.Add(TELTATRO.CoreKit.Url.CreateWithTitle("resources:Guides/FeedbackExplorerKeyFeaturesGuide.pdf", "Key Features Guide"));
			this.HelpGuides.Add(TELTATRO.CoreKit.Url.CreateWithTitle("resources:Guides/FeedbackExplorerShortcuts.pdf", "Shortcuts"));
		}
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread for the clipboard,
		/// drag-and-drop and common dialogs.
		/// </summary>
		[System.STAThread]
		private static void Main()
		{
			FeedbackExplorerApplication shared = new FeedbackExplorerApplication();
			// Must run before RunEditor, because the editor window opens only after the shared
			// start-up steps have finished.
			shared.StartUpShared();
			TELTATRO.AppKit.Application.Shared.RunEditor(new TELTATRO.FeedbackExplorerMdiEditorKit.FeedbackExplorerMdiEditor());
		}
	}
}
