/*
 * Lists each context-sensitive help ID that was called, with the path of its topic and its call
 * count, and charts the count for each ID. It can also reset the counts or open the topics of the
 * selected rows. BeginLoadProject downloads the data through a background worker, LoadNode
 * converts each cell according to its column's value type, and SortOnOpened orders the rows. The
 * reset arrives through OnCommand and posts the selected IDs to the server behind a progress
 * dialog before reloading the grid.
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
	public class FeedbackExplorerCshCallsGridViewEditor : FeedbackExplorerGridViewEditor
	{
		#region Construction and Destruction

		public FeedbackExplorerCshCallsGridViewEditor()
		{
			HelpSystemCSHID = "Feedback_Explorer";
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
			InfoBar.InfoText = S.Get(113, "This view lists all context-sensitive help identifiers in the help system that have been invoked at least once.");
		}

		#endregion

		public override String RegistryRoot
		{
			get { return "FeedbackExplorerCshCallsGridViewEditor"; }
		}		
		public override String TypeLabel
		{
			get { return S.Get(112, "CSH Calls"); }
		}		
		public override bool CanSendToCharting
		{
			get { return true; }
		}
		protected override string ChartAxisXTitle
		{
			get { return S.Get(114, "CSH ID"); }
		}
		protected override string ChartAxisXValueColumn
		{
			get { return "CSHID"; }
		}		

		#region Load Document

		/// <summary>
		/// Each column's ValueType picks the parser: int columns default to -1; double, float and
		/// decimal columns to 0; DateTime columns to MinValue; and any other column gets the
		/// attribute text or an empty string. Here only CshCallCount is int, and CSHID, Path and
		/// the filler column are read as text. Example: CshCallCount="7" gives 7, and a missing
		/// attribute gives -1.
		/// </summary>
		protected override void LoadNode(XmlNode node, DataGridViewRow row)
		{
			foreach (DataGridViewColumn column in row.DataGridView.Columns)
			{
				if (column.ValueType == typeof(int))
					row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeInt(node, column.Name, -1);
				else if (column.ValueType == typeof(double))
					row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeDouble(node, column.Name, 0);
				else if (column.ValueType == typeof(float))
					row.Cells[column.Name].Value = (float)XmlNodeWrapper.GetAttributeDouble(node, column.Name, 0);
				else if (column.ValueType == typeof(decimal))
					row.Cells[column.Name].Value = (decimal)XmlNodeWrapper.GetAttributeDouble(node, column.Name, 0);
				else if (column.ValueType == typeof(DateTime))
					row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeDateTime(node, column.Name, DateTime.MinValue);
				else
					row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeString(node, column.Name, "");
			}
		}
		protected override void SortOnOpened()
		{
            // Most-called IDs first.
            GridView.Sort(GridView.Columns["CshCallCount"], ListSortDirection.Descending);
		}

		#endregion

		#region Columns

		protected override void LoadColumns(GridViewPaneView view)
		{
			DataGridViewCellStyle cellStyle;
			
			// Definition of the CSHID column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn cshIdColumn = new DataGridViewTextBoxColumn();
			cshIdColumn.DefaultCellStyle = cellStyle;
			cshIdColumn.HeaderText = S.Get(114 ,"CSH ID");
			cshIdColumn.Name = "CSHID";
			cshIdColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			cshIdColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			cshIdColumn.ReadOnly = true;
			view.Columns.Add(cshIdColumn);
			
			// Definition of the Path column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn pathColumn = new DataGridViewTextBoxColumn();
			pathColumn.DefaultCellStyle = cellStyle;
			pathColumn.HeaderText = S.Get(115, "Path");
			pathColumn.Name = "Path";
			pathColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			pathColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			pathColumn.ReadOnly = true;
			pathColumn.Width = 300;
			view.Columns.Add(pathColumn);
			
			// Definition of the CshCallCount column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn callCountColumn = new DataGridViewTextBoxColumn();
			callCountColumn.DefaultCellStyle = cellStyle;
			callCountColumn.HeaderText = S.Get(116,"Call Count");
			callCountColumn.Name = "CshCallCount";
			callCountColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			callCountColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			callCountColumn.ValueType = typeof(int);
			callCountColumn.ReadOnly = true;
			view.Columns.Add(callCountColumn);

			LoadFillerColumn(view);
			// CshCallCount is plotted against the CSHID values named by ChartAxisXValueColumn.
			view.GraphColumns = new StringList("CshCallCount");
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

			// Needs the secure URL and the project key, and passes the current date filters to the
			// worker.
			IUrl url = mProject.CreateServiceUrlSecure();
			GetCshCallsCustomBackgroundWorker worker = new GetCshCallsCustomBackgroundWorker(ExecContext, url, mProject.LiveHelpKey, mFromDateTimeFilter, mToDateTimeFilter);
			BeginDownloadDocument(worker);
		}

		#endregion

        /// <summary>
        /// Properties opens topics here rather than a dialog: each selected entry's Path becomes a
        /// URL opened as an lhtopic editor inside the root editor, with the project as its tag, so
        /// selecting three rows opens three editors.
        /// </summary>
        protected override bool OnEditPropertiesCommand(CommandContext cc)
        {
			if ( cc.InUpdate )
			{
				// Enabled only when a project is loaded and something is selected.
				cc.Enabled = mProject != null && GridView.Selection.Count > 0;
				return true;
			}

            foreach ( XmlNode node in GridView.Selection.Rows )
			{
                string path = XmlNodeWrapper.GetAttributeString(node, "Path", null);				
				Url url = new Url(path);
				url.OpenAs = "lhtopic";
				url.Tag = mProject;
				RootEditor.OpenContainedEditor(url);
			}

			return true;
        }

		/// <summary>
		/// Follows the same steps as the search-count reset (enable check, version gate,
		/// confirmation, server call, reload), but only the IDs are sent, with no new values.
		/// </summary>
		private bool OnEditResetCshCallCountsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mProject != null && GridView.SelectedRows.Count > 0;
				// Servers below version 2 do not support the reset, so the command is disabled and
				// the tooltip says so.
				if (FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < 2)
				{
					cc.Enabled = false;
					cc.ToolTipText = cc.Command.ToolTipText + " " + S.Get(85, "(not supported by current Feedback Server)");
				}
				return true;
			}

			// Declining marks the command aborted without contacting the server.
			if (!UA.ConfirmYesNo(S.Get(86, "Are you sure you want to permanently reset the CSH call count data for the selected CSH IDs?")))
			{
				cc.Aborted = true;
				return true;
			}

			List<string> cshids = new List<string>();			

			foreach (DataGridViewRow row in GridView.SelectedRows)
			{
				// Each selected row's CSHID cell value is sent as text.
				cshids.Add(row.Cells["CSHID"].Value.ToString());				
			}

			// The progress dialog blocks while the worker runs, and both are disposed before the
			// reload.
			using (ResetCshCallCountsCustomBackgroundWorker worker = new ResetCshCallCountsCustomBackgroundWorker(ExecContext, mProject.CreateServiceUrlSecure(), mProject.LiveHelpKey, cshids))
			{
				using (ThreadProgressDialog dialog = new ThreadProgressDialog())
				{
					dialog.InitLocalizedStrings();
					dialog.Text = S.Get(87, "Communicating with the Feedback Server...");
					dialog.BackgroundWorker = worker;
					dialog.Run(this);
				}
			}

			// Reloads so the reset counts appear in the grid.
			BeginLoadProject();

			return true;
		}

		#region Commands

		public override bool OnCommand(CommandContext cc)
		{
			// Only the reset command is handled here; others go to the base editor.
			if (cc.Command is EditResetCshCallCountsCommand)
				return OnEditResetCshCallCountsCommand(cc);

			return base.OnCommand(cc);
		}
		#endregion

		#region Misc. Commands

		/// <summary>
		/// Adds a separator and the reset command after the base toolbar items.
		/// </summary>
		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);

			// edit
			Command.AddSeparatorTo(strip);
			new EditResetCshCallCountsCommand().AddTo(this, strip);
		}

		#endregion
	}
}
