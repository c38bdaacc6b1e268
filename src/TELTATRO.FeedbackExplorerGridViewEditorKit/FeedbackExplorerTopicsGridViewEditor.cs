/*
 * Lists viewed topics with view, comment and rating counts downloaded as XML, sorted by view count
 * and chartable by Path. LoadColumns gives each column a ValueType, and LoadNode uses that type to
 * parse the attribute with the same name. A new column therefore needs only a Name matching its
 * attribute and the right type. The two reset commands gather the Path of each selected row, run a
 * reset worker inside a modal progress dialog, and then reload everything through
 * BeginLoadProject. The properties command opens each selected topic in its own contained editor.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using TELTATRO.LiveHelpCommonKit;
using TELTATRO.LiveHelpKeyKit;
using TELTATRO.XmlKit;
using TELTATRO.GridViewEditorKit;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	public class FeedbackExplorerTopicsGridViewEditor : FeedbackExplorerGridViewEditor
	{
		#region Properties

		public override string RegistryRoot
		{
			get
			{
				return "FeedbackExplorerTopicsGridViewEditor";
			}
		}
		public override string TypeLabel
		{
			get
			{
				return S.Get(61, "Topics");
			}
		}
		public override bool CanSendToCharting
		{
			get
			{
				return true;
			}
		}
		protected override MiscSetChartDataFilterCommand.ChartDataFilterType ChartDefaultDataFilter
		{
			get
			{
				// AllRows makes the chart start from every row rather than a top-N subset.
				return MiscSetChartDataFilterCommand.ChartDataFilterType.AllRows;
			}
		}

		protected override string ChartAxisXTitle
		{
			get
			{
				return S.Get(63, "Path");	// label for X-axis in bar chart
			}
		}

		protected override string ChartAxisXValueColumn
		{
			get
			{
				return "Path";
			}
		}
		protected override double? ChartAxisXInterval
		{
			get
			{
				return 1;
			}
		}

		protected override int DateFilterServerVersion
		{
			get
			{
				return 2;
			}
		}
		#endregion
		
		public FeedbackExplorerTopicsGridViewEditor()
		{
			HelpSystemCSHID = "Topics_Window";
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override void Init()
		{
			base.Init();
		}

		protected override void LoadSettings()
		{
			base.LoadSettings();
		}

		protected override void InitInfoBar()
		{
			InfoBar.InfoText = S.Get(90, "This view lists all topics in the help system that have been viewed at least once.");
		}

		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);
			Command.AddSeparatorTo(strip);
			new EditResetTopicViewsCommand().AddTo(this, strip);
			new EditResetTopicRatingsCommand().AddTo(this, strip);
		}

		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is EditResetTopicViewsCommand) {
				return OnEditResetTopicViewsCommand(cc);
			}
			if (cc.Command is EditResetTopicRatingsCommand) {
				return OnEditResetTopicRatingsCommand(cc);
			}
			return base.OnCommand(cc);
		}

		/// <summary>
		/// Unlike the comments view, this does not call base.LoadNode. Every column, visible or
		/// not, is filled from the attribute named after it. Missing values become -1 for ints, 0.0
		/// for floating types, DateTime.MinValue for dates and an empty string otherwise. For
		/// example, ViewCount="12" gives the int 12, while a missing Rating attribute gives 0.0.
		/// </summary>
		protected override void LoadNode(XmlNode node, DataGridViewRow row)
		{
			foreach (DataGridViewColumn col in row.DataGridView.Columns) {
				if (col.ValueType == typeof(int))
					row.Cells[col.Name].Value = XmlNodeWrapper.GetAttributeInt(node, col.Name, -1);
				else if (col.ValueType == typeof(double))
					row.Cells[col.Name].Value = XmlNodeWrapper.GetAttributeDouble(node, col.Name, 0.0);
				else if (col.ValueType == typeof(float))
					row.Cells[col.Name].Value = (float)XmlNodeWrapper.GetAttributeDouble(node, col.Name, 0.0);
				else if (col.ValueType == typeof(decimal))
					row.Cells[col.Name].Value = (decimal)XmlNodeWrapper.GetAttributeDouble(node, col.Name, 0.0);
				else if (col.ValueType == typeof(DateTime))
					row.Cells[col.Name].Value = XmlNodeWrapper.GetAttributeDateTime(node, col.Name, DateTime.MinValue);
				else
					row.Cells[col.Name].Value = XmlNodeWrapper.GetAttributeString(node, col.Name, "");
			}
		}
		protected override void SortOnOpened()
		{
			// Most-viewed topics come first. This needs the "ViewCount" column.
			this.GridView.Sort(GridView.Columns["ViewCount"], System.ComponentModel.ListSortDirection.Descending);
		}
		protected override void LoadColumns(GridViewPaneView view)
		{
			DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(63, "Path");
			col.Name = "Path";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			col.Width = 300;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(64, "View Count");
			col.Name = "ViewCount";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ValueType = typeof(int);
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(65, "Comment Count");
			col.Name = "CommentCount";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ValueType = typeof(int);
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(66, "Avg Rating");
			col.Name = "Rating";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ValueType = typeof(double);
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(94, "Rating Count");
			// The "Rating Count" header is shown over the attribute named FeedbackCount.
			col.Name = "FeedbackCount";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ValueType = typeof(int);
			col.ReadOnly = true;
			view.Columns.Add(col);

			LoadFillerColumn(view);

			// Only ViewCount is listed as a graph column, plotted against Path as the X value.
			view.GraphColumns = new StringList("ViewCount");
		}

		#region Editor life-cycle functions

		 public override void BeginLoadProject()
		{
			base.BeginLoadProject();
			if (Project == null) {
				LoadEmpty();	// clear out gridview
				return;
			}

			IUrl url = Project.CreateServiceUrlSecure();
			// Only the date range narrows this request; there is no status filter for topics.
			GetTopicsCustomBackgroundWorker worker = new GetTopicsCustomBackgroundWorker(ExecContext, url, Project.LiveHelpKey, mFromDateTimeFilter, mToDateTimeFilter);
			BeginDownloadDocument(worker);
		}
		/// <summary>
		/// For this view, the properties command opens topics instead of showing a dialog. Each
		/// selected row is read as an XmlNode, and its Path attribute becomes a URL marked
		/// "lhtopic". The project is attached as the URL's Tag so the opened editor can reach the
		/// same server.
		/// </summary>
		protected override bool OnEditPropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = (Project != null && GridView.Selection.Count > 0);	// must have a project and at least one topic selected
				return true;
			}
			foreach (XmlNode node in GridView.Selection.Rows) {
				string topicPath = XmlNodeWrapper.GetAttributeString(node, "Path", null);
				Url url = new Url(topicPath);
				url.OpenAs = "lhtopic";
				url.Tag = Project;
				RootEditor.OpenContainedEditor (url);
			}
			return true;
		}
		#endregion

		private bool OnEditResetTopicViewsCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				// The server-version check runs after the selection check, so an old server always
				// wins and adds the tooltip suffix.
				cc.Enabled = (Project != null && GridView.SelectedRows.Count > 0);
				if (FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < 2) {
					cc.Enabled = false;
					cc.ToolTipText = cc.Command.ToolTipText + " " + S.Get(106, "(not supported by current Feedback Server)");
				}
				return true;
			}
			// Declining marks the command as aborted and returns before any server call.
			if (!UA.ConfirmYesNo(S.Get(107, "Are you sure you want to permanently reset the topic view data for the selected topics?"))) {
				cc.Aborted = true;
				return true;
			}
			List<string> topicPaths = new List<string>();
			// Paths are read from the grid's Path cells, so only the rows selected in the grid are
			// reset.
			foreach (DataGridViewRow row in GridView.SelectedRows) {
				topicPaths.Add(row.Cells["Path"].Value.ToString());
			}
			// Run is modal, so the worker has ended before the using blocks dispose the dialog and
			// the worker. The reload at the end then fetches the reset counts. The result of Run
			// is not checked, so the reload always happens.
			using (ResetTopicViewsCustomBackgroundWorker worker = new ResetTopicViewsCustomBackgroundWorker(ExecContext, Project.CreateServiceUrlSecure(), Project.LiveHelpKey, topicPaths)) {
				using (ThreadProgressDialog dialog = new ThreadProgressDialog()) {
					dialog.InitLocalizedStrings();
					dialog.Text = S.Get(108, "Communicating with the Feedback Server...");
					dialog.BackgroundWorker = worker;
					dialog.Run(this);
				}
			}
			BeginLoadProject();
			return true;
		}

		/// <summary>
		/// Mirrors the view reset but uses the ratings worker and its own confirmation text. It has
		/// the same version gate and the same reload afterwards.
		/// </summary>
		protected virtual bool OnEditResetTopicRatingsCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = (Project != null && GridView.SelectedRows.Count > 0);
				if (FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < 2) {
					cc.Enabled = false;
					cc.ToolTipText = cc.Command.ToolTipText + " " + S.Get(109, "(not supported by current Feedback Server)");
				}
				return true;
			}
			if (!UA.ConfirmYesNo("Are you sure you want to permanently reset the topic rating data for the selected topics?")) {
				cc.Aborted = true;
				return true;
			}
			List<string> topicPaths = new List<string>();
			foreach (DataGridViewRow row in GridView.SelectedRows) {
				topicPaths.Add(row.Cells["Path"].Value.ToString());
			}
			using (ResetTopicRatingsCustomBackgroundWorker worker = new ResetTopicRatingsCustomBackgroundWorker(ExecContext, Project.CreateServiceUrlSecure(), Project.LiveHelpKey, topicPaths)) {
				using (ThreadProgressDialog dialog = new ThreadProgressDialog()) {
					dialog.InitLocalizedStrings();
					dialog.Text = S.Get(111, "Communicating with the Feedback Server...");
					dialog.BackgroundWorker = worker;
					dialog.Run(this);
				}
			}
			BeginLoadProject();
			return true;
		}
	}

}
