/*
 * Builds the Comments tab. At dialog init it swaps its placeholder panel for an embedded comments
 * grid editor with no panes, toolbars or info bar, then starts loading that grid with the owning
 * topic editor's project and topic.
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
	public class CommentsDialogPage : Dialog {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel mPanel;
		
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
			this.SuspendLayout();
			// 
			// mPanel
			// 
			this.mPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.mPanel.Location = new System.Drawing.Point(12, 12);
			this.mPanel.Name = "mPanel";
			this.mPanel.Size = new System.Drawing.Size(409, 231);
			this.mPanel.TabIndex = 37;
			// 
			// CommentsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(433, 255);
			this.Controls.Add(this.mPanel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(441, 289);
			this.Name = "CommentsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Comments";
			this.ResumeLayout(false);
		}

		public CommentsDialogPage() {
			InitializeComponent();
		}

		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();
			this.Text = LocalizedStrings.Get(2, "Comments");
		}

		/// <summary>
		/// Order matters: PreInitAsComponent and the layout flags come before ReplaceControl, Init
		/// and Run. The capability flags are set after Run, and Project and Topic must be assigned
		/// before BeginLoadProject.
		/// </summary>
		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			// In preview mode no grid is built and the placeholder panel stays.
			if (PreviewMode)
				return;

			FeedbackExplorerTopicCommentsGridViewEditor ge = new FeedbackExplorerTopicCommentsGridViewEditor();
			ge.PreInitAsComponent();
			ge.CanUsePanes = false;
			ge.CanUseToolStrips = false;
			ge.EnableInfoBar = false;
			ge.ParentEditor = FindCallerEditor();

			ReplaceControl(mPanel, ge);
			ge.Init();
			ge.Run();

			ge.GridView.BorderStyle = BorderStyle.Fixed3D;

			ge.CanSave = false;
			ge.CanSaveAs = false;
			ge.CanSaveTo = true;
			ge.CanOpenFiles = false;
			ge.CanReload = false; // is popup so don't autoreload
			ge.CanAutoReload = false;

			// The cast throws InvalidCastException if the found editor is not a
			// FeedbackExplorerTopicEditor.
			FeedbackExplorerTopicEditor topicEditor = (FeedbackExplorerTopicEditor)CommandRouter.FindEditor(this);

			ge.Project = topicEditor.Project;
			ge.Topic = topicEditor.Topic;
			ge.BeginLoadProject();
		}

		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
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
	}
}
