/*
 * Shows and edits the custom search synonyms stored on the feedback server for the project
 * currently chosen in the file bar. BeginLoadProject downloads the synonym document in the
 * background, and OpenDownloadedDocument wraps it in a SynonymFile and opens it. SaveTo either
 * writes a local copy or uploads the edited document behind a progress dialog. InitiateUpdate runs
 * when the application is idle and reloads only while no document is open and the chosen project
 * has changed. mProject is the state shared between loading and uploading.
 */
using System.ComponentModel;
using System;
using System.IO;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Client.Service.FeedbackExplorer;
using TELTATRO.IndexingSynonymEditorKit;
using TELTATRO.IndexingKit;
using TELTATRO.LiveHelpKeyKit;


namespace TELTATRO.FeedbackExplorerGridViewEditorKit {
	public class FeedbackExplorerIndexingSynonymEditor :
		TELTATRO.IndexingSynonymEditorKit.IndexingSynonymEditor,
        IUIUpdateConsumer {
		protected FeedbackExplorerFile mProject;

		// called when the application is idle.
		public void InitiateUpdate() {
			// if we're currently displaying an open project, then don't do anything.
			if (this.CurrentUrl != null) {
				return;
			}
			// else if we haven't initialized yet, or if the projects don't match up, then
			// update the contents of the view.
			if (mProject != FeedbackExplorerFile.CurrentFile) {
				BeginLoadProject();
			}
		}

		public FeedbackExplorerFile Project {
			get {
				return mProject;
			}
			set {
				mProject = value;
			}
		}

        public override string ClosePromptTitle
        {
            get
            {
                // With a document open the prompt names the synonym file; otherwise it falls back
                // to the view's type label.
                if (CurrentUrl != null)
                {
                    return S.Get(17, @"Synonym File");
                }
                else {
                    return this.TypeLabel;
                }
            }
        }

		public FeedbackExplorerIndexingSynonymEditor() {
			EnableInfoBar = true;

            // don't synchronize the type icon and the currently-displayed tabbed
            // document.
            SyncronizePaneImage = false;

            // this would require us to keep track of locales separately for each
            // project.  we'll just forget about the locales, because people should
            // really be using individual synonym files anyway, for different locales.
            EnableLanguageTab = false;

		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		public override void Init() {
			base.Init();
		}


		protected override void InitInfoBar() {
			InfoBar.InfoText = S.Get(24, "This view shows custom synonyms added to the deployed help system.");
		}

		/// <summary>
		/// These are set after the base call so they override whatever the base capabilities
		/// enable, because the synonyms come from the server rather than from disk.
		/// </summary>
		protected override void PostInitCapabilities() {
			base.PostInitCapabilities();

			CanOpenFiles = false;
			CanSaveAs = false;
		}

		protected override void OnOpened() {
			base.OnOpened();

			// assume a new project...
			if (mDocument == null) {
				BeginLoadProject();
			}
		}

		protected void BeginLoadProject() {
			// get the project from the file bar.
			mProject = FeedbackExplorerFile.CurrentFile;

			if (mProject == null) {
                SetEmptyNote(S.Get(18, @"(no project loaded)"));
				return;
			}

			// get the active project's live help output encrypted id.
			LiveHelpOutputEncryptedId id = new LiveHelpOutputEncryptedId(mProject.LiveHelpKey,
				null);

			IUrl url = mProject.CreateServiceUrl();

			CustomBackgroundWorker w = new GetTargetSynonymFileCustomBackgroundWorker(ExecContext,
				url,
				id.Encoded,
                System.DateTime.MinValue
			);

			BeginDownloadDocument(w);
		}

		/// <summary>
		/// The cast assumes the worker was started by BeginLoadProject, which is the only place
		/// here that starts a download. When the worker returned no document, an empty SynonymFile
		/// is opened instead.
		/// </summary>
		protected override void OpenDownloadedDocument(CustomBackgroundWorker w) {
			GetTargetSynonymFileCustomBackgroundWorker worker =
				(GetTargetSynonymFileCustomBackgroundWorker)w;

			var file = new SynonymFile();
			if (worker.Document != null)
				file.LoadDocument(worker.Document);

			// The loaded SynonymFile reaches Open through the Url's Tag; this code never reads the
			// path itself.
			var url = new Url( @"c:\test.mcsyns") {
				Tag = file
			};

			Open(url);
		}

		public override bool SaveTo(IUrl url) {
			// save locally for save-to/save-as commands, else upload the synonym file to the server.
			if (url.Tag is FileSaveToCommand ||
				url.Tag is FileSaveAsCommand) {
				SynonymFile file = new SynonymFile();
				file.LoadDocument(Document);
				file.SaveTo(url);
				return true;
			}
			else {
				// This uses mProject from the last BeginLoadProject, or from the Project setter,
				// so the upload targets that project even if the file bar has since changed.
				SetTargetSynonymFileCustomBackgroundWorker w =
					new SetTargetSynonymFileCustomBackgroundWorker(ExecContext,
						mProject.CreateServiceUrlSecure(),
						mProject.LiveHelpKey,
						Document);

                using (var pd = new ThreadProgressDialog()) {
                    pd.InitLocalizedStrings();

                    pd.Text = S.Get(19, "Uploading new synonyms to the Feedback Server...");
					pd.BackgroundWorker = w;

					// Returns true only when the progress dialog ends with OK; a cancel or any
					// other result reports the save as failed.
					return pd.Run(this) == DialogResult.OK;
				}
			}
		}
	}
}
