/*
 * The properties page of a search without results: its query and how often it was searched,
 * read-only. The properties dialog fills each sync_attribute_ field from the selected row's XML
 * node.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	/// <summary>
	/// Places two labels and two read-only boxes. The query box stretches with the dialog while the
	/// count box keeps its 80-pixel width, and InitLocalizedStrings swaps the English texts built
	/// here for the kit's strings.
	/// </summary>
	public class SearchPhraseDialogPage : TELTATRO.AppKit.Dialog
	{
		#region Designer

		private Label label1;
		private Label label2;
		private TextBox sync_attribute_Query;
		private TextBox sync_attribute_SearchCount;

		private void InitializeComponent()
		{
			this.label1 = new Label() { Location = new Point(12, 15), AutoSize = true, Text = "Search query:" };
			this.label2 = new Label() { Location = new Point(12, 41), AutoSize = true, Text = "Number of searches:" };
			this.sync_attribute_Query = new TextBox() { Name = "sync_attribute_Query", ReadOnly = true, Location = new Point(130, 12), Size = new Size(312, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			this.sync_attribute_SearchCount = new TextBox() { Name = "sync_attribute_SearchCount", ReadOnly = true, Location = new Point(130, 38), Size = new Size(80, 20) };
			this.ClientSize = new Size(454, 80);
			this.Controls.AddRange(new Control[] { label1, label2, sync_attribute_Query, sync_attribute_SearchCount });
			this.MinimizeBox = false;
			this.Name = "SearchPhraseDialogPage";
			this.Text = "Search Phrase";
		}

		#endregion

		#region Constructor

		public SearchPhraseDialogPage()
		{
			InitializeComponent();
		}

		#endregion

		#region Localization

		public override void InitLocalizedStrings()
		{
			// The base call runs first, so the texts set below override anything it assigns.
			base.InitLocalizedStrings();
			label1.Text = S.Get(26, "Search query");
			label2.Text = S.Get(27, "Number of searches");
			this.Text = S.Get(141, "Search Phrase");
		}

		#endregion
	}
}
