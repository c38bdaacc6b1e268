/*
 * Lists search queries that returned no results with how often each was searched, and lets the
 * user reset those counts on the feedback server. BeginLoadProject downloads the query list
 * through a background worker, and rows are then filled through LoadNode and ordered by
 * SortOnOpened. The reset command arrives through OnCommand: it asks for confirmation, sends the
 * selected queries to the server while a progress dialog blocks, and then reloads so the grid
 * shows the new counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.CoreKit;
using TELTATRO.IndexingKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.GridViewEditorKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	public class FeedbackExplorerNoSearchResultsGridViewEditor : FeedbackExplorerGridViewEditor
    {
		#region Command
		public override bool OnCommand(CommandContext cc)
		{
            // Only the reset command is handled here; every other command goes to the base editor.
            if (cc.Command is EditResetSearchCountsCommand)
				return OnEditResetSearchCountsCommand(cc);

			return base.OnCommand(cc);
		}
		private bool OnEditResetSearchCountsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enabled only when a project is loaded and at least one row is selected.
				cc.Enabled = mProject != null && GridView.SelectedRows.Count > 0;
				// Servers below version 2 cannot reset counts, so the command is disabled and the
				// tooltip explains why; with no current file this check is skipped.
				if( FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < 2 )
				{
					cc.Enabled = false;
					cc.ToolTipText = cc.Command.ToolTipText + " " + S.Get( 88, "(not supported by current Feedback Server)" );
				}
				return true;
			}

			// Declining the confirmation marks the command aborted and leaves the server data
			// untouched.
			if (!UA.ConfirmYesNo(S.Get( 89, "Are you sure you want to permanently reset the search count data for the selected search queries?" )))
			{
				cc.Aborted = true;
				return true;
			}

			// Two parallel lists: entry i of values is the new count for entry i of queries, and
			// every count sent is 0. Example: selecting two rows sends two queries and the values
			// [0, 0].
			List<string> queries = new List<string>();
			List<int> values = new List<int>();

			foreach ( DataGridViewRow row in GridView.SelectedRows )
			{
				queries.Add((string)row.Cells["Query"].Value);
				values.Add(0);
			}

			// The reset needs the secure URL and the project key; the progress dialog runs the
			// worker and returns when it finishes, and both are disposed before the reload.
			using (ResetSearchCountsCustomBackgroundWorker worker = new ResetSearchCountsCustomBackgroundWorker(ExecContext, mProject.CreateServiceUrlSecure(), mProject.LiveHelpKey, queries, values))
			{
				using (ThreadProgressDialog dialog = new ThreadProgressDialog())
				{
					dialog.InitLocalizedStrings();
					dialog.Text = S.Get(91, "Communicating with the Feedback Server...");
					dialog.BackgroundWorker = worker;
					dialog.Run(this);
				}
			}

			// Reloads from the server so the grid reflects the reset counts.
			BeginLoadProject();

			return true;
		}
		#endregion

		public override String RegistryRoot
		{
			get { return "FeedbackExplorerNoSearchResultsGridViewEditor"; }
		}
		public override String TypeLabel
		{
            get { return "Searches With No Results"; }
		}

		public override bool CanSendToCharting
		{
			get { return true; }
		}

		protected override string ChartAxisXTitle
		{
			get { return S.Get(26, "Search query"); }
		}
		protected override string ChartAxisXValueColumn
		{
			get { return "Query"; }
		}
		protected override double? ChartAxisXInterval
		{
			get { return 1; }
		}		

		#region Construction and Destruction

        public FeedbackExplorerNoSearchResultsGridViewEditor()
		{
            HelpSystemCSHID = "Search_Phrases_With_No_Results_Window";
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Init

		public override void Init()
		{
			base.Init();
		}

		protected override void InitInfoBar()
		{
			InfoBar.InfoText = S.Get(67,"This view lists all search phrases that didn't produce any results.");
		}

		public override void SetupPropertiesDialog(PropertiesDialog dialog, Selection sel)
		{
			dialog.AddPage(new SearchPhraseDialogPage());
			dialog.HelpSystemCSHID = "Properties_Dialog_Searches_Without_Results";
		}

		#endregion

		#region Load Document

		protected override void LoadNode(XmlNode node, DataGridViewRow row)
		{
			// After the base loads the row, SearchCount is set as an int, with -1 when the
			// attribute is missing, so it sorts numerically rather than as text.
			base.LoadNode(node, row);

			foreach (DataGridViewColumn column in row.DataGridView.Columns)
			{
				if (column.Name == "SearchCount")
				{
					row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeInt(node, "SearchCount", -1);
				}
			}
		}
		protected override void SortOnOpened()
		{
			// Most-searched queries first.
			GridView.Sort( GridView.Columns["SearchCount"], ListSortDirection.Descending );
		}

		#endregion

		#region Columns

		protected override void LoadColumns(GridViewPaneView view)
		{
			DataGridViewCellStyle cellStyle;

            // Definition of the Query column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn queryColumn = new DataGridViewTextBoxColumn();
			queryColumn.DefaultCellStyle = cellStyle;
			queryColumn.HeaderText = S.Get(26,"Search query");
			queryColumn.Name = "Query";
			queryColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			queryColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			queryColumn.ReadOnly = true;
			view.Columns.Add(queryColumn);
			
			// Definition of the SearchCount column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn searchCountColumn = new DataGridViewTextBoxColumn();
			searchCountColumn.DefaultCellStyle = cellStyle;
			searchCountColumn.HeaderText = S.Get(27,"Number of searches");
			searchCountColumn.Name = "SearchCount";
			searchCountColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			searchCountColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			searchCountColumn.ReadOnly = true;
			searchCountColumn.ValueType = typeof(int);
			searchCountColumn.Width = 300;
			view.Columns.Add(searchCountColumn);

			LoadFillerColumn(view);
			// SearchCount is the plotted column, while Query supplies the X values through
			// ChartAxisXValueColumn.
			view.GraphColumns = new StringList("SearchCount");
		}

		#endregion

		#region Open And Save

		public override void BeginLoadProject()
		{
			base.BeginLoadProject();
			if ( mProject == null )
			{
				LoadEmpty();
				return;
			}

			// Uses the secure service URL and the project key, and passes the current date filters
			// to the worker.
			IUrl url = mProject.CreateServiceUrlSecure();
			GetSearchQueriesCustomBackgroundWorker worker = new GetSearchQueriesCustomBackgroundWorker(ExecContext, url, mProject.LiveHelpKey, 0, mFromDateTimeFilter, mToDateTimeFilter);
            BeginDownloadDocument(worker);
		}

		#endregion

		#region Misc. Commands

		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);

			// edit
			Command.AddSeparatorTo(strip);
			new EditResetSearchCountsCommand().AddTo(this, strip);
		}

		#endregion
	}
}
