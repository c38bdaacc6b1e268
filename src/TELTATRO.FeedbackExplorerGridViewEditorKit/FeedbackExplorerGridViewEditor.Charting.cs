/*
 * Adds the chart, the feedback moderation commands and text export to the grid editor. When the
 * editor charts, Init splits the body into a chart above the grid and restores the chart type and
 * data filter from the registry. Grid sorting, selection changes under the VisibleRows filter,
 * LoadData and the chart commands all lead to RefreshChart. RefreshChart rebuilds the series from
 * the grid's graph columns over a DataTable extracted from the grid. OnCommand routes each command
 * to a handler: in update mode the handler only sets enabled state, caption, value or items, and
 * otherwise it runs the action. Status and delete actions send selected row ids to the feedback
 * server under a progress dialog, then call BeginLoadProject.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.GridViewEditorKit;
using TELTATRO.XmlKit;
using TELTATRO.LiveHelpCommonKit;
using Client.Service.FeedbackExplorer;
using TELTATRO.FeedbackExplorerMdiEditorApi;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	/// <summary>
	/// A grid view editor for FeedbackExplorer.
	/// </summary>
	public abstract partial class FeedbackExplorerGridViewEditor : GridViewEditor, IUIUpdateConsumer
	{
		#region Properties

		/// <summary>
		/// Gets the chart.
		/// </summary>
		private Chart Chart { get; set; }

		/// <summary>
		/// Gets the chart type.
		/// </summary>
		private SeriesChartType ChartType { get; set; }

		/// <summary>
		/// Gets the chart filter type.
		/// </summary>
		private MiscSetChartDataFilterCommand.ChartDataFilterType ChartDataFilter { get; set; }

		/// <summary>
		/// Gets or sets the chart custom filter value.
		/// </summary>
		private int ChartDataFilterCustomValue { get; set; }

		/// <summary>
		/// Gets the default chart data filter.
		/// </summary>
		protected virtual MiscSetChartDataFilterCommand.ChartDataFilterType ChartDefaultDataFilter { get { return MiscSetChartDataFilterCommand.ChartDataFilterType.Full; } }

		/// <summary>
		/// Gets the default chart type.
		/// </summary>
		protected virtual SeriesChartType ChartDefaultType { get { return SeriesChartType.Column; } }

		/// <summary>
		/// Gets the chart axis X title.
		/// </summary>
		protected abstract string ChartAxisXTitle { get; }

		/// <summary>
		/// Gets the chart axis X value column.
		/// </summary>
		protected abstract string ChartAxisXValueColumn { get; }

		/// <summary>
		/// Gets the chart axis X interval.
		/// </summary>
		protected virtual double? ChartAxisXInterval { get { return null ; } }

		/// <summary>
		/// Gets the chart axis X minimum.
		/// </summary>
		protected virtual double? ChartAxisXMinimum { get { return null; } }

		/// <summary>
		/// Gets the chart axis X maximum.
		/// </summary>
		protected virtual double? ChartAxisXMaximum { get { return null; } }

		/// <summary>
		/// Gets the lowest server version that supports the date filter.
		/// </summary>
		protected virtual int DateFilterServerVersion { get { return 3; } }

		#endregion //Properties

		#region Methods

		#region Charting

		/// <summary>
		/// Initializes the editor and, when charting is supported, places a chart above the grid.
		/// </summary>
		public override void Init()
		{
			// Base initialization runs before the chart layout below, which adds to EditorBody and
			// may move GridView.
			base.Init();

			if (CanSendToCharting)
			{
				// Index 0 puts the split at the front of the z-order, so as a Fill-docked control
				// it takes whatever space the body's other docked controls leave.
				SplitContainer split = new SplitContainer();
				split.Orientation = Orientation.Horizontal;
				split.Dock = DockStyle.Fill;
				EditorBody.Controls.Add(split);
				EditorBody.Controls.SetChildIndex(split, 0);

				Control gridParent = split.Panel2;
				// The grid moves into the lower panel only when panes are not in use. The chart
				// always goes into the upper panel.
				if (!CanUsePanes)
					gridParent.Controls.Add(GridView);

				Chart = new Chart();
				Chart.Dock = DockStyle.Fill;
				Chart.BackColor = Color.LightSteelBlue;
				Chart.BackSecondaryColor = Color.White;
				Chart.BackGradientStyle = GradientStyle.TopBottom;
				split.Panel1.Controls.Add(Chart);

				ChartArea area = new ChartArea();
				area.AxisX.Title = ChartAxisXTitle;
				area.AxisX.TitleFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 14f, FontStyle.Bold);
				area.AxisY.TitleFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 14f, FontStyle.Bold);
				area.Name = "chart";

				// Each axis limit is applied only when a derived editor supplies one. Otherwise
				// the chart keeps scaling that axis itself.
				if (ChartAxisXInterval.HasValue)
					area.AxisX.Interval = ChartAxisXInterval.Value;
				if (ChartAxisXMinimum.HasValue)
					area.AxisX.Minimum = ChartAxisXMinimum.Value;
				if (ChartAxisXMaximum.HasValue)
					area.AxisX.Maximum = ChartAxisXMaximum.Value;

				Chart.ChartAreas.Add(area);

				// Title index 0 is the chart title that RefreshChart rewrites on every refresh,
				// and index 1 is the bottom-right footer. RefreshChart relies on this order.
				Chart.Titles.Add(ComputeChartTitle());
				Chart.Titles[0].Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 18f, FontStyle.Bold);
				Chart.Titles[0].TextStyle = TextStyle.Shadow;

				Chart.Titles.Add("powered by TorbeTra Software");
				Chart.Titles[1].Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 10f, FontStyle.Bold);
				Chart.Titles[1].Alignment = ContentAlignment.BottomRight;
				Chart.Titles[1].Docking = Docking.Bottom;

				// Only charting editors subscribe, so these handlers never run without a Chart.
				GridView.Sorted += GridView_Sorted;
				GridView.SelectionChanged += GridView_SelectionChanged;

				// The settings are stored by name. A missing key falls back to the derived
				// editor's default type and filter, and the custom top count falls back to 10.
				ChartType = Registry.GetEnumValue<SeriesChartType>("ChartType", ChartDefaultType);
				ChartDataFilter = Registry.GetEnumValue<MiscSetChartDataFilterCommand.ChartDataFilterType>("ChartDataFilter", ChartDefaultDataFilter);
				ChartDataFilterCustomValue = Registry.GetInt("ChartDataFilterCustomValue", 10);
			}
		}

		/// <summary>
		/// Handles the Sorted event of the GridView control.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void GridView_Sorted(object sender, EventArgs e)
		{
			// Sorting reorders the rows the chart reads, including the row-by-row pie legend text,
			// so the chart is rebuilt.
			RefreshChart();
		}

		/// <summary>
		/// Handles the SelectionChanged event of the GridView control.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void GridView_SelectionChanged(object sender, EventArgs e)
		{
			// The chart is rebuilt on a selection change only under the VisibleRows filter. Other
			// filters ignore selection.
			if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.VisibleRows)
				RefreshChart();
		}

		/// <summary>
		/// Handles the post init capabilities.
		/// </summary>
		protected override void PostInitCapabilities()
		{
			base.PostInitCapabilities();

			// Data comes from the server, so the editor cannot open files or save in place. Save
			// To stays enabled for the text export in SaveToMemory.
			CanOpenFiles = false;
			CanReload = true;
			CanSaveAs = false;
			CanSaveTo = true;
			CanSave = false;

			// Printing draws the chart in OnPrintPage, so only charting editors offer print, page
			// setup and preview.
			CanPrint = CanSendToCharting;
			CanPrintPageSetup = CanSendToCharting;
			CanPrintPreview = CanSendToCharting;
		}

		/// <summary>
		/// Refreshs the chart.
		/// </summary>
		private void RefreshChart()
		{
			// This early return is what lets LoadData and the sort handler call RefreshChart in
			// editors that have no Chart.
			if (!CanSendToCharting)
				return;
			// The note is chosen before the rebuild. "No rows" takes priority over "no graph
			// columns", and when both exist any shown note is stopped. The series rebuild below
			// runs in every case.
			if (GridView.Rows.Count == 0)
				LoadEmptyChartNote("(no data to chart)");
			else
			{
				if (GridView.GraphColumns.Count == 0)
					LoadEmptyChartNote("(no columns are selected to chart)");
				else
					ResetEmptyChartNote();
			}

			// Old series are disposed and removed so each refresh starts from an empty series
			// collection.
			foreach (Series s in Chart.Series)
				s.Dispose();
			Chart.Series.Clear();

			// DataSource is only ever assigned a DataTable extracted from the grid in this method,
			// which makes the cast hold. The old table is disposed before being replaced.
			if (Chart.DataSource != null)
				((DataTable)Chart.DataSource).Dispose();



			// load the data source
			if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Full)
				Chart.DataSource = GridView.ExtractDataTable(false);
			else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.VisibleRows)
				Chart.DataSource = GridView.ExtractDataTable(true);
			else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Top10)
				Chart.DataSource = GridView.ExtractDataTable(10);
			else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Top25)
				Chart.DataSource = GridView.ExtractDataTable(25);
			else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Top50)
				Chart.DataSource = GridView.ExtractDataTable(50);
			else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.TopCustom)
				Chart.DataSource = GridView.ExtractDataTable(ChartDataFilterCustomValue);

			// The title is recomputed because the data filter may have changed since the last
			// refresh. For example, TopCustom with a value of 15 gives "Top 15 " followed by
			// TypeLabel.
			Chart.Titles[0].Text = ComputeChartTitle();

			// configure the data binding

			foreach (string s in GridView.GraphColumns)
			{
				// Each graph column becomes one series named after its header. The series takes X
				// from the editor's fixed X value column and Y from the graph column's name, so
				// both names must be columns of the extracted DataTable.
				Series series = new Series();
				series.Name = GridView.Columns[s].HeaderText;
				series.XValueMember = ChartAxisXValueColumn;
				series.YValueMembers = s;
				series.Font = new Font(series.Font, FontStyle.Bold);

				series.SetCustomProperty("DrawingStyle", "Cylinder");
				Chart.Series.Add(series);
			}

			// The type is applied after all series exist, because SetChartType only updates series
			// already in the collection.
			SetChartType();

			// Binding fills the series points from DataSource. The pie labels and legend text set
			// below need those points, so they must come after this call.
			Chart.DataBind();

			// Legend

			foreach (Legend l in Chart.Legends)
				l.Dispose();
			// Legends are cleared and rebuilt on every refresh, so switching away from pie or
			// multi-series charts removes the old legend.
			Chart.Legends.Clear();

			// A legend appears for pies or when there are several series, and the Y axis title is
			// then cleared. With one series on a non-pie chart, the Y title shows that series'
			// name. With no series, the Y title keeps its previous text.
			if (ChartType == SeriesChartType.Pie || Chart.Series.Count > 1)
			{
				Legend legend = new Legend();
				legend.ShadowOffset = 3;
				Chart.Legends.Add(legend);

				Chart.ChartAreas[0].AxisY.Title = "";

				if (ChartType == SeriesChartType.Pie)
				{
					// For a pie chart the legend should be the topic title and
					// the value column should be a percentage of the whole

					foreach (Series series in Chart.Series)
					{
						// A column whose Tag is the string "percent" shows each slice as a
						// percentage with one decimal. Any other column shows the raw value on the
						// slice.
						if ((string)GridView.Columns[series.YValueMembers].Tag == "percent")
							series.Label = "#PERCENT{P1}";
						else
							series.IsValueShownAsLabel = true;

						// Point i takes its legend text from the X value of the data source row it
						// was bound from, which under the selected-rows filter is not grid row i.
						for (int i = 0; i < series.Points.Count; i++)
							series.Points[i].LegendText = ((DataTable)Chart.DataSource).Rows[i][ChartAxisXValueColumn].ToString();
					}
				}
			}
			else if (Chart.Series.Count == 1)
				Chart.ChartAreas[0].AxisY.Title = Chart.Series[0].Name;

		}
		/// <summary>
		/// Computes the chart title.
		/// </summary>
		/// <returns>The computed title.</returns>
		private string ComputeChartTitle()
		{
			// Builds the title by putting an optional filter prefix in front of TypeLabel.
			StringBuilder sb = new StringBuilder();

			// Full and VisibleRows add no prefix. Top10, Top25 and Top50 use the filter's UI text
			// plus a space. TopCustom formats its count, so a value of 15 gives "Top 15 ".
			if (ChartDataFilter != MiscSetChartDataFilterCommand.ChartDataFilterType.Full &&
				ChartDataFilter != MiscSetChartDataFilterCommand.ChartDataFilterType.VisibleRows)
			{
				if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Top10)
					sb.Append(MiscSetChartDataFilterCommand.GetUIForFilterType(MiscSetChartDataFilterCommand.ChartDataFilterType.Top10) + " ");
				else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Top25)
					sb.Append(MiscSetChartDataFilterCommand.GetUIForFilterType(MiscSetChartDataFilterCommand.ChartDataFilterType.Top25) + " ");
				else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.Top50)
					sb.Append(MiscSetChartDataFilterCommand.GetUIForFilterType(MiscSetChartDataFilterCommand.ChartDataFilterType.Top50) + " ");
				else if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.TopCustom)
					sb.Append(string.Format("Top {0} ", ChartDataFilterCustomValue));
			}

			sb.Append(TypeLabel);

			return sb.ToString();
		}

		/// <summary>
		/// Sets the type of the chart.
		/// </summary>
		private void SetChartType()
		{
			// Every existing series gets the same type, so a chart never mixes types.
			foreach (Series series in Chart.Series)
				series.ChartType = ChartType;

			// Pies get a fully transparent plot area drawn in 3D. Other types get a
			// half-transparent light grey area drawn flat, which also undoes the pie settings when
			// switching back.
			if (ChartType == SeriesChartType.Pie)
			{
				Chart.ChartAreas[0].BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
				Chart.ChartAreas[0].Area3DStyle.Enable3D = true;
			}
			else
			{
				Chart.ChartAreas[0].BackColor = System.Drawing.Color.FromArgb(128, 245, 245, 245);
				Chart.ChartAreas[0].Area3DStyle.Enable3D = false;
			}
		}

		/// <summary>
		/// Processes the ViewRefresh command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnViewRefreshCommand(CommandContext cc)
		{
			// In update mode the command is only enabled while a project is set. Running it
			// reloads through BeginLoadProject.
			if (cc.InUpdate)
			{
				cc.Enabled = (Project != null);
				return true;
			}

			BeginLoadProject();
			return true;
		}

		/// <summary>
		/// Processes the MiscSelectChartingColumn command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnMiscSelectChartingColumnCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}

			// The dialog receives the grid itself and the X value column as its reserved column.
			// RefreshChart then reads the resulting GridView.GraphColumns.
			using (IManageChartingColumnsDialog dlg = RootEditor.LoadChartingController().CreateColumnsDialog())
			{
				dlg.SingleSelectChartColumn = true;
				dlg.SourceDataGridView = GridView;
				dlg.ReservedColumn = ChartAxisXValueColumn;
				DialogResult dr = dlg.Run(this);
				// Cancelling leaves the chart as it was, without a rebuild.
				if (dr == DialogResult.Cancel)
					return true;
			}

			RefreshChart();

			return true;
		}

		/// <summary>
		/// Handles the EditChart command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnMiscSetChartTypeCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Chart type is only offered once data is loaded in a charting editor whose root
				// editor supports charting.
				cc.Enabled = CanSendToCharting && Document != null && RootEditor.SupportsCharting;
				if (cc.LoadNewItems)
				{
					// The list of offered types is built only when the command asks for new items.
					// Each enum value is paired with a caption made from its name.
					List<SeriesChartType> types = new List<SeriesChartType>(15);
					types.Add(SeriesChartType.Area);
					types.Add(SeriesChartType.Bar);
					types.Add(SeriesChartType.BoxPlot);
					types.Add(SeriesChartType.Bubble);
					types.Add(SeriesChartType.Column);
					types.Add(SeriesChartType.Doughnut);
					types.Add(SeriesChartType.Line);
					types.Add(SeriesChartType.Pie);
					types.Add(SeriesChartType.Point);
					types.Add(SeriesChartType.Spline);
					types.Add(SeriesChartType.SplineArea);
					types.Add(SeriesChartType.StackedArea);
					types.Add(SeriesChartType.StackedBar);
					types.Add(SeriesChartType.StackedColumn);
					types.Add(SeriesChartType.StepLine);
					DialogItemList items = new DialogItemList();
					foreach (SeriesChartType type in types)
						items.Add(type, StringHelpers.CamelToCaptilizedUIString(type.ToString()));
					cc.Items = items;
				}
				// The displayed value is the stored registry type, falling back to the current
				// ChartType when none is stored.
				cc.Value = Registry.GetEnumValue<SeriesChartType>("ChartType", ChartType);
				return true;
			}

			// The chosen type is persisted by name, which is the form Init reads back with
			// GetEnumValue.
			ChartType = (SeriesChartType)cc.Argument;
			Registry.Set("ChartType", ChartType.ToString());
			RefreshChart();
			return true;
		}

		/// <summary>
		/// Handles the EditChartFilter command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnMiscSetChartDataFilterCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enabled under the same conditions as the chart type command.
				cc.Enabled = CanSendToCharting && Document != null && RootEditor.SupportsCharting;
				if (cc.LoadNewItems)
					cc.Items = MiscSetChartDataFilterCommand.GetFilterDialogItems();
				cc.Value = Registry.GetEnumValue<MiscSetChartDataFilterCommand.ChartDataFilterType>("ChartDataFilter", ChartDataFilter);

				// For TopCustom the tooltip shows the current count, for example "Custom (Top
				// 15)". Other filters use the command's normal tooltip.
				if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.TopCustom)
					cc.ToolTipText = string.Format("Custom (Top {0})", ChartDataFilterCustomValue);
				else
					cc.ToolTipText = cc.Command.ToolTipText;

				return true;
			}

			// The previous filter is kept so that cancelling the custom count dialog restores it
			// without saving or redrawing.
			MiscSetChartDataFilterCommand.ChartDataFilterType prevFilter = ChartDataFilter;
			ChartDataFilter = (MiscSetChartDataFilterCommand.ChartDataFilterType)cc.Argument;

			if (ChartDataFilter == MiscSetChartDataFilterCommand.ChartDataFilterType.TopCustom)
			{
				using (ChartDataFilterDialog dlg = new ChartDataFilterDialog())
				{
					dlg.NumItems = ChartDataFilterCustomValue;
					DialogResult dr = dlg.Run(this);
					if (dr == DialogResult.OK)
						ChartDataFilterCustomValue = dlg.NumItems;
					else
					{
						ChartDataFilter = prevFilter;
						return true;
					}
				}
			}

			// Both values are saved on every change, so the custom count survives while another
			// filter is active.
			Registry.Set("ChartDataFilter", ChartDataFilter.ToString());
			Registry.Set("ChartDataFilterCustomValue", ChartDataFilterCustomValue);

			RefreshChart();
			return true;
		}

		/// <summary>
		/// Processes the EditCommentDiscard command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnEditCommentDiscardCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Only the comment-listing editors enable discard, and only with at least one
				// selected row.
				cc.Enabled = ((this is FeedbackExplorerTopicCommentsGridViewEditor || this is FeedbackExplorerCommentsGridViewEditor) &&
					GridView.SelectedRows.Count > 0);
				return true;
			}

			UA.Format(S.Get(100, "Are you sure you want to permanently discard the selected comments?"));
			if (!UA.ConfirmYesNo())
			{
				cc.Aborted = true;
				return true;
			}

			// Ids are read as strings from each selected row's CommentID cell. The worker and
			// progress dialog are disposed once the dialog returns. BeginLoadProject then reloads
			// so the grid reflects the server's new state.
			List<string> commentIDs = new List<string>();
			foreach (DataGridViewRow row in GridView.SelectedRows)
				commentIDs.Add(row.Cells["CommentID"].Value.ToString());

			using (SetCommentStatusCustomBackgroundWorker w = new SetCommentStatusCustomBackgroundWorker(ExecContext,
				mProject.CreateServiceUrlSecure(), mProject.LiveHelpKey, commentIDs, CommentStatus.Discarded))
			using (ThreadProgressDialog dlg = new ThreadProgressDialog())
			{
				dlg.InitLocalizedStrings();
				dlg.Text = S.Get(101, "Communicating with the Feedback Server...");
				dlg.BackgroundWorker = w;
				dlg.Run(this);
			}

			BeginLoadProject();

			return true;
		}

		/// <summary>
		/// Processes the EditDeleteTopicRatings command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnEditDeleteTopicRatingsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Only the ratings editor enables this, and only with a selection. A known server
				// version below 2 disables it and adds a note to the tooltip.
				cc.Enabled = this is FeedbackExplorerTopicRatingsGridViewEditor && GridView.SelectedRows.Count > 0;
				if (FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < 2)
				{
					cc.Enabled = false;
					cc.ToolTipText = cc.Command.ToolTipText + " " + S.Get(122, "(not supported by current Feedback Server)");
				}

				return true;
			}

			if (!UA.ConfirmYesNo(S.Get(123, "Are you sure you want to permanently delete the selected topic ratings?")))
			{
				cc.Aborted = true;
				return true;
			}

			// Each selected row stands for the ratings of one value, so the rating values are
			// unboxed from the Rating cell and sent with the topic and the shown date range.
			List<int> ids = new List<int>();
			foreach (DataGridViewRow row in GridView.SelectedRows)
				ids.Add((int)row.Cells["Rating"].Value);

			using (DeleteTopicRatingsCustomBackgroundWorker w = new DeleteTopicRatingsCustomBackgroundWorker(ExecContext,
				mProject.CreateServiceUrlSecure(), mProject.LiveHelpKey, mTopic ?? mAutoTopic, ids, mFromDateTimeFilter, mToDateTimeFilter))
			using (ThreadProgressDialog dlg = new ThreadProgressDialog())
			{
				dlg.InitLocalizedStrings();
				dlg.Text = S.Get(124, "Communicating with the Feedback Server...");
				dlg.BackgroundWorker = w;
				dlg.Run(this);
			}

			BeginLoadProject();

			return true;
		}

		/// <summary>
		/// Processes the EditDateFilter command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		private bool OnEditDateFilterCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// The caption summarizes the active filter. A Custom filter with both saved dates
				// shows "from - to". With only the end date it shows "Through", with only the
				// start date "Since", and with neither, or with the filter off, "(None)". A preset
				// shows its UI text.
				cc.Enabled = (mProject != null);
				string dateName = null;

				if (mFilterEnabled)
				{
					if (mDateFilterPreset == DateFilterPreset.Custom)
					{
						if (mFromDateTimeFilterSaved.HasValue && mToDateTimeFilterSaved.HasValue)
							dateName = string.Format("{0} - {1}", mFromDateTimeFilterSaved.Value.ToShortDateString(), mToDateTimeFilterSaved.Value.ToShortDateString());
						else if (!mFromDateTimeFilterSaved.HasValue && mToDateTimeFilterSaved.HasValue)
							dateName = "Through " + mToDateTimeFilterSaved.Value.ToShortDateString();
						else if (mFromDateTimeFilterSaved.HasValue && !mToDateTimeFilterSaved.HasValue)
							dateName = "Since " + mFromDateTimeFilterSaved.Value.ToShortDateString();
						else
							dateName = "(None)";
					}
					else
						dateName = DateFilterDialogItemList.GetUIFromPreset(mDateFilterPreset);
				}
				else
					dateName = "(None)";

				cc.Caption = string.Format("Date Filter: {0}", dateName);

				// When the current server's version is below DateFilterServerVersion (3 unless
				// overridden), the command is disabled and the tooltip says why.
				if (FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < DateFilterServerVersion)
				{
					cc.Enabled = false;
					cc.ToolTipText = cc.Command.ToolTipText + " " + S.Get(105, "(not supported by current Feedback Server)");
				}

				// The button shows as checked while the filter is enabled.
				cc.Checked = mFilterEnabled;

				return true;
			}

			using (DateFilterDialog dlg = new DateFilterDialog())
			{
				// The dialog starts from the saved settings, not from the effective range computed
				// by BeginLoadProject.
				dlg.FilterEnabled = mFilterEnabled;
				dlg.InitialDateFilterPreset = mDateFilterPreset;
				dlg.InitialFromDateTime = mFromDateTimeFilterSaved;
				dlg.InitialToDateTime = mToDateTimeFilterSaved;

				DialogResult dr = dlg.Run(this);
				if (dr == DialogResult.Cancel)
				{
					cc.Aborted = true;
					return true;
				}

				// The saved custom dates are replaced even when a preset is chosen.
				// BeginLoadProject only uses them when the preset is Custom.
				mFilterEnabled = dlg.FilterEnabled;
				mDateFilterPreset = dlg.DateFilterPreset;
				mFromDateTimeFilterSaved = dlg.FromDateTime;
				mToDateTimeFilterSaved = dlg.ToDateTime;

				// The settings are persisted under the same keys LoadSettings reads, so the filter
				// survives a restart.
				Registry.Set("Filter/FilterEnabled", mFilterEnabled.ToString());
				Registry.Set("Filter/DateFilterPreset", mDateFilterPreset.ToString());
				Registry.Set("Filter/FromDateTimeFilter", mFromDateTimeFilterSaved.ToString());
				Registry.Set("Filter/ToDateTimeFilter", mToDateTimeFilterSaved.ToString());
			}

			// Reloading applies the new range immediately.
			BeginLoadProject();

			return true;
		}

		/// <summary>
		/// Called when [print page].
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		protected override void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			// Only the chart is printed, scaled into the page's margin bounds on a single page.
			Chart.Printing.PrintPaint(e.Graphics, e.MarginBounds);
		}

		#endregion //Charting

		#region Command

		/// <summary>
		/// Processes the EditCommentNeedsReview command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnEditCommentNeedsReviewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Accept, hide and needs-review are enabled as the status command is: in the
				// comment-listing editors with at least one selected row. Their action sets the
				// target status as the argument and delegates to OnEditCommentStatusCommand, which
				// confirms and sends it.
				cc.Enabled = ((this is FeedbackExplorerTopicCommentsGridViewEditor || this is FeedbackExplorerCommentsGridViewEditor) &&
					GridView.SelectedRows.Count > 0);
				return true;
			}

			cc.Argument = CommentStatus.NeedsReview;
			return OnEditCommentStatusCommand(cc);
		}

		/// <summary>
		/// Processes the EditCommentHide command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnEditCommentHideCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = ((this is FeedbackExplorerTopicCommentsGridViewEditor || this is FeedbackExplorerCommentsGridViewEditor) &&
					GridView.SelectedRows.Count > 0);
				return true;
			}

			cc.Argument = CommentStatus.Hidden;
			return OnEditCommentStatusCommand(cc);
		}

		/// <summary>
		/// Processes the EditCommentAccept command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnEditCommentAcceptCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = ((this is FeedbackExplorerTopicCommentsGridViewEditor || this is FeedbackExplorerCommentsGridViewEditor) &&
					GridView.SelectedRows.Count > 0);
				return true;
			}

			cc.Argument = CommentStatus.Accepted;
			return OnEditCommentStatusCommand(cc);
		}

		/// <summary>
		/// Processes the EditCommentStatus command.
		/// </summary>
		/// <param name="cc">Command context.</param>
		/// <returns>True if the command was handled.</returns>
		protected virtual bool OnEditCommentStatusCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// The status command offers the status list as items, with a parenthesized prompt
				// as the displayed value rather than any one status.
				cc.Enabled = ((this is FeedbackExplorerTopicCommentsGridViewEditor || this is FeedbackExplorerCommentsGridViewEditor) &&
					GridView.SelectedRows.Count > 0);
				cc.Items = CommentStatusDialogItems.GetStatusDialogItems();
				cc.Value = string.Format("({0})", S.Get(95, "Set comment status"));
				return true;
			}

			// An argument that is not a CommentStatus does nothing but still reports the command
			// as handled.
			if (!(cc.Argument is CommentStatus))
				return true;

			CommentStatus status = (CommentStatus)cc.Argument;

			// ask the user if they are sure

			switch (status)
			{
				// Accepted and Discarded have their own prompts. Every other status is confirmed
				// with its name filled into a generic prompt.
				case CommentStatus.Accepted:
					UA.Format(S.Get(96, "Are you sure you want to accept the selected comments?"));
					if (!UA.ConfirmYesNo())
					{
						cc.Aborted = true;
						return true;
					}

					break;

				case CommentStatus.Discarded:
					UA.Format(S.Get(97, "Are you sure you want to permanently discard the selected comments?"));
					if (!UA.ConfirmYesNo())
					{
						cc.Aborted = true;
						return true;
					}

					break;

				default:
					UA.Format(S.Get(98, "Are you sure you want to set the status to '{0}'?"), Comment.GetStatusName(status));
					if (!UA.ConfirmYesNo())
					{
						cc.Aborted = true;
						return true;
					}

					break;
			}

			// This uses the same id collection, server call and reload as the discard command, but
			// sends the chosen status.
			List<string> commentIDs = new List<string>();
			foreach (DataGridViewRow row in GridView.SelectedRows)
				commentIDs.Add(row.Cells["CommentID"].Value.ToString());

			using (SetCommentStatusCustomBackgroundWorker w = new SetCommentStatusCustomBackgroundWorker(ExecContext,
				mProject.CreateServiceUrlSecure(), mProject.LiveHelpKey, commentIDs, status))
			using (ThreadProgressDialog dlg = new ThreadProgressDialog())
			{
				dlg.InitLocalizedStrings();
				dlg.Text = S.Get(99, "Communicating with the Feedback Server...");
				dlg.BackgroundWorker = w;
				dlg.Run(this);
			}

			BeginLoadProject();

			return true;
		}

		#endregion //Command

		#region Column

		/// <summary>
		/// Gets the column data.
		/// </summary>
		/// <param name="node">XML node for the row.</param>
		/// <param name="attribute">Name of attribute to grab a value for.</param>
		/// <returns>Value of the node.</returns>
		public override object GetColumn(System.Xml.XmlNode node, string attribute)
		{
			// The Parent columns find the parent comment among the loaded grid rows, matching its
			// CommentID to this node's ParentID. They return null when the parent is not in the
			// grid.
			if (attribute == "ParentUser")
			{
				string parentID = XmlNodeWrapper.GetAttributeString(node, "ParentID", null);
				XmlNode parent = FindNode("CommentID", parentID);
				if (parent != null)
					return XmlNodeWrapper.GetAttributeString(parent, "User", null);
				else
					return null;
			}
			else if (attribute == "ParentSubject")
			{
				string parentID = XmlNodeWrapper.GetAttributeString(node, "ParentID", null);
				XmlNode parent = FindNode("CommentID", parentID);
				if (parent != null)
					return XmlNodeWrapper.GetAttributeString(parent, "Subject", null);
				else
					return null;
			}
			else if (attribute == "ParentComment")
			{
				string parentID = XmlNodeWrapper.GetAttributeString(node, "ParentID", null);
				XmlNode parent = FindNode("CommentID", parentID);
				if (parent != null)
				{
					// The parent's text comes from its Body child element. A parent without Body
					// yields null.
					XmlNode body = XmlNodeWrapper.LookupChild(parent, "Body");
					if (body != null)
						return body.InnerText;
				}

				return null;
			}
			else if (attribute == "Comment")
			{
				// A Body child takes precedence. Otherwise the Comment attribute is used, and null
				// is returned when neither exists.
				XmlNode body = XmlNodeWrapper.LookupChild(node, "Body");
				if (body != null)
					return body.InnerText;
				return XmlNodeWrapper.GetAttributeString(node, "Comment", null);
			}
			else
				return base.GetColumn(node, attribute);
		}

		/// <summary>
		/// Finds the node with the specified value.
		/// </summary>
		/// <param name="column">Column to search on.</param>
		/// <param name="value">Value to search for.</param>
		/// <returns>The node if found; null otherwise.</returns>
		protected XmlNode FindNode(string column, string value)
		{
			// This is a linear scan over grid rows by their Tag nodes, and the first match wins.
			// Because the Parent columns call it once per cell, filling those columns for n rows
			// costs about n² attribute reads.
			foreach (DataGridViewRow row in GridView.Rows)
			{
				XmlNode node = row.Tag as XmlNode;
				if (node == null)
					continue;
				string idToSearchOn = XmlNodeWrapper.GetAttributeString(node, column, null);
				// string.Equals treats two nulls as equal, so a null value matches the first row
				// whose node lacks the attribute.
				if (string.Equals(idToSearchOn, value))
					return node;
			}

			return null;
		}

		#endregion //Column

		#region On events

		/// <summary>
		/// Called when command needs to be routed.
		/// </summary>
		/// <param name="cc">Command that triggerd the event.</param>
		/// <returns>True if the command was handled.</returns>
		public override bool OnCommand(CommandContext cc)
		{
			// Commands are tested in order and the first type match wins. Anything unmatched falls
			// through to the base editor.
			if (cc.Command is ViewRefreshCommand)
				return OnViewRefreshCommand(cc);
			if (cc.Command is MiscSetChartTypeCommand)
				return OnMiscSetChartTypeCommand(cc);
			if (cc.Command is MiscSetChartDataFilterCommand)
				return OnMiscSetChartDataFilterCommand(cc);
			if (cc.Command is MiscSelectChartingColumnCommand)
				return OnMiscSelectChartingColumnCommand(cc);
			if (cc.Command is EditCommentDiscardCommand)
				return OnEditCommentDiscardCommand(cc);
			if (cc.Command is EditDeleteTopicRatingsCommand)
				return OnEditDeleteTopicRatingsCommand(cc);
			if (cc.Command is EditDateFilterCommand)
				return OnEditDateFilterCommand(cc);

			// The three fixed-status commands are checked before the general status command, so
			// each one runs its own handler.
			if (cc.Command is EditCommentAcceptCommand)
				return OnEditCommentAcceptCommand(cc);
			if (cc.Command is EditCommentHideCommand)
				return OnEditCommentHideCommand(cc);
			if (cc.Command is EditCommentNeedsReviewCommand)
				return OnEditCommentNeedsReviewCommand(cc);
			if (cc.Command is EditCommentStatusCommand)
				return OnEditCommentStatusCommand(cc);

			return base.OnCommand(cc);
		}

		#endregion //On events

		#region Save

		/// <summary>
		/// Inits the save file dialog.
		/// </summary>
		/// <param name="dlg">Dialog to init.</param>
		protected override void InitSaveFileDialog(SaveFileDialog dlg)
		{
			// Two filters are concatenated, with the second one's text supplying the separating
			// bar. FilterIndex is 1-based, so tab-delimited is preselected.
			dlg.Filter = "";
			dlg.Filter += S.Get(25, "Tab Delimited Text File (*.txt)|*.txt");
			dlg.Filter += S.Get(29, "|Comma Delimited Text File (*.csv)|*.csv");
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}

		/// <summary>
		/// Saves the content to File.
		/// </summary>
		/// <param name="url">Url to save to.</param>
		/// <returns>The serialized content.</returns>
		public override System.IO.MemoryStream SaveToMemory(IUrl url)
		{
			// The target extension picks the delimiter, tab for .txt and comma for .csv. Any other
			// extension is handed to the base editor.
			if (url.HasExtensionIn("txt"))
				return GridView.ExportText(true, "\t");
			else if (url.HasExtensionIn("csv"))
				return GridView.ExportText(true, ",");

			return base.SaveToMemory(url);
		}

		#endregion //Save

		#endregion Methods
	}
}
