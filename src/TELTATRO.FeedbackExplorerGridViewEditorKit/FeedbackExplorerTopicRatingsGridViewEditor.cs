/*
 * Lists, for one help topic, how often each rating value was given, and charts rating count
 * against rating. BeginLoadProject picks the topic, preferring an explicit one over the file's
 * current topic, and starts a background download. When it completes, OpenDownloadedDocument
 * either hands the result to the base editor or, for servers below version 3, groups the
 * individual rating records itself into one Rating element per value with a RatingCount. Rows are
 * then filled through LoadNode using the columns built in LoadColumns, and SortOnOpened gives the
 * first ordering.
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
	public class FeedbackExplorerTopicRatingsGridViewEditor : FeedbackExplorerGridViewEditor
	{
		public override String RegistryRoot
		{
			get { return "FeedbackExplorerTopicRatingsGridViewEditor"; }
		}

		public override String TypeLabel
		{
			get { return S.Get(36, "Topic Ratings"); }
		}

		public override bool DisplaysTopic
		{
			get { return true; }
		}

		public override bool CanRunProperties
		{
			get { return false; }
		}
		public override bool CanSendToCharting
		{
			get { return true; }
		}

		protected override string ChartAxisXTitle
		{
			get { return S.Get(37, "Rating"); }
		}
		protected override string ChartAxisXValueColumn
		{
			get { return "Rating"; }
		}
		/// <summary>
		/// Together with the minimum and maximum below, this fixes the X axis at 0 to 120 in steps
		/// of 20, which gives seven positions: 0, 20, 40, 60, 80, 100 and 120.
		/// </summary>
		protected override double? ChartAxisXInterval
		{
			get { return 20; }
		}
		protected override double? ChartAxisXMinimum
		{
			get { return 0; }
		}
		protected override double? ChartAxisXMaximum
		{
			get { return 120; }
		}

		#region Construction and Destruction

		public FeedbackExplorerTopicRatingsGridViewEditor()
		{
			HelpSystemCSHID = "Topic_View_Window";
			SupportsCharting = true;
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

		/// <summary>
		/// Left empty, so this view shows no info-bar text, unlike the other feedback views.
		/// </summary>
		protected override void InitInfoBar()
		{
		}

		#endregion

		#region Load Document

		/// <summary>
		/// Rating is read as an int, with -1 when the attribute is missing, so it sorts
		/// numerically; every other column, the filler included, receives the attribute text or an
		/// empty string.
		/// </summary>
		protected override void LoadNode(XmlNode node, DataGridViewRow row)
		{
			foreach (DataGridViewColumn column in row.DataGridView.Columns)
			{
				if (column.Name == "Rating")
                {
                    row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeInt(node, column.Name, -1);
                }
				else
                {
                    row.Cells[column.Name].Value = XmlNodeWrapper.GetAttributeString(node, column.Name, "");
                }
			}
		}
		/// <summary>
		/// Highest rating first; the manual grouping path in OpenDownloadedDocument calls this only
		/// when there was no previous document.
		/// </summary>
		protected override void SortOnOpened()
		{
			GridView.Sort( GridView.Columns["Rating"], ListSortDirection.Descending );
		}

		#endregion

		#region Columns

		protected override void LoadColumns(GridViewPaneView view)
		{
			DataGridViewCellStyle cellStyle;

			// Definition of the Rating column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn ratingColumn = new DataGridViewTextBoxColumn();
			ratingColumn.DefaultCellStyle = cellStyle;
			ratingColumn.HeaderText = S.Get(37, "Rating");
			ratingColumn.Name = "Rating";
			ratingColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			ratingColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			ratingColumn.ValueType = typeof(int);
			ratingColumn.ReadOnly = true;
			view.Columns.Add(ratingColumn);
			
			// Definition of the RatingCount column.
			cellStyle = new DataGridViewCellStyle();
			DataGridViewTextBoxColumn ratingCountColumn = new DataGridViewTextBoxColumn();
			ratingCountColumn.DefaultCellStyle = cellStyle;
			ratingCountColumn.HeaderText = "Rating Count";
			ratingCountColumn.Name = "RatingCount";
			ratingCountColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			ratingCountColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.NotSet;
			ratingCountColumn.ValueType = typeof(int);
			ratingCountColumn.ReadOnly = true;
			view.Columns.Add(ratingCountColumn);
			
			LoadFillerColumn(view);
			// Only RatingCount is listed as a graph column; Rating supplies the X values through
			// ChartAxisXValueColumn.
			view.GraphColumns = new StringList("RatingCount");
		}

		#endregion

		#region Open And Save

		public override void BeginLoadProject()
		{
			base.BeginLoadProject();
			// Without a project there is no server to ask, so the grid is shown empty.
			if ( mProject == null )
			{
				LoadEmpty();
				return;
			}
			// The file's current topic is stored as the automatic topic on every load, but an
			// explicit mTopic still takes precedence over it below.
			mAutoTopic = FeedbackExplorerFile.CurrentTopic;
			if ( mTopic == null && FeedbackExplorerFile.CurrentTopic == null )
			{
				LoadEmpty();
				return;
			}
			string topic = mTopic != null ? mTopic : mAutoTopic;
			// The topic-ratings request uses the plain service URL and passes no project key,
			// unlike the other feedback views, which use the secure URL and the key.
			IUrl url = mProject.CreateServiceUrl();
			GetTopicRatingsCustomBackgroundWorker worker = new GetTopicRatingsCustomBackgroundWorker(ExecContext, url, topic, mFromDateTimeFilter, mToDateTimeFilter);
			BeginDownloadDocument(worker);
		}
		protected override void OpenDownloadedDocument(TELTATRO.AppKit.CustomBackgroundWorker w)
		{
            // Servers at version 3 or newer already return one element per rating with its count,
            // so the base editor loads the document unchanged.
            if (FeedbackExplorerFile.CurrentFile.ServerVersion >= 3)
            {
                base.OpenDownloadedDocument(w);
                return;
            }
            
            // grouping and summarizing manually since older versions of the feedback explorer service don't do it on the server side
			// save old document to preserve sorting
			XmlDocument oldDocument = Document;

			Document = ((OpenXmlDocumentCustomBackgroundWorker)w).Document;

            // Maps each rating value to its number of occurrences, and records without a Rating
            // attribute are counted under -1. Example: records rated 80, 80 and 100 give {80: 2,
            // 100: 1}, which become two Rating elements with RatingCount 2 and 1.
            Dictionary<int, int> ratings = new Dictionary<int, int>();
            int rating;

            foreach(XmlNode node in Document.DocumentElement.ChildNodes)
            {
                rating = XmlNodeWrapper.GetAttributeInt(node, "Rating", -1);
                if (ratings.ContainsKey(rating))
                {
                    ratings[rating]++;
                }
                else
                {
                    ratings[rating] = 1;
                }
            }

            // The grouped document replaces the downloaded one before LoadData, so the grid only
            // ever sees the summarised form; element order follows dictionary enumeration and is
            // then overridden by the sort.
            XmlDocument newDocument = new XmlDocument();
            newDocument.InnerXml = "<LiveHelpTopicRatings />";
            XmlNode rootNode = newDocument.DocumentElement;
            foreach (KeyValuePair<int, int> pair in ratings)
            {
                XmlNode newNode = XmlNodeWrapper.AddChild(rootNode, "Rating");
                XmlNodeWrapper.SetAttribute(newNode, "Rating", pair.Key);
                XmlNodeWrapper.SetAttribute(newNode, "RatingCount", pair.Value);
            }

            Document = newDocument;
			// Resort reapplies the sort the user had on the previous document; a first load falls
			// back to SortOnOpened.
			LoadData();
			if ( oldDocument != null )
                GridView.Resort();
			else
				SortOnOpened();
			// Refreshes command states, such as the delete command's, now that the rows have
			// changed.
			CommandRouter.UpdateUI( this );
		}


		#endregion

		#region LoadNotes
		protected override void LoadEmptyNote()
		{
			LoadNoTopicNote();
		}
		#endregion

		#region IResponder Implementation
		/// <summary>
		/// Closing this view closes the parent editor that hosts it; with no parent the method
		/// returns false and does not claim the command.
		/// </summary>
		protected override bool OnFileCloseCommand(CommandContext cc)
		{
			if (ParentEditor == null)
				return false;
				
			if (cc.InUpdate)
			{
				cc.Enabled = CanClose;
				return true;
			}

			// If the parent refuses to close, the command is marked aborted.
			cc.Aborted = !ParentEditor.PerformClose();
			return true;
		}
		#endregion

		#region Misc. Commands
		
		/// <summary>
		/// Appends a separator and the delete-ratings command after the base toolbar items.
		/// </summary>
		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);

			// edit
			Command.AddSeparatorTo(strip);
			new EditDeleteTopicRatingsCommand().AddTo(this, strip);
		}

		#endregion
	}
}
