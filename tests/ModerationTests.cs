/*
 * Resets and properties of the Topics, CSH Calls and Searches views, the Comments view's status
 * commands and filter, the Topic View, the synonyms, and the branches they rest on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Client.Service.FeedbackExplorer;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using TELTATRO.FeedbackExplorerMdiEditorKit;
using TELTATRO.FeedbackExplorerTopicEditorKit;
using TELTATRO.GridViewEditorKit;
using Xunit;

namespace FeedbackExplorer.Tests
{
	public class ModerationTests
	{
		/// <summary>
		/// Topic paths from the sample data, used both as Path cell values and as the URLs that
		/// topic views show.
		/// </summary>
		const string Welcome = "Content/Welcome.htm", FirstProject = "Content/Getting_Started/First_Project.htm";
		const string Troubleshooting = "Content/Reference/Troubleshooting.htm", Moderating = "Content/Moderating_Feedback.htm";

		[Fact]
		public void TopicsViewResetsTheSelectedTopicsAndOpensThemAsTopicViews()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					Act(Select(topics, "Path", Welcome, FirstProject), new EditResetTopicViewsCommand());
					// Select is called again because the second reset runs on the grid that the
					// first reset reloaded.
					Act(Select(topics, "Path", Welcome, FirstProject), new EditResetTopicRatingsCommand());
					// Cells are joined with "|" so each row compares as one string: the two reset
					// topics show zero views and zero feedback but keep their comment counts,
					// while an untouched topic keeps its numbers.
					string[] rows = Rows(topics, "Path", "ViewCount", "CommentCount", "FeedbackCount");
					Assert.Contains(Welcome + "|0|2|0", rows);
					Assert.Contains(FirstProject + "|0|1|0", rows);
					Assert.Contains(Troubleshooting + "|29|2|2", rows);

					// With two rows selected, Properties opens a topic view for each one.
					Ui.Command(Select(topics, "Path", Welcome, FirstProject), new EditPropertiesCommand());
					int row = Select(topics, "Path", Troubleshooting).GridView.SelectedRows[0].Index;
					// OnCellDoubleClick is protected, so reflection raises a double click on the
					// first cell of the Troubleshooting row, which opens a third topic view.
					typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(topics.GridView, new object[] { new DataGridViewCellEventArgs(0, row) });
					// The URLs are sorted so the order in which the views opened does not matter.
					Assert.Equal(new[] { FirstProject, Troubleshooting, Welcome }, Ui.All<FeedbackExplorerTopicEditor>(topics.RootEditor).Select(v => v.CurrentUrl.ToString()).OrderBy(p => p));
				});
		}

		[Fact]
		public void CommentsViewSetsStatusesDiscardsAndShowsACommentsProperties()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var comments = View<FeedbackExplorerCommentsGridViewEditor>(server);
					// Idle update passes keep the status list (refilling it starves the timers).
					ToolStripComboBox list = Ui.All<ToolStrip>(comments)[0].Items.OfType<ToolStripComboBox>().Last();
					object entry = list.Items[1];
					CommandRouter.UpdateUI(comments);
					// The same object after an update pass shows the combo box items were kept,
					// not rebuilt.
					Assert.Same(entry, list.Items[1]);

					Act(Select(comments, "CommentID", "3"), new EditCommentAcceptCommand());
					Act(Select(comments, "CommentID", "7"), new EditCommentNeedsReviewCommand());
					Act(Select(comments, "CommentID", "9"), new EditCommentHideCommand());
					Act(Select(comments, "CommentID", "8"), new EditCommentStatusCommand(), CommentStatus.Discarded);
					Act(Select(comments, "CommentID", "5"), new EditCommentDiscardCommand());
					// Statuses are set by named commands, by a status argument and by discard;
					// comments 8 and 5 drop out of the list after their discard, while comment 6
					// is still listed as Discarded.
					Assert.Equal(new[] { "9|Hidden", "7|Needs Review", "6|Discarded", "4|Needs Review", "3|Accepted", "2|Accepted", "1|Accepted" }, Rows(comments, "CommentID", "Status"));
					// The first entry is the page name of the properties dialog, and the rest are
					// the field texts in the order the fields were asked for.
					Assert.Equal(new[] { "CommentDialogPage", Troubleshooting, "k.tanaka", "asdf", "2026-04-02T11:45:00", "asdf asdf" },
						Properties(Select(comments, "CommentID", "6"), "TopicPath", "User", "Subject", "Date", "Body"));
				});
		}

		[Fact]
		public void CommentStatusFilterNarrowsTheListAndEveryChoiceSurvivesARestart()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var comments = View<FeedbackExplorerCommentsGridViewEditor>(server);
					// The filter runs without a question (ask is false) and keeps only the three
					// accepted comments.
					Act(comments, new EditFilterCommentStatusCommand(), CommentStatus.Accepted, false);
					Assert.Equal(new[] { "8|Accepted", "2|Accepted", "1|Accepted" }, Rows(comments, "CommentID", "Status"));

					var restarted = View<FeedbackExplorerCommentsGridViewEditor>(server);
					Assert.Equal(3, restarted.GridView.RowCount);
					// A new window reads the filter back from the settings and reports it as the
					// command's Value.
					Assert.Equal(CommentStatus.Accepted, Ui.Command(restarted, new EditFilterCommentStatusCommand(), true).Value);
					// A null argument clears the filter, and all nine comments return.
					Act(restarted, new EditFilterCommentStatusCommand(), null, false);
					Assert.Equal(9, restarted.GridView.RowCount);
					// Clearing is stored as well, so a third window also shows all nine.
					Assert.Equal(9, View<FeedbackExplorerCommentsGridViewEditor>(server).GridView.RowCount);
				});
		}

		[Fact]
		public void CshCallsViewResetsCallCountsAndOpensTheTopics()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var calls = View<FeedbackExplorerCshCallsGridViewEditor>(server);
					Act(Select(calls, "CSHID", "Install_Dialog", "Shortcut_Editor"), new EditResetCshCallCountsCommand());
					// After the reset the two chosen IDs no longer appear in the list, and the
					// rest keep their counts, highest first.
					Assert.Equal(new[] { "New_Project_Wizard|6", "Connection_Error|5" }, Rows(calls, "CSHID", "CshCallCount"));

					Ui.Command(Select(calls, "CSHID", "Connection_Error"), new EditPropertiesCommand());
					// Properties on a CSH call opens the topic it points to as the active editor
					// of the main window.
					Assert.Equal(Troubleshooting, ((FeedbackExplorerTopicEditor)Mdi(calls).ActiveEditor).CurrentUrl.ToString());
				});
		}

		[Fact]
		public void SearchesViewResetsSearchCountsAndShowsASearchPhrase()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var searches = View<FeedbackExplorerNoSearchResultsGridViewEditor>(server);
					Act(Select(searches, "Query", "export pdf", "dark mode"), new EditResetSearchCountsCommand());
					// The two reset queries drop out of the list, and the rest stay ordered by
					// count, highest first.
					Assert.Equal(new[] { "offline install|4", "licence transfer|2", "proxy port|1" }, Rows(searches, "Query", "SearchCount"));
					// The dialog page name comes first, then the Query and SearchCount fields.
					Assert.Equal(new[] { "SearchPhraseDialogPage", "licence transfer", "2" }, Properties(Select(searches, "Query", "licence transfer"), "Query", "SearchCount"));
				});
		}

		[Fact]
		public void TopicViewModeratesCommentsAndRatingsAndReportsAFailedLiveTopic()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					Ui.Command(Select(topics, "Path", Moderating), new EditPropertiesCommand());
					Ui.Command(Select(topics, "Path", Welcome), new EditPropertiesCommand());
					// unrated is the first topic view found and topic is the active one; the Live
					// Topic message at the end shows the active one is Welcome.
					var unrated = Ui.All<FeedbackExplorerTopicEditor>(Mdi(topics))[0];
					var topic = (FeedbackExplorerTopicEditor)Mdi(topics).ActiveEditor;

					// The tool strip reaches the focused comments grid.
					var comments = Ui.All<FeedbackExplorerTopicCommentsGridViewEditor>(topic).Single();
					// The comments grid loads on its own, so the test waits for its first Document
					// before reading rows.
					Ui.WaitFor(() => comments.Document != null);
					Assert.Equal(new[] { "2|Accepted", "1|Accepted" }, Rows(comments, "CommentID", "Status"));
					Select(comments, "CommentID", "2").GridView.Focus();
					// Focusing the grid lets the topic view's tool strip, passed as owner, route
					// the command to the comments grid; Act confirms and waits for that grid's
					// reload.
					Act(comments, new EditCommentStatusCommand(), CommentStatus.Hidden, true, topic);
					Assert.Equal(new[] { "2|Hidden", "1|Accepted" }, Rows(comments, "CommentID", "Status"));

					// The Rating tab fetches the average on each activation; its grid's menu deletes ratings.
					TabControl tabs = Ui.All<TabControl>(topic)[0];
					tabs.SelectedIndex = 1;
					TextBox average = Ui.Find<TextBox>(topic, "mAverage");
					// 87 is the average of one rating of 100 and two of 80: (100 + 160) / 3 =
					// 86.67, which shows as 87.
					Ui.WaitFor(() => average.Text == "87");
					var ratings = Ui.All<FeedbackExplorerTopicRatingsGridViewEditor>(topic).Single();
					Assert.Equal(new[] { "100|1", "80|2" }, Rows(ratings, "Rating", "RatingCount"));
					Select(ratings, "Rating", "80");
					CommandRouter.UpdateUI(ratings);
					// Comment commands are disabled on the ratings grid, while its context menu
					// offers Delete Ratings for the selected row.
					Assert.False(Ui.Command(ratings, new EditCommentAcceptCommand(), true).Enabled);
					Assert.True(ratings.GridView.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Delete Ratings").Enabled);
					Act(ratings, new EditDeleteTopicRatingsCommand());
					Assert.Equal(new[] { "100|1" }, Rows(ratings, "Rating", "RatingCount"));
					tabs.SelectedIndex = 0;
					tabs.SelectedIndex = 1;
					// Switching tabs away and back fetches the average again, now 100 from the one
					// rating left.
					Ui.WaitFor(() => average.Text == "100");
					Act(topics, new ViewRefreshCommand(), null, false);
					// Refreshing Topics picks up the changed feedback counts; Take(3) checks only
					// the first three rows.
					Assert.Equal(new[] { FirstProject + "|3", Welcome + "|1", Troubleshooting + "|2" }, Rows(topics, "Path", "FeedbackCount").Take(3));
					Ui.All<TabControl>(unrated)[0].SelectedIndex = 1;
					// The other topic view has no ratings, so its Rating tab shows a note instead
					// of a number.
					Ui.WaitFor(() => Ui.Find<TextBox>(unrated, "mAverage").Text == "Not yet rated");

					string message = null;
					Ui.Answer<Dialog>(d => { message = Ui.Find<Label>(d, "mMessage").Text; Ui.Click(d, "mOK"); });
					Ui.Command(topic, new FileOpenLiveTopicCommand());
					// The failure dialog's message must start with the live URL of Welcome on the
					// local test server, on any port, followed by a newline.
					Assert.Matches(@"^Unable to Open Live Topic for: http://localhost:\d+/live/Content/Welcome\.htm\n", message);
				});
		}

		[Fact]
		public void SynonymsViewLoadsEditsAndSavesToTheServerAndToAFile()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					Editor empty = Program.Start().ShowView(typeof(FeedbackExplorerIndexingSynonymEditor));
					// Without an opened project, the synonyms view shows only a note.
					Assert.Equal("(no project loaded)", Ui.All<EmptyEditorNoteControl>(empty).Single().Text);

					var synonyms = View<FeedbackExplorerIndexingSynonymEditor>(server);
					DataGridView grid = Ui.All<DataGridView>(synonyms).Single();
					Assert.Equal("help, assistance, support", grid.Rows[0].Cells[0].Value);
					grid.Rows[0].Cells[0].Value = "help, aid";
					// A new group is typed into the new row, and Enter commits it.
					grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
					grid.BeginEdit(true);
					grid.EditingControl.Text = "sail, canvas";
					// ProcessDataGridViewKey is protected; invoking it with Enter commits the edit
					// and the new row as a real key press would.
					typeof(DataGridView).GetMethod("ProcessDataGridViewKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new KeyEventArgs(Keys.Enter) });
					// FileSave writes to the server, and SaveTo writes a copy to a local file,
					// tagged with the save-to command.
					Ui.Command(synonyms, new FileSaveCommand());
					string copy = Path.GetTempFileName();
					Assert.True(synonyms.SaveTo(new Url(copy) { Tag = new FileSaveToCommand() }));
					Assert.Contains("Words=\"sail, canvas\"", File.ReadAllText(copy));
					File.Delete(copy);

					grid = Ui.All<DataGridView>(View<FeedbackExplorerIndexingSynonymEditor>(server)).Single();
					// A fresh view reloads the groups from the server, so the edited first group
					// and the added last one must both be there; the empty new row is skipped.
					Assert.Equal(new[] { "help, aid", "install, setup, installation", "shortcut, hotkey, key combination", "comment, feedback, remark", "sail, canvas" },
						grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
				});
		}

		[Fact]
		public void DeclinedQuestionsAndUnknownStatusesChangeNothing()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var comments = View<FeedbackExplorerCommentsGridViewEditor>(server);
					string[] before = Rows(comments, "CommentID", "Status");
					Select(comments, "CommentID");	// with no row selected, no status can be set
					Assert.All(new Command[] { new EditCommentAcceptCommand(), new EditCommentNeedsReviewCommand(), new EditCommentHideCommand() },
						c => Assert.False(Ui.Command(comments, c, true).Enabled));
					Select(comments, "CommentID", "1", "3");
					int asked = 0;
					// Each call registers one answer that counts the dialog and cancels it.
					Action no = () => Ui.Answer<Dialog>(d => { asked++; Ui.Click(d, "mCancel"); });
					no();	// the unknown status asks nothing, so the first question below takes this answer
					// An unknown status string runs without asking and is not aborted.
					Assert.False(Ui.Command(comments, new EditCommentStatusCommand(), false, "Spam").Aborted);
					Assert.Equal(0, asked);
					// Each command asks once; the answer registered before the loop serves the
					// first, so a new one is registered only from the second on, and every Cancel
					// must abort.
					foreach (Command c in new Command[] { new EditCommentDiscardCommand(), new EditCommentAcceptCommand(), new EditCommentHideCommand(), new EditCommentStatusCommand() })
					{
						if (asked > 0)
							no();
						Assert.True(Ui.Command(comments, c, false, CommentStatus.Discarded).Aborted);
					}
					Assert.Equal(4, asked);
					Act(comments, new ViewRefreshCommand(), null, false);
					// After four declined questions and a refresh, every status is as it was at
					// the start.
					Assert.Equal(before, Rows(comments, "CommentID", "Status"));
				});
		}

		[Fact]
		public void OlderServersDisableTheResetsAndHideTheStatusFilter()
		{
			using (Server v1 = new Server(1))
			using (Server v2 = new Server(2))
				Ui.Run(() =>
				{
					// Selecting the first row makes a reset enabled wherever the server supports
					// it, so a disabled state can come only from the server version.
					Func<GridViewEditor, Command, CommandContext> update = (view, c) => { view.GridView.Rows[0].Selected = true; return Ui.Command(view, c, true); };
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), v1);
					foreach (CommandContext cc in new[] { update(topics, new EditResetTopicViewsCommand()), update(topics, new EditResetTopicRatingsCommand()),
						update(Program.Show<FeedbackExplorerCshCallsGridViewEditor>(Mdi(topics)), new EditResetCshCallCountsCommand()),
						update(Program.Show<FeedbackExplorerNoSearchResultsGridViewEditor>(Mdi(topics)), new EditResetSearchCountsCommand()) })
					{
						Assert.False(cc.Enabled);
						// Each reset keeps its own tooltip with the not-supported note added.
						Assert.Equal(cc.Command.ToolTipText + " (not supported by current Feedback Server)", cc.ToolTipText);
					}

					topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), v2);
					Assert.True(update(topics, new EditResetTopicViewsCommand()).Enabled);
					var comments = Program.Show<FeedbackExplorerCommentsGridViewEditor>(Mdi(topics));
					// On the second server the resets work, but the comment status filter is
					// hidden, not merely disabled.
					Assert.False(Ui.Command(comments, new EditFilterCommentStatusCommand(), true).Visible);
				});
		}

		// Opens the project in a new main window, then the view from the View menu.
		static T View<T>(Server server) where T : Editor
		{
			FeedbackExplorerMdiEditor mdi = Program.Start();
			Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, server);
			return Program.Show<T>(mdi);
		}

		/// <summary>
		/// The root editor of every view here is the main window, so the cast picks it up for
		/// showing more views.
		/// </summary>
		static FeedbackExplorerMdiEditor Mdi(Editor view) { return (FeedbackExplorerMdiEditor)view.RootEditor; }

		static T Select<T>(T view, string column, params string[] keys) where T : GridViewEditor
		{
			foreach (DataGridViewRow row in view.GridView.Rows)
				row.Selected = keys.Contains(Convert.ToString(row.Cells[column].Value));
			return view;
		}

		// Runs the command as the owner's tool strip does, answers Yes if asked, waits for the reload.
		static void Act(GridViewEditor grid, Command command, object argument = null, bool ask = true, Editor owner = null)
		{
			// The Document is saved before the command runs so that Loaded can tell the reload
			// apart from the old one.
			XmlDocument before = grid.Document;
			if (ask)
				Ui.Confirm(true);
			// owner ?? grid sends the command through the owning editor when one is given, as a
			// topic view's tool strip does for its inner grid.
			Ui.Command(owner ?? grid, command, false, argument);
			Program.Loaded(grid, before);
		}

		static string[] Rows(GridViewEditor view, params string[] columns)
		{
			// Each row becomes one string of the named cells joined with "|"; Convert.ToString
			// turns a null cell into an empty string.
			return view.GridView.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", columns.Select(c => Convert.ToString(r.Cells[c].Value)))).ToArray();
		}

		// The page names and the named fields of the properties dialog, then closed with OK.
		static string[] Properties(GridViewEditor view, params string[] fields)
		{
			string[] shown = null;
			DialogResult closed = DialogResult.None;
			Ui.Answer<PropertiesDialog>(d =>
			{
				// The names of the pages nested in the dialog come first; then each field's
				// controls are found by their sync_attribute_ name, searching nested controls too,
				// and several matches are joined with commas.
				shown = Ui.All<Dialog>(d).Select(p => p.Name).Concat(fields.Select(f => string.Join(",", d.Controls.Find("sync_attribute_" + f, true).Select(c => c.Text)))).ToArray();
				closed = Ui.Escape(d);
			});
			Ui.Command(view, new EditPropertiesCommand());
			// Escape must close the dialog with Cancel, so reading properties changes nothing.
			Assert.Equal(DialogResult.Cancel, closed);
			return shown;
		}
	}
}
