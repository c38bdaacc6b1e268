/*
 * The date filter, the charts, the printing of a chart and the export of a grid view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using Xunit;
using Filter = TELTATRO.FeedbackExplorerMdiEditorApi.MiscSetChartDataFilterCommand.ChartDataFilterType;

namespace FeedbackExplorer.Tests
{
	public class ChartAndFilterTests : IDisposable
	{
		// Each test starts with no stored settings, and leaves none to the others.
		public ChartAndFilterTests()
		{
			Dispose();
		}

		public void Dispose()
		{
			// The false argument stops DeleteSubKeyTree from throwing when the key is already
			// gone, which is the normal case when the previous test cleaned up.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\TorbeTra", false);
		}

		/// <summary>
		/// Copies the grid's rows into an array in their current display order, so the helpers and
		/// assertions below see rows as the grid shows them after any sort.
		/// </summary>
		static DataGridViewRow[] Rows(FeedbackExplorerGridViewEditor view)
		{
			return view.GridView.Rows.Cast<DataGridViewRow>().ToArray();
		}

		static int Views(FeedbackExplorerGridViewEditor view)
		{
			// Sums the ViewCount cell of every row; the unboxing cast needs each cell to hold a
			// boxed int, and an empty grid gives 0.
			return Rows(view).Sum(r => (int)r.Cells["ViewCount"].Value);
		}

		// The views that the sample data records in the range.
		static int SampleViews(DateTime from, DateTime to)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml"));
			// Parses each View element's Date attribute with the invariant culture and keeps it
			// when it lies between from and to, both ends included; passing DateTime.MinValue and
			// DateTime.MaxValue therefore counts every view in the sample file.
			return doc.SelectNodes("//View").Cast<XmlElement>().Where(e => DateTime.Parse(e.GetAttribute("Date"), CultureInfo.InvariantCulture) is DateTime d && d >= from && d <= to)
				.Sum(e => int.Parse(e.GetAttribute("Count")));
		}

		static CommandContext DateFilter(Editor view)
		{
			// Passing true reads the command's state (caption, check mark, enabled, tooltip,
			// value) without running it, as every state query in these tests does; false runs the
			// command.
			return Ui.Command(view, new EditDateFilterCommand(), true);
		}

		[Fact]
		public void DateFilterNarrowsTheNextDownloadShowsOnTheToolbarAndSurvivesARestart()
		{
			// The From date chosen in the dialog; the sample data needs views on both sides of it,
			// or the strictly-less-than assertion below fails.
			DateTime since = new DateTime(2026, 4, 1);
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					// Before any filter is set, the grid must hold every view in the sample data.
					Assert.Equal(SampleViews(DateTime.MinValue, DateTime.MaxValue), Views(topics));

					// The dialog's controls follow its choices (OnUpdateUI) and OK or Cancel close it.
					var seen = new List<string>();
					// Keeping the current Document lets Program.Loaded wait for a different one,
					// because the filter takes effect only on the next download.
					var before = topics.Document;
					// The handler is registered first and answers the dialog when the
					// EditDateFilterCommand call below opens it.
					Ui.Answer<DateFilterDialog>(d =>
					{
						DateTimePicker from = Ui.Find<DateTimePicker>(d, "mFromDateTime");
						// Recorded while the filter is still off; the expected trail at the end
						// needs the range picker disabled here.
						seen.Add("off, range enabled: " + from.Enabled);
						Ui.Find<CheckBox>(d, "mEnabled").Checked = true;
						Ui.Find<RadioButton>(d, "mRange").Checked = true;
						seen.Add("on, range enabled: " + from.Enabled);
						// A click on From's check box ticks it and shows a date at once.
						MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 8, from.Height / 2, 0);
						foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
							typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(from, new object[] { click });
						// The custom format recorded here is the one the picker shows once ticked;
						// the final trail checks it exactly.
						seen.Add("from checked: " + from.Checked + ", " + from.CustomFormat);
						from.Value = since;
						// Ui.Press returns the DialogResult, whose ToString gives "OK" for the
						// trail.
						seen.Add(Ui.Press(d, "mOK").ToString());
					});
					Ui.Command(topics, new EditDateFilterCommand());
					Program.Loaded(topics, before);
					Assert.True(Views(topics) < SampleViews(DateTime.MinValue, DateTime.MaxValue));
					// MaxValue stands for an open upper bound, so the filtered total must equal
					// every sample view from the chosen date onward.
					Assert.Equal(SampleViews(since, DateTime.MaxValue), Views(topics));
					CommandContext cc = DateFilter(topics);
					// The toolbar caption formats the start date with ToShortDateString, so it
					// follows the current culture.
					Assert.Equal("Date Filter: Since " + since.ToShortDateString(), cc.Caption);
					Assert.True(cc.Checked);

					// A new view reads the filter back from the settings.
					var again = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					Assert.Equal(SampleViews(since, DateTime.MaxValue), Views(again));
					Assert.Equal(cc.Caption, DateFilter(again).Caption);

					before = again.Document;
					Ui.Answer<DateFilterDialog>(d =>
					{
						// Choosing the preset option must disable the range pickers and enable the
						// preset list, as the trail records.
						Ui.Find<RadioButton>(d, "mPreset").Checked = true;
						ListBox list = Ui.Find<ListBox>(d, "mPresetList");
						seen.Add("preset, range enabled: " + Ui.Find<DateTimePicker>(d, "mFromDateTime").Enabled + ", list enabled: " + list.Enabled);
						// Single throws unless exactly one list entry has ThisYear as its key.
						list.SelectedItem = list.Items.Cast<DialogItem>().Single(i => DateFilterPreset.ThisYear.Equals(i.Key));
						seen.Add(Ui.Press(d, "mOK").ToString());
					});
					Ui.Command(again, new EditDateFilterCommand());
					Program.Loaded(again, before);
					DateTime? first, last;
					// The expected range comes from the same method the dialog uses, so this
					// checks that the preset reaches the download, while the presets test checks
					// the ranges.
					DateFilterDialogItemList.GetDateTimeRangeFromPreset(DateFilterPreset.ThisYear, out first, out last);
					Assert.Equal(SampleViews(first.Value, last.Value), Views(again));
					Assert.Equal("Date Filter: This Year", DateFilter(again).Caption);

					before = again.Document;
					Ui.Answer<DateFilterDialog>(d =>
					{
						Ui.Find<CheckBox>(d, "mEnabled").Checked = false;
						seen.Add(Ui.Press(d, "mCancel").ToString());
					});
					// Cancel aborts the command, so unticking mEnabled must be thrown away.
					Assert.True(Ui.Command(again, new EditDateFilterCommand()).Aborted);
					DateTime end = DateTime.Now.AddMilliseconds(300);
					// No reload should happen, so there is no new Document to wait for; the test
					// pumps for 300 ms instead, giving a download, if one started, time to replace
					// the Document before the Same check.
					Ui.WaitFor(() => DateTime.Now > end);
					Assert.Same(before, again.Document);
					Assert.Equal("Date Filter: This Year", DateFilter(again).Caption);
					// The full trail of the three dialogs in order: the first dialog's three
					// states and its OK, the preset state and OK, then the final Cancel.
					Assert.Equal(new[] { "off, range enabled: False", "on, range enabled: True", "from checked: True, MMMM dd, yyyy - h:mm:ss tt", "OK", "preset, range enabled: False, list enabled: True", "OK", "Cancel" }, seen);
				});
		}

		[Fact]
		public void DateFilterIsOfferedFromTheServerVersionThatFiltersTheView()
		{
			// The server is built with 2; on it the Topics view offers the date filter but the OS
			// statistics view does not.
			using (Server server = new Server(2))
				Ui.Run(() =>
				{
					var mdi = Program.Start();
					Assert.True(DateFilter(Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, server)).Enabled);
					CommandContext cc = DateFilter(Program.Show<FeedbackExplorerOSStatisticsGridViewEditor>(mdi));
					Assert.False(cc.Enabled);
					// A view that cannot filter disables the command and adds the not-supported
					// note to the command's own tooltip.
					Assert.Equal(new EditDateFilterCommand().ToolTipText + " (not supported by current Feedback Server)", cc.ToolTipText);
				});
		}

		[Fact]
		public void PresetsSpanWholeDaysToTheLastMomentOfTheirLastDay()
		{
			// end is the last tick of today: midnight tomorrow minus one tick, so a range ending
			// there covers all of today.
			DateTime today = DateTime.Today, month = new DateTime(today.Year, today.Month, 1), year = new DateTime(today.Year, 1, 1), end = today.AddDays(1).AddTicks(-1);
			// Two entries per preset, from and to, indexed by the enum's numeric value; 18 entries
			// assume values 0 to 8 in this order, e.g. value 1 reads entries 2 and 3 (today, end),
			// and value 0 expects no range at all.
			var expected = new DateTime?[]
			{
				null, null, today, end, today.AddDays(-1), today.AddTicks(-1), today.AddDays(-6), end, today.AddDays(-29), end,
				month, end, month.AddMonths(-1), month.AddTicks(-1), year, end, year.AddYears(-1), year.AddTicks(-1)
			};
			// Enum.GetValues returns the values sorted by their numeric value, which matches the
			// array's order.
			foreach (DateFilterPreset p in Enum.GetValues(typeof(DateFilterPreset)))
			{
				DateTime? from, to;
				DateFilterDialogItemList.GetDateTimeRangeFromPreset(p, out from, out to);
				// Both sides are formatted into one string with the preset's name and round-trip
				// "o" dates, so a failure names the preset and shows both bounds to the tick; a
				// null bound formats as empty.
				Assert.Equal(string.Format("{0}: {1:o} {2:o}", p, expected[2 * (int)p], expected[2 * (int)p + 1]), string.Format("{0}: {1:o} {2:o}", p, from, to));
			}
		}

		[Fact]
		public void TopicsChartHasAPointPerRowAndFollowsTheChosenTypeAndColumn()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					Chart chart = Ui.All<Chart>(topics)[0];
					// Six points, one per topic row in the sample data, in a single series.
					Assert.Equal(6, chart.Series.Single().Points.Count);
					Assert.Equal(SeriesChartType.Column, chart.Series[0].ChartType);
					Assert.Equal("Topics", chart.Titles[0].Text);

					// Run with false and a chart type as the argument, the command sets the type;
					// queried with true, it reports that type as Value.
					Ui.Command(topics, new MiscSetChartTypeCommand(), false, SeriesChartType.Pie);
					Assert.Equal(SeriesChartType.Pie, chart.Series.Single().ChartType);
					Assert.Equal(SeriesChartType.Pie, Ui.Command(topics, new MiscSetChartTypeCommand(), true).Value);
					var again = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					// The chart type is kept in the settings, so a new window opens with a pie
					// too.
					Assert.Equal(SeriesChartType.Pie, Ui.All<Chart>(again)[0].Series.Single().ChartType);

					Ui.Answer<Dialog>(d =>
					{
						ListBox list = Ui.Find<ListBox>(d, "mColumns");
						// Picks the list entry keyed CommentCount; Single fails unless exactly one
						// entry has that key.
						list.SelectedItem = list.Items.Cast<DialogItem>().Single(i => "CommentCount".Equals(i.Key));
						Ui.Press(d, "mOK");
					});
					Ui.Command(topics, new MiscSelectChartingColumnCommand());
					Series series = chart.Series.Single();
					Assert.Equal("Comment Count", series.Name);
					// The series takes the column's header text as its name and binds its Y values
					// to the column's own name.
					Assert.Equal("CommentCount", series.YValueMembers);
					Assert.Equal(6, series.Points.Count);
				});
		}

		[Fact]
		public void ChartDataFilterChartsTheTopRowsOrTheSelectedOnesAndCancelKeepsIt()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					Chart chart = Ui.All<Chart>(topics)[0];
					Ui.Answer<ChartDataFilterDialog>(d =>
					{
						Ui.Find<NumericUpDown>(d, "mNumItemsControl").Value = 3;
						// TopCustom asks for the count in a dialog; 3 is entered before OK.
						Ui.Click(d, "mOK");
					});
					Ui.Command(topics, new MiscSetChartDataFilterCommand(), false, Filter.TopCustom);
					Assert.Equal(3, chart.Series.Single().Points.Count);
					Assert.Equal("Top 3 Topics", chart.Titles[0].Text);
					// The title and the tooltip both show the count, so a later Cancel can be
					// checked against them.
					Assert.Equal("Custom (Top 3)", Ui.Command(topics, new MiscSetChartDataFilterCommand(), true).ToolTipText);

					Ui.Command(topics, new MiscSetChartDataFilterCommand(), false, Filter.VisibleRows);
					topics.GridView.ClearSelection();
					topics.GridView.Rows[1].Selected = topics.GridView.Rows[4].Selected = true;
					// With VisibleRows, only the selected rows are charted: rows 1 and 4 give two
					// points, and the title loses its Top prefix.
					Assert.Equal(2, chart.Series.Single().Points.Count);
					Assert.Equal("Topics", chart.Titles[0].Text);

					Ui.Answer<ChartDataFilterDialog>(d =>
					{
						Ui.Find<NumericUpDown>(d, "mNumItemsControl").Value = 5;
						Ui.Click(d, "mCancel");
					});
					Ui.Command(topics, new MiscSetChartDataFilterCommand(), false, Filter.TopCustom);
					topics.GridView.Rows[4].Selected = false;
					Assert.Single(chart.Series.Single().Points);
					// Cancelling the count dialog keeps VisibleRows in force, so clearing row 4
					// leaves one point instead of a top five.
					Assert.Equal(Filter.VisibleRows, Ui.Command(topics, new MiscSetChartDataFilterCommand(), true).Value);
				});
		}

		[Fact]
		public void OperatingSystemsPieShowsPercentagesAndTheRowsInTheLegend()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var mdi = Program.Start();
					Program.Open<FeedbackExplorerTopicsGridViewEditor>(mdi, server);
					var os = Program.Show<FeedbackExplorerOSStatisticsGridViewEditor>(mdi);
					Chart chart = Ui.All<Chart>(os)[0];
					Assert.Equal(SeriesChartType.Pie, chart.Series.Single().ChartType);
					// #PERCENT{P1} is the Chart keyword for each point's share of the total, shown
					// as a percentage with one decimal.
					Assert.Equal("#PERCENT{P1}", chart.Series[0].Label);
					Assert.Single(chart.Legends);
					foreach (ListSortDirection order in new[] { ListSortDirection.Descending, ListSortDirection.Ascending })
					{
						os.GridView.Sort(os.GridView.Columns["OperatingSystem"], order);
						// Sorting in both directions shows that the legend entries follow the
						// grid's current row order, not a fixed one.
						Assert.Equal(Rows(os).Select(r => (string)r.Cells["OperatingSystem"].Value), chart.Series.Single().Points.Select(p => p.LegendText));
					}

					// A slice of the selected rows is named after its own row.
					Ui.Command(os, new MiscSetChartDataFilterCommand(), false, Filter.VisibleRows);
					os.GridView.ClearSelection();
					os.GridView.Rows[2].Selected = true;
					// Only row 2 is selected, so the pie has a single slice, named after that
					// row's operating system.
					Assert.Equal(new[] { Rows(os)[2].Cells["OperatingSystem"].Value }, chart.Series.Single().Points.Select(p => p.LegendText));
				});
		}

		[Fact]
		public void PrintPreviewDrawsTheChartIntoTheMargins()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					Bitmap page = null;
					// The area where the chart is expected on the preview image, in its pixels; no
					// inked pixel may fall outside it.
					Rectangle margins = new Rectangle(100, 100, 650, 900);
					DialogResult closed = DialogResult.None;
					// The image is copied while the dialog is still open, then Escape closes it,
					// which must give Cancel.
					Ui.Answer<Dialog>(d => { page = new Bitmap(Ui.Find<PictureBox>(d, "mPage").Image); closed = Ui.Escape(d); });
					Ui.Command(topics, new FilePrintPreviewCommand());
					Assert.Equal(DialogResult.Cancel, closed);

					// Takes every fifth pixel index in row-major order; index i maps to x = i %
					// width and y = i / width, e.g. width 850 and i = 1705 give (5, 2).
					var inked = Enumerable.Range(0, page.Width * page.Height).Where(i => i % 5 == 0)
						.Select(i => new Point(i % page.Width, i / page.Width)).Where(p => page.GetPixel(p.X, p.Y).ToArgb() != Color.White.ToArgb()).ToArray();
					// 650 × 900 / 10 = 58 500 inked samples are needed; with one pixel in five
					// sampled, that is about half of the samples the area can give, so the chart
					// must fill the area, not just appear in it.
					Assert.True(inked.Length > margins.Width * margins.Height / 10);
					// Each sampled non-white pixel must lie inside the margin rectangle.
					Assert.All(inked, p => Assert.True(margins.Contains(p)));
				});
		}

		[Fact]
		public void SaveToWritesTheGridInItsOrderAsTabOrCommaDelimitedText()
		{
			using (Server server = new Server())
				Ui.Run(() =>
				{
					var topics = Program.Open<FeedbackExplorerTopicsGridViewEditor>(Program.Start(), server);
					// Sorting by Path first makes the expected lines follow the grid's display
					// order instead of the order of the download.
					topics.GridView.Sort(topics.GridView.Columns["Path"], ListSortDirection.Ascending);
					string[] columns = { "Path", "ViewCount", "CommentCount", "Rating", "FeedbackCount" };
					foreach (string delimiter in new[] { "\t", "," })
					{
						// A unique temp name per pass; the extension matches the delimiter being
						// tested, .csv for commas and .txt for tabs.
						string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + (delimiter == "," ? ".csv" : ".txt"));
						Ui.Answer<Form>(f =>
						{
							// The save form is found by its layout: its one editable combo box
							// takes the path, and its Save button is clicked.
							f.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
							f.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
						});
						Ui.Command(topics, new FileSaveToCommand());
						// The header line uses the display headers, which differ from the column
						// names (Rating shows as Avg Rating, FeedbackCount as Rating Count),
						// followed by one line per row with each value's Convert.ToString text.
						var expected = new[] { string.Join(delimiter, "Path", "View Count", "Comment Count", "Avg Rating", "Rating Count") }
							.Concat(Rows(topics).Select(r => string.Join(delimiter, columns.Select(c => Convert.ToString(r.Cells[c].Value)))));
						Assert.Equal(expected, File.ReadAllLines(path));
						// Each pass deletes its own file, so nothing is left in the temp folder.
						File.Delete(path);
					}
				});
		}
	}
}
