/*
 * Builds the Feedback tab, whose text is set to "Rating". It embeds a ratings grid the same way
 * the Comments tab embeds its grid, and exposes that grid so the topic editor can route commands
 * to it. Each time the page is activated, a background worker fetches the topic's average rating
 * from the project's service url and writes the result into a read-only box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.LiveHelpKeyKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.GridViewEditorKit;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerTopicEditorKit {
	public class FeedbackDialogPage : Dialog {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel mPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox mAverage;

		public FeedbackDialogPage() {
			InitializeComponent();
		}

		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();
			this.Text = LocalizedStrings.Get(7, "Rating");
		}

		/// <summary>
		/// Null until OnDialogInit runs outside preview mode.
		/// </summary>
		public FeedbackExplorerTopicRatingsGridViewEditor RatingGridView { get; private set; }

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			if (PreviewMode)
				return;

			RatingGridView = new FeedbackExplorerTopicRatingsGridViewEditor();
			RatingGridView.PreInitAsComponent();
			RatingGridView.CanUsePanes = false;
			RatingGridView.CanUseToolStrips = false;
			RatingGridView.EnableInfoBar = false;
			RatingGridView.ParentEditor = FindCallerEditor();

			ReplaceControl(mPanel, RatingGridView);
			RatingGridView.Init();
			RatingGridView.Run();

			RatingGridView.GridView.BorderStyle = BorderStyle.Fixed3D;

			RatingGridView.CanSave = false;
			RatingGridView.CanSaveAs = false;
			RatingGridView.CanSaveTo = true;
			RatingGridView.CanOpenFiles = false;
			RatingGridView.CanReload = false; // is popup so don't autoreload
			RatingGridView.CanAutoReload = false;
			// Unlike the comments grid, this grid also has its print, page-setup and preview
			// capabilities switched on.
			RatingGridView.CanPrint = true;
			RatingGridView.CanPrintPageSetup = true;
			RatingGridView.CanPrintPreview = true;

			FeedbackExplorerTopicEditor topicEditor = (FeedbackExplorerTopicEditor) CommandRouter.FindEditor(this);

			RatingGridView.Project = topicEditor.Project;
			RatingGridView.Topic = topicEditor.Topic;
			RatingGridView.BeginLoadProject();
		}

		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
		}

		/// <summary>
		/// A new worker starts on every activation, so switching back to this tab refetches the
		/// average. Two quick activations can both write to the box, and the last one to finish
		/// wins.
		/// </summary>
		protected override void OnDialogActivated(EventArgs e) {
			base.OnDialogActivated(e);

			FeedbackExplorerTopicEditor topicEditor = (FeedbackExplorerTopicEditor)CommandRouter.FindEditor(this);
			IUrl u = topicEditor.Project.CreateServiceUrl();

			GetRatingCustomBackgroundWorker worker = new GetRatingCustomBackgroundWorker(ExecContext, u, topicEditor.Topic);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
			StartBackgroundWorker(worker);

		}

		/// <summary>
		/// A rating of -1 means no rating exists and shows the localized "Not yet rated". Any other
		/// value is formatted with F0, so a fractional value such as 3.6 shows as 4.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			GetRatingCustomBackgroundWorker worker = (GetRatingCustomBackgroundWorker)sender;
			if (worker.Rating == -1) {
				mAverage.Text = LocalizedStrings.Get(9, "Not yet rated");
			} else {
				mAverage.Text = string.Format("{0:F0}", worker.Rating);
			}
		}

		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(CancelEventArgs e) {
			base.OnValidateInput(e);
		}

		protected override bool OnControlClicked(Control c) {
			return (base.OnControlClicked(c));
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.mPanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.mAverage = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mPanel
			// 
			this.mPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.mPanel.Location = new System.Drawing.Point(12, 38);
			this.mPanel.Name = "mPanel";
			this.mPanel.Size = new System.Drawing.Size(409, 205);
			this.mPanel.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(79, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Average rating:";
			// 
			// mAverage
			// 
			this.mAverage.Location = new System.Drawing.Point(124, 12);
			this.mAverage.Name = "mAverage";
			this.mAverage.ReadOnly = true;
			this.mAverage.Size = new System.Drawing.Size(93, 20);
			this.mAverage.TabIndex = 2;
			// 
			// FeedbackDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(433, 255);
			this.Controls.Add(this.mAverage);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mPanel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(441, 289);
			this.Name = "FeedbackDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Rating";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}
}
