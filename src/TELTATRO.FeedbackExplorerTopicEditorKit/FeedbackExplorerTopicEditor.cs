/*
 * Shows one help topic as a read-only editor with two tab pages, Comments and Feedback, and both
 * pages take their project and topic key from this editor. CreateEditor picks this editor by
 * open-as name or file extension. Open1 then takes the project from the url's tag or loads it from
 * the current url. OnOpened publishes that project as the shared current file. The live-topic
 * command goes through OnCommand, the toolbar gets its items only when charting is supported, and
 * every save path is turned off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.GridViewEditorKit;
using TELTATRO.LiveHelpKeyKit;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerTopicEditorKit {
	public class FeedbackExplorerTopicEditor : PropertiesEditor {

		private FeedbackExplorerFile mProject;
		private string mTopic;

		public FeedbackExplorerFile Project {
			get { return mProject; }
		}

		public string Topic {
			get { return mTopic; }
			set { mTopic = value; }
		}

		/// <summary>
		/// In the update pass the command is enabled only when the project has a live web site. On
		/// execution the current url's file system path is mapped to the live-site url and passed
		/// to FileSystem.SendFile with "default". An exception is reported with that path and
		/// message rather than rethrown. Both passes return true, so the command counts as handled.
		/// </summary>
		protected virtual bool OnFileOpenLiveTopicCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = (!string.IsNullOrEmpty(this.Project.LiveWebSite));
				return (true);
			}

			IUrl url = Project.GetLiveWebSiteUrl(CurrentUrl.ToFileSystemPath());
			try {
				FileSystem.SendFile("default", url);
			} catch (Exception ex) {
				string s = string.Format("Unable to Open Live Topic for: {0}\n\n{1}", url.ToFileSystemPath(), ex.Message);
				UA.ReportException(s);
			}

			return (true);
		}

		/// <summary>
		/// Saving to memory is refused, which matches the save flags cleared in
		/// PostInitCapabilities.
		/// </summary>
		public override MemoryStream SaveToMemory(IUrl url) {
			throw new NotSupportedException();
		}

		public override bool OnCommand(CommandContext cc) {
			if (cc.Command is FileOpenLiveTopicCommand)
				return (OnFileOpenLiveTopicCommand(cc));

			return (base.OnCommand(cc));
		}

		protected override void BuildStandardToolStripItems(ToolStrip strip) {
			base.BuildStandardToolStripItems(strip);

			// Without charting support the strip keeps only the base items. The separators split
			// the items into view, chart, print and comment groups, in this order.
			if (RootEditor.SupportsCharting) {
				new ViewRefreshCommand().AddTo(this, strip);
				new EditDateFilterCommand().AddTo(this, strip);
				new FileOpenLiveTopicCommand().AddTo(this, strip);
				new MiscSelectChartingColumnCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new MiscSetChartTypeCommand().AddTo(this, strip);
				new MiscSetChartDataFilterCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new FilePrintPageSetupCommand().AddTo(this, strip);
				new FilePrintPreviewCommand().AddTo(this, strip);
				new FilePrintCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new EditCommentDiscardCommand().AddTo(this, strip);
				new EditCommentStatusCommand().AddTo(this, strip);
			}
		}

		/// <summary>
		/// OpenAs "lhcomments" returns an editor whatever the extension. OpenAs empty with
		/// extension lhtopic fails the first inner test and is caught by the second block. Any
		/// other non-empty OpenAs returns null. Opens, by contrast, accepts only "lhtopic".
		/// </summary>
		public static Editor CreateEditor(IUrl url) {
			if ((url.OpenAs == "lhcomments") || (string.IsNullOrEmpty(url.OpenAs))) {
				if ((url.OpenAs == "lhcomments") || (url.HasExtensionIn("lhcomments")))
					return (new FeedbackExplorerTopicEditor());
			}

			if ((url.OpenAs == "lhtopic") || (string.IsNullOrEmpty(url.OpenAs))) {
				if ((url.OpenAs == "lhtopic") || (url.HasExtensionIn("lhtopic")))
					return (new FeedbackExplorerTopicEditor());
			}

			return (null);
		}

		/// <summary>
		/// GetFirstResponder looks up the "Feedback" page by this name, so the page names must stay
		/// in step with it.
		/// </summary>
		protected override void LoadPropertyPages() {
			StartupPage = "Comments";
			PropertiesDialog.AddPage(new CommentsDialogPage(), "Comments");
			PropertiesDialog.AddPage(new FeedbackDialogPage(), "Feedback");
		}

		/// <summary>
		/// CurrentFile is static and shared, so the most recently opened topic editor wins. It is
		/// set before base.OnOpened runs.
		/// </summary>
		protected override void OnOpened() {
			FeedbackExplorerFile.CurrentFile = mProject;
			base.OnOpened();
		}

		/// <summary>
		/// Only the tag case sets mTopic, encoding it from the project's LiveHelpKey and the url
		/// string. Otherwise mTopic keeps its prior value, null for a new editor. Both dialog pages
		/// read Topic when they initialise.
		/// </summary>
		protected override void Open1(IUrl url) {
			if (url.Tag is FeedbackExplorerFile) {
				mProject = url.Tag as FeedbackExplorerFile;
				LiveHelpTopicEncryptedId leid = new LiveHelpTopicEncryptedId(mProject.LiveHelpKey, null, url.ToString(), null);
				mTopic = leid.Encoded;
			} else {
				mProject = new FeedbackExplorerFile();
				mProject.Load(CurrentUrl);
			}
			Document = mProject.Document;
		}

		public override bool Opens(string openAs) {
			return (openAs == "lhtopic");
		}

		public override string RegistryRoot {
			get { return ("FeedbackExplorerTopicEditor"); }
		}

		public override string TypeLabel {
			get { return (LocalizedStrings.Get(8, "Topic View")); }
		}

		public FeedbackExplorerTopicEditor() {
			SyncronizePaneImage = false;
			HelpSystemCSHID = "Topic_View_Window";
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		public override void Init() {
			base.Init();
		}

		/// <summary>
		/// Set after the base initialisation so these values override whatever it chose.
		/// </summary>
		protected override void PostInitCapabilities() {
			base.PostInitCapabilities();
			this.CanSave = false;
			this.CanSaveAs = false;
			this.CanSaveTo = false;
		}

		/// <summary>
		/// RatingGridView is assigned only in FeedbackDialogPage.OnDialogInit and stays unassigned
		/// in preview mode.
		/// </summary>
		public override IResponder GetFirstResponder() {
			if (PropertiesDialog.FindPage("Feedback").Visible)
				return (((FeedbackDialogPage)PropertiesDialog.FindPage("Feedback")).RatingGridView);
			return (base.GetFirstResponder());
		}

		public override object GetDefaultValue(PropertyPath path, object defValue) {
			return (base.GetDefaultValue(path, defValue));
		}

		public override void SetProperty(PropertyPath path, object value) {
			base.SetProperty(path, value);
		}

		public override object TryGetProperty(PropertyPath path, object defValue) {
			return (base.TryGetProperty(path, defValue));
		}
	}

} //namespace
