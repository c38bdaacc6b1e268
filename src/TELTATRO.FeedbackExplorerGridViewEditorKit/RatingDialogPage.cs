using System;


namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	public class RatingDialogPage : TELTATRO.AppKit.Dialog
	{
		#region Designer

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox sync_attribute_Rating;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox sync_attribute_Comment;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox sync_attribute_Date;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label3 = new System.Windows.Forms.Label();
			this.sync_attribute_Rating = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_Comment = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.sync_attribute_Date = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 15);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(41, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Rating:";
			// 
			// sync_attribute_Rating
			// 
			this.sync_attribute_Rating.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Rating.Location = new System.Drawing.Point(93, 12);
			this.sync_attribute_Rating.Name = "sync_attribute_Rating";
			this.sync_attribute_Rating.ReadOnly = true;
			this.sync_attribute_Rating.Size = new System.Drawing.Size(349, 20);
			this.sync_attribute_Rating.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 67);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Feedback:";
			// 
			// sync_attribute_Comment
			// 
			this.sync_attribute_Comment.AcceptsReturn = true;
			this.sync_attribute_Comment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Comment.Location = new System.Drawing.Point(93, 64);
			this.sync_attribute_Comment.Multiline = true;
			this.sync_attribute_Comment.Name = "sync_attribute_Comment";
			this.sync_attribute_Comment.ReadOnly = true;
			this.sync_attribute_Comment.Size = new System.Drawing.Size(349, 124);
			this.sync_attribute_Comment.TabIndex = 5;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 41);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(33, 13);
			this.label6.TabIndex = 2;
			this.label6.Text = "Date:";
			// 
			// sync_attribute_Date
			// 
			this.sync_attribute_Date.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_Date.Location = new System.Drawing.Point(93, 38);
			this.sync_attribute_Date.Name = "sync_attribute_Date";
			this.sync_attribute_Date.ReadOnly = true;
			this.sync_attribute_Date.Size = new System.Drawing.Size(349, 20);
			this.sync_attribute_Date.TabIndex = 3;
			// 
			// RatingDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(454, 213);
			this.Controls.Add(this.sync_attribute_Date);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.sync_attribute_Comment);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.sync_attribute_Rating);
			this.Controls.Add(this.label3);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(470, 249);
			this.Name = "RatingDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Rating";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region Constructor

		public RatingDialogPage()
		{
			InitializeComponent();			
		}

		#endregion

		#region Localization

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			label3.Text = S.Get(8, "Rating:");
			label1.Text = S.Get(9, "Feedback:");
			label6.Text = S.Get(10, "Date:");
			this.Text = S.Get(11, "Rating");
		}

		#endregion

		#region Event Methods

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}
		protected override bool OnControlClicked(System.Windows.Forms.Control c)
		{
			return base.OnControlClicked(c);
		}

		#endregion
	}
}
