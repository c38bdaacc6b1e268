/*
 * Shows submitted comments in a grid, optionally limited to one moderation status, with rows built
 * from XML downloaded in the background. Init restores the saved status filter before the first
 * load. The filter command saves a new choice and calls BeginLoadProject again, which passes the
 * filter and the date range fields to the download worker. LoadColumns defines named columns that
 * LoadNode fills by name, and SortOnOpened relies on the "Date" column, so renaming a column means
 * changing all three. Only the filter command is handled here; the other comment commands go on to
 * base.OnCommand.
 */
using System;
using System.Text;
using System.Data;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using TELTATRO.LiveHelpCommonKit;
using TELTATRO.LiveHelpKeyKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.IndexingKit;
using TELTATRO.GridViewEditorKit;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	public class FeedbackExplorerCommentsGridViewEditor : FeedbackExplorerGridViewEditor
	{
		public override string RegistryRoot
		{
			get
			{
				return "FeedbackExplorerCommentsGridViewEditor";
			}
		}

		/// <summary>
		/// Null means no status filter, so all comments are requested. The value is passed as-is to
		/// the download worker.
		/// </summary>
		private CommentStatus? CommentStatusFilter
		{
			get; set;
		}
		public override string TypeLabel
		{
			get
			{
				return "Comments";
			}
		}

		protected override string ChartAxisXTitle
		{
			get
			{
				return null;
			}
		}

		protected override string ChartAxisXValueColumn
		{
			get
			{
				return null;
			}
		}
		public FeedbackExplorerCommentsGridViewEditor ()
		{
			HelpSystemCSHID = "Comments_Window";
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override void Init()
		{
			base.Init();
			// The presence check leaves the filter null (all comments) when nothing was saved. The
			// Accepted argument is only the default given to GetEnumValue.
			if (Registry.GetString("CommentStatusFilter", null) != null) {
				CommentStatusFilter = Registry.GetEnumValue<CommentStatus>("CommentStatusFilter", CommentStatus.Accepted);
			}
		}

		protected override void InitInfoBar()
		{
			InfoBar.InfoText = "This view lists comments that have been submitted in the output. Use the filter field in the toolbar to see only comments that have a particular status (e.g., Accepted, Pending, Hidden).";
		}


		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);
			Command.AddSeparatorTo(strip);
			new EditFilterCommentStatusCommand().AddTo(this, strip);

			new EditCommentDiscardCommand().AddTo(this, strip);
			new EditCommentStatusCommand().AddTo(this, strip);
		}

		protected override void BuildContextMenu(ToolStrip strip)
		{
			base.BuildContextMenu(strip);
			Command.AddSeparatorTo(strip);
			new EditCommentAcceptCommand().AddTo(this, strip);
			new EditCommentNeedsReviewCommand().AddTo(this, strip);
			new EditCommentHideCommand().AddTo(this, strip);
		}

		protected override void LoadNode(System.Xml.XmlNode node, System.Windows.Forms.DataGridViewRow row)
		{
			base.LoadNode(node, row);
			// Hidden columns are skipped and keep whatever base.LoadNode put in them.
			foreach (DataGridViewColumn col in row.DataGridView.Columns) {
				if (col.Visible == false)
					continue;
				if (col.Name == "Comment") {
					// The comment text is read from the "Body" child element rather than an
					// attribute. If there is no Body, the cell keeps its earlier value.
					XmlNode bodyNode = XmlNodeWrapper.LookupChild(node, "Body");
					if (bodyNode != null) {
						row.Cells[col.Name].Value = bodyNode.InnerText;
					}
				}
				else if (col.Name == "Status") {
					// Status is stored as an integer attribute, with -1 when it is absent. It is
					// cast to CommentStatus and shown through Comment.GetStatusName, so the cell
					// holds a name rather than the number.
					int intStatus = XmlNodeWrapper.GetAttributeInt(node, col.Name, -1);
					row.Cells[col.Name].Value = Comment.GetStatusName((CommentStatus) intStatus);
				}
				else if (col.Name == "Date") {
					// The value is stored as a DateTime, matching the column's ValueType, so
					// sorting compares dates rather than text.
					row.Cells[col.Name].Value = XmlNodeWrapper.GetAttributeDateTime(node, "Date");
				}
			}
		}

		protected override void SortOnOpened()
		{
			// Newest comments come first. This needs the "Date" column created in LoadColumns.
			this.GridView.Sort(GridView.Columns["Date"], System.ComponentModel.ListSortDirection.Descending);
		}
		/// <summary>
		/// Each column's Name is the key that LoadNode and the sort look up. Header text comes from
		/// S.Get with an English fallback. Only Topic and User get a fixed width of 300. The filler
		/// column is added last.
		/// </summary>
		protected override void LoadColumns(GridViewPaneView view)
		{
			DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(54, "Topic");
			col.Name = "TopicPath";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			col.Width = 300;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(55, "User");
			col.Name = "User";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			col.Width = 300;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(56, "Subject");
			col.Name = "Subject";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(57, "Comment");
			col.Name = "Comment";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(58, "Date");
			col.Name = "Date";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ValueType = typeof(DateTime);
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(38, "Status");
			col.Name = "Status";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(59, "CommentID");
			col.Name = "CommentID";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			view.Columns.Add(col);

			cellStyle = new DataGridViewCellStyle();
			col = new DataGridViewTextBoxColumn();
			col.DefaultCellStyle = cellStyle;
			col.HeaderText = S.Get(60, "ParentID");
			col.Name = "ParentID";
			col.Resizable = DataGridViewTriState.True;
			col.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			col.ReadOnly = true;
			view.Columns.Add(col);

			LoadFillerColumn(view);
		}

		#region Editor life-cycle functions

		 public override void BeginLoadProject()
		{
			base.BeginLoadProject();
			// With no project there is nothing to query, so the grid is cleared and no worker is
			// started.
			if (Project == null) {
				LoadEmpty();
				return;
			}

			// The request carries the secure service URL, the project's key, the topic (null for
			// every topic), the status filter and both date range fields. A change to any of them
			// takes effect only on the next call to this method.
			GetCommentsCustomBackgroundWorker worker = new GetCommentsCustomBackgroundWorker(ExecContext, Project.CreateServiceUrlSecure(),
				Project.LiveHelpKey, mTopic, CommentStatusFilter, mFromDateTimeFilter, mToDateTimeFilter);
			BeginDownloadDocument(worker);
		}

		#endregion

		public override void SetupPropertiesDialog(PropertiesDialog dialog, TELTATRO.GridViewEditorKit.Selection sel)
		{
			dialog.AddPage(new CommentDialogPage());
			dialog.HelpSystemCSHID = "Properties_Dialog_Feedback_Comments";
		}

		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is EditFilterCommentStatusCommand) {
				return OnEditFilterCommentStatusCommand(cc);
			}
			return base.OnCommand(cc);
		}
		/// <summary>
		/// Runs in two passes. When cc.InUpdate is set, it only sets up the toolbar item:
		/// visibility, enabled state, the item list and the current value. Otherwise cc.Argument
		/// holds the user's choice.
		/// </summary>
		protected virtual bool OnEditFilterCommentStatusCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				// Feedback servers older than version 3 get no status filter, so the item is
				// hidden rather than disabled.
				if (FeedbackExplorerFile.CurrentFile != null && FeedbackExplorerFile.CurrentFile.ServerVersion < 3) {
					cc.Visible = false;	// not supported
					return true;
				}
				cc.Enabled = (Project != null);
				if (cc.LoadNewItems) {
					// The null key for "All Comments" maps directly to a null CommentStatusFilter
					// when it is chosen.
					DialogItemList list = new DialogItemList();
					list.Add(null, "All Comments");
					list.Add(CommentStatus.Accepted, Comment.GetStatusName(CommentStatus.Accepted));
					list.Add(CommentStatus.Pending, Comment.GetStatusName(CommentStatus.Pending));
					list.Add(CommentStatus.Hidden, Comment.GetStatusName(CommentStatus.Hidden));
					cc.Items = list;
				}
				// The shown value is set only when a filter was saved. Otherwise cc.Value is left
				// untouched.
				if (Registry.GetString("CommentStatusFilter", null) != null) {
					cc.Value = Registry.GetEnumValue<CommentStatus>("CommentStatusFilter", CommentStatus.Accepted);
				}
				return true;
			}
			// The filter is saved before the reload so that the next Init starts with the same
			// filter. Every change triggers a fresh download.
			CommentStatusFilter = (CommentStatus?) cc.Argument;
			Registry.Set("CommentStatusFilter", CommentStatusFilter.ToString());
			BeginLoadProject();
			return true;
		}
	}
}
