/*
 * The start of the program and the opening of a project.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.FeedbackExplorer;
using Client.Service.FeedbackExplorer;
using Microsoft.Win32;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using Xunit;

namespace FeedbackExplorer.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainShowsTheTitledWindowWithItsMenusAndRegistersTheProjectType()
		{
			Ui.Run(() =>
			{
				string[] menus = null;
				string title = null;
				// Main runs its own message loop and returns only after its window closes, so a
				// timer started beforehand inspects and closes the window from inside that loop.
				Timer timer = new Timer() { Interval = 200 };
				timer.Tick += delegate
				{
					// Polls every 200 ms until a visible form with a main menu exists.
					Form main = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.MainMenuStrip != null && f.Visible);
					if (main == null)
						return;
					// Disposing the timer stops further ticks once the window is found.
					timer.Dispose();
					title = main.Text;
					// The third menu item is Help; its entries are added after the top-level menu
					// names.
					ToolStripMenuItem help = (ToolStripMenuItem)main.MainMenuStrip.Items[2];
					menus = main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).Concat(help.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text)).ToArray();
					main.Close();
				};
				timer.Start();
				typeof(FeedbackExplorerApplication).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

				Assert.Equal("Fabrikam Feedback Explorer V3", title);
				Assert.Equal(new[] { "&File", "&View", "&Help", "Quick Guide", "Getting Started Guide", "What’s New Guide", "Key Features Guide", "Shortcuts", "", "&About Fabrikam Feedback Explorer V3" }, menus);
				// Main registers the .fbconf extension under the current user's classes, and the
				// key's default value names the ProgID.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.fbconf"))
					Assert.Equal("FeedbackExplorer.Project", key.GetValue(""));
				// Each guide of the Help menu ships in the Resources folder beside the program.
				Assert.All(TELTATRO.AppKit.Application.Shared.HelpGuides, g => Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", g.ToString().Substring("resources:".Length)))));
			});
		}

		[Fact]
		public void OpeningAProjectPublishesItAndFillsTheTopicsViewByViewCount()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);

					// The opened project becomes the shared current file.
					Assert.Same(topics.Project, FeedbackExplorerFile.CurrentFile);
					int[] counts = topics.GridView.Rows.Cast<DataGridViewRow>().Select(r => (int)r.Cells["ViewCount"].Value).ToArray();
					Assert.Equal(6, counts.Length);
					// Rows come back sorted by view count, highest first.
					Assert.Equal(counts.OrderByDescending(c => c), counts);
				});
		}
	
		[Fact]
		public void TheShownViewFollowsTheProjectChosenInTheFileBarWhenIdle()
		{
			using (Server first = new Server())
			using (Server second = new Server())
				Ui.Run(() =>
				{
					var mdi = Program.Start();
					var firstProject = Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, first).Project;
					Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, second);
					var comments = Program.Show<FeedbackExplorerCommentsGridViewEditor>(mdi);
					Assert.NotSame(firstProject, comments.Project);

					ToolStripComboBox fileBar = mdi.Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripComboBox>().Single();
					// Only the first six characters are compared, since the rest of each name
					// differs.
					Assert.Equal(new[] { "fbtest", "fbtest" }, fileBar.Items.Cast<object>().Select(i => i.ToString().Substring(0, 6)));
					fileBar.SelectedIndex = 0;
					var before = comments.Document;
					Ui.Idle();
					// Choosing the first project and letting the program go idle switches the
					// shown view to that project, which reloads its Document.
					Program.Loaded(comments, before);

					Assert.Same(firstProject, FeedbackExplorerFile.CurrentFile);
					Assert.Same(firstProject, comments.Project);
				});
		}
	}
}
