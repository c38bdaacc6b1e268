/*
 * The feedback views, each filled from the server stand-in through its own editor class, and closed
 * with File > Close.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Client.Service.FeedbackExplorer;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using TELTATRO.FeedbackExplorerTopicEditorKit;
using Xunit;

namespace FeedbackExplorer.Tests
{
	public class ViewTests
	{
		/// <summary>
		/// The theory runs once per row: the view to show, and a column that must hold at least one
		/// non-empty cell once that view has loaded.
		/// </summary>
		[Theory]
		[InlineData(typeof(FeedbackExplorerCommentsGridViewEditor), "CommentID")]
		[InlineData(typeof(FeedbackExplorerCshCallsGridViewEditor), "CshCallCount")]
		[InlineData(typeof(FeedbackExplorerNoSearchResultsGridViewEditor), "SearchCount")]
		[InlineData(typeof(FeedbackExplorerOSStatisticsGridViewEditor), "ViewCount")]
		[InlineData(typeof(FeedbackExplorerBrowserStatisticsGridViewEditor), "ViewCount")]
		[InlineData(typeof(FeedbackExplorerIndexingSynonymEditor), "Words")]
		public void EachViewFillsFromTheServerForTheCurrentProject(Type viewType, string column)
		{
			// The server is disposed only after Ui.Run returns, when the body and the form cleanup
			// have finished on the UI thread.
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var mdi = Program.Start();
					// The project is opened first; Open waits until the Topics view has its
					// document, and only then is the other view shown.
					Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, server);
					Editor view = mdi.ShowView(viewType);
					Program.Loaded(view);

					// The first grid in tree order below the view is taken, and the named column
					// is looked up in it.
					DataGridView grid = Ui.All<DataGridView>(view)[0];
					// The new-row placeholder is skipped because its cells hold no data.
					Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => !r.IsNewRow && !string.IsNullOrEmpty(Convert.ToString(r.Cells[column].Value)));
				});
		}

		[Fact]
		public void FileCloseWithTheFocusInAViewClosesItsTabAndShowsTheTabThatTakesItsPlace()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var mdi = Program.Start();
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, server);
					// close focuses a control inside the view, runs File > Close through the
					// command router, then checks that the view is disposed and that the expected
					// editor is active and visible.
					Action<Editor, Control, Editor> close = (view, focus, next) =>
					{
						focus.Focus();
						Ui.Command(mdi, new FileCloseCommand());
						Assert.True(view.IsDisposed);
						Assert.Same(next, mdi.ActiveEditor);
						Assert.True(next.Visible);
					};
					// The rightmost tab, then one with a tab after it.
					var comments = Program.Show<FeedbackExplorerCommentsGridViewEditor>(mdi);
					// Comments is the rightmost tab here, so Topics, the tab before it, takes its
					// place.
					close(comments, comments.GridView, topics);
					comments = Program.Show<FeedbackExplorerCommentsGridViewEditor>(mdi);
					var calls = Program.Show<FeedbackExplorerCshCallsGridViewEditor>(mdi);
					// Comments is made active again while Calls stands after it, so closing it
					// should bring up Calls.
					mdi.ShowView(typeof(FeedbackExplorerCommentsGridViewEditor));
					close(comments, comments.GridView, calls);

					// A Topic View closes whole from its Comments tab.
					topics.GridView.ClearSelection();
					// Only the first row is selected, so Edit Properties opens that topic.
					topics.GridView.Rows[0].Selected = true;
					Ui.Command(topics, new EditPropertiesCommand());
					var topic = mdi.ActiveEditor;
					// Single fails if the topic view holds no comments grid, or more than one.
					var topicComments = Ui.All<FeedbackExplorerTopicCommentsGridViewEditor>(topic).Single();
					Program.Loaded(topicComments);
					// The focus is in the nested comments grid, yet the whole topic view must be
					// disposed, leaving Calls active.
					close(topic, topicComments.GridView, calls);
				});
		}

		[Fact]
		public void AnOlderServersSingleRatingsAreGroupedByValueInTheTopicView()
		{
			using (Server server = new Server(2))
				Ui.Run(() =>
				{
					var mdi = Program.Start();
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, server);
					DataGridViewRow welcome = topics.GridView.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Path"].Value == "Content/Welcome.htm");
					topics.GridView.ClearSelection();
					welcome.Selected = true;
					Ui.Command(topics, new EditPropertiesCommand());
					var ratings = ((FeedbackDialogPage)((FeedbackExplorerTopicEditor)mdi.ActiveEditor).PropertiesDialog.FindPage("Feedback")).RatingGridView;
					Program.Loaded(ratings);

					// Maps each rating value to its count; ToDictionary throws on a repeated
					// rating, so ungrouped rows fail here. Example: single ratings 80, 80 and 100
					// grouped give 80 → 2 and 100 → 1.
					var counts = ratings.GridView.Rows.Cast<DataGridViewRow>().ToDictionary(r => (int)r.Cells["Rating"].Value, r => Convert.ToInt32(r.Cells["RatingCount"].Value));
					Assert.Equal(2, counts.Count);
					Assert.Equal(2, counts[80]);
					Assert.Equal(1, counts[100]);
				});
		}
	
		[Fact]
		public void ALiveViewPageAddedToATopicViewPointsItsBrowserAtTheTopicsLivePage()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					// The topic view is built by hand, outside the main window, from a project
					// loaded directly and handed over in the Url's Tag.
					FeedbackExplorerFile project = new FeedbackExplorerFile();
					project.Load(new Url(server.ProjectPath));
					Url url = new Url("Content/Welcome.htm") { OpenAs = "lhtopic", Tag = project };
					FeedbackExplorerTopicEditor topicView = (FeedbackExplorerTopicEditor)FeedbackExplorerTopicEditor.CreateEditor(url);
					Form form = new Form();
					form.Controls.Add(topicView);
					form.Show();
					topicView.Init();
					// The page is added before Open, so the assert checks what opening the topic
					// does to a page already present.
					topicView.PropertiesDialog.AddPage(new LiveViewDialogPage(), "Live View");
					topicView.Open(url);

					CustomWebBrowser browser = (CustomWebBrowser)topicView.PropertiesDialog.FindPage("Live View").Controls["mWebBrowser"];
					Assert.Equal(new Uri("http://localhost:" + new Uri(project.CreateServiceUrl().ToString()).Port + "/live/Content/Welcome.htm"), browser.Url);
				});
		}
	}
}
