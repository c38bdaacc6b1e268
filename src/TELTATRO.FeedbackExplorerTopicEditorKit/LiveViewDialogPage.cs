/*
 * Builds a Live View page that, at dialog init, points its embedded browser at the topic's page on
 * the project's live web site. When no live web site is set, the browser is left empty. This page
 * is not among those added by LoadPropertyPages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELTATRO.LiveHelpKeyKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerTopicEditorKit {
	public class LiveViewDialogPage : Dialog {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label3;
		private CustomWebBrowser mWebBrowser;

		public LiveViewDialogPage() {
			InitializeComponent();
		}

		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();
			this.Text = LocalizedStrings.Get(4, "Live View");
		}

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			if (PreviewMode)
				return;

			FeedbackExplorerTopicEditor topicEditor = (FeedbackExplorerTopicEditor)CommandRouter.FindEditor(this);

			// Uses the same path-to-live-url mapping as OnFileOpenLiveTopicCommand, so the browser
			// shows the page that command would open.
			if (!string.IsNullOrEmpty(topicEditor.Project.LiveWebSite)) {
				mWebBrowser.Navigate(topicEditor.Project.GetLiveWebSiteUrl(topicEditor.CurrentUrl.ToFileSystemPath()).ToString());
			}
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

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
		    this.label3 = new System.Windows.Forms.Label();
            this.mWebBrowser = new TELTATRO.AppKit.CustomWebBrowser();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Live View of Topic:";
            // 
            // mWebBrowser
            // 
            this.mWebBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mWebBrowser.BorderColor = System.Drawing.Color.DarkGray;
            this.mWebBrowser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mWebBrowser.DocumentStream = null;
            this.mWebBrowser.DocumentText = "";
            this.mWebBrowser.Location = new System.Drawing.Point(15, 25);
            this.mWebBrowser.Name = "mWebBrowser";
            this.mWebBrowser.Padding = new System.Windows.Forms.Padding(1);
            this.mWebBrowser.Size = new System.Drawing.Size(477, 272);
            this.mWebBrowser.TabIndex = 1;
            this.mWebBrowser.Url = null;
            // 
            // LiveViewDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(504, 309);
            this.Controls.Add(this.mWebBrowser);
            this.Controls.Add(this.label3);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(520, 347);
            this.Name = "LiveViewDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Live View";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

	}
}
