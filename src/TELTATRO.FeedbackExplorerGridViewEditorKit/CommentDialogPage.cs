/*
 * The properties page of a comment: its topic, user, subject, date and text, read-only. The
 * properties dialog fills each sync_attribute_ field from the selected row's XML node.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	/// <summary>
	/// Lays out five labels beside five read-only boxes, in rows 26 pixels apart, with the comment
	/// body growing downward with the dialog. The constructor builds the controls, and
	/// InitLocalizedStrings then replaces the built-in English texts with the kit's strings.
	/// </summary>
	public class CommentDialogPage : TELTATRO.AppKit.Dialog
	{
		#region Designer

		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private TextBox sync_attribute_TopicPath;
		private TextBox sync_attribute_User;
		private TextBox sync_attribute_Subject;
		private TextBox sync_attribute_Date;
		private TextBox sync_attribute_Body;

		private void InitializeComponent()
		{
			this.label1 = new Label() { Location = new Point(12, 15), AutoSize = true, Text = "Topic:" };
			this.label2 = new Label() { Location = new Point(12, 41), AutoSize = true, Text = "User:" };
			this.label3 = new Label() { Location = new Point(12, 67), AutoSize = true, Text = "Subject:" };
			this.label4 = new Label() { Location = new Point(12, 93), AutoSize = true, Text = "Date:" };
			this.label5 = new Label() { Location = new Point(12, 119), AutoSize = true, Text = "Comment:" };
			this.sync_attribute_TopicPath = NewField("sync_attribute_TopicPath", 12);
			this.sync_attribute_User = NewField("sync_attribute_User", 38);
			this.sync_attribute_Subject = NewField("sync_attribute_Subject", 64);
			this.sync_attribute_Date = NewField("sync_attribute_Date", 90);
			this.sync_attribute_Body = NewField("sync_attribute_Body", 116);
			this.sync_attribute_Body.Multiline = true;
			this.sync_attribute_Body.ScrollBars = ScrollBars.Vertical;
			this.sync_attribute_Body.Size = new Size(349, 120);
			this.sync_attribute_Body.Anchor |= AnchorStyles.Bottom;
			this.ClientSize = new Size(454, 250);
			this.Controls.AddRange(new Control[] { label1, label2, label3, label4, label5, sync_attribute_TopicPath, sync_attribute_User, sync_attribute_Subject, sync_attribute_Date, sync_attribute_Body });
			this.MinimizeBox = false;
			this.Name = "CommentDialogPage";
			this.Text = "Comment";
		}

		/// <summary>
		/// Each field starts at x 93, right of the labels, and is 349 wide. It is anchored left and
		/// right so it widens with the dialog, and its top sits 3 pixels above its label's.
		/// </summary>
		private static TextBox NewField(string name, int top)
		{
			return new TextBox() { Name = name, ReadOnly = true, Location = new Point(93, top), Size = new Size(349, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
		}

		#endregion

		#region Constructor

		public CommentDialogPage()
		{
			InitializeComponent();
		}

		#endregion

		#region Localization

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			label1.Text = S.Get(135, "Topic:");
			label2.Text = S.Get(136, "User:");
			label3.Text = S.Get(137, "Subject:");
			label4.Text = S.Get(138, "Date:");
			label5.Text = S.Get(139, "Comment:");
			this.Text = S.Get(140, "Comment");
		}

		#endregion
	}
}
