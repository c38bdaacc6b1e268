/*
 * Holds the shared state of a family of feedback grid editors: the project file they read from,
 * the current topic, the loaded XML and the date filter settings. Opening a .fbconf url loads a
 * FeedbackExplorerFile, publishes it as FeedbackExplorerFile.CurrentFile and calls
 * BeginLoadProject. BeginLoadProject reads CurrentFile back into mProject and turns the filter
 * fields into the effective mFromDateTimeFilter/mToDateTimeFilter range. LoadSettings and the date
 * filter command fill those filter fields. InitiateUpdate, called by the tab host, restarts the
 * load whenever the current project or topic no longer matches this editor's. Downloaded XML flows
 * through OpenDownloadedDocument into LoadData and on to the chart.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.GridViewEditorKit;
using TELTATRO.XmlKit;
using Client.Service.FeedbackExplorer;
using TELTATRO.LiveHelpKeyKit;
using TELTATRO.LiveHelpCommonKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	/// <summary>
	/// A grid view editor for FeedbackExplorer.
	/// </summary>
	public abstract partial class FeedbackExplorerGridViewEditor : GridViewEditor, IUIUpdateConsumer
	{
		#region Fields

		/// <summary>
		/// Our Project.
		/// </summary>
		protected FeedbackExplorerFile mProject;

		/// <summary>
		/// Our Topic.
		/// </summary>
		protected string mTopic;

		/// <summary>
		/// Our AutoTopic.
		/// </summary>
		protected string mAutoTopic;

		/// <summary>
		/// The SourceDocument we are displaying.
		/// </summary>
		protected XmlDocument mSourceDocument;

		/// <summary>
		/// The nodes we are displaying.
		/// </summary>
		protected XmlNodeList mNodes;

		/// <summary>
		/// The date filter saved value.
		/// </summary>
		private DateTime? mFromDateTimeFilterSaved = null;

		/// <summary>
		/// The ToDateTime filter saved value.
		/// </summary>
		private DateTime? mToDateTimeFilterSaved = null;

		/// <summary>
		/// The FromDateTime filter value.
		/// </summary>
		protected DateTime? mFromDateTimeFilter = null;

		/// <summary>
		/// The toDateTime filter value.
		/// </summary>
		protected DateTime? mToDateTimeFilter = null;

		/// <summary>
		/// Is the filter enabled or not.
		/// </summary>
		private bool mFilterEnabled;

		/// <summary>
		/// The Date Filter Preset value.
		/// </summary>
		private DateFilterPreset mDateFilterPreset;

		#endregion Fields


		#region Constructors

		/// <summary>
		/// Create an instance of this class.
		/// </summary>
		public FeedbackExplorerGridViewEditor()
			: base()
		{
			//Since we open topics as documents hide the extension.
			HideExtension = true;

			// Enabling the info bar also makes BuildStandardToolStripItems add the show-info-bar
			// toggle to the tool strip.
			EnableInfoBar = true;
			SyncronizePaneImage = false;

			// Rows come from the server, so the grid offers no generic add, delete or paste.
			// Removing comments or ratings goes through dedicated commands that call the server
			// instead.
			CanAdd = false;
			CanDelete = false;
			CanPaste = false;
		}

		#endregion Constructors


		#region Properties

		/// <summary>
		/// Gets or sets the Project.
		/// </summary>
		public FeedbackExplorerFile Project
		{
			get { return mProject; }
			set { mProject = value; }
		}

		/// <summary>
		/// Gets or sets the Topic.
		/// </summary>
		public string Topic
		{
			get { return mTopic; }
			set { mTopic = value; }
		}

		/// <summary>
		/// Gets the xml source document.
		/// </summary>
		public XmlDocument SourceDocument
		{
			get { return mSourceDocument; }
		}

		/// <summary>
		/// Gets a value indicating if this editor displays topics.
		/// </summary>
		public virtual bool DisplaysTopic
		{
			// Editors that return true here make InitiateUpdate compare mAutoTopic with
			// FeedbackExplorerFile.CurrentTopic and reload on a mismatch.
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating if this editor can send to charting.
		/// </summary>
		public virtual bool CanSendToCharting
		{
			// When this is false, Init builds no Chart, every chart helper returns early and
			// PostInitCapabilities turns printing off.
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the note control shown over the chart.
		/// </summary>
		private EmptyEditorNoteControl EmptyChartNoteControl { get; set; }

		/// <summary>
		/// Gets a value indicating if properties can be run.
		/// </summary>
		public override bool CanRunProperties
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating if row nodes are used.
		/// </summary>
		public override bool UseRowNodes
		{
			get { return false; }
		}

		#endregion Properties


		#region Methods

		#region IUIUpdateConsumer Members

		/// <summary>
		/// This method will be called when this is the content that is displayed in the MdiTabEditor and an update is about to occur.
		/// Use this to refresh and update the info before continuing.
		/// </summary>
		public void InitiateUpdate()
		{
			//Since this is not a disk document, but rather content from a server, we are better off going with the IUIUpdateConsumer approach.
			if (CurrentUrl != null)
				return;

			// A different current project, including one that has become null, always triggers a
			// reload, and the topic check below is skipped for that call.
			if (mProject != FeedbackExplorerFile.CurrentFile)
			{
				BeginLoadProject();
				return;
			}

			// string.Equals treats two nulls as a match, so a null topic on both sides does not
			// reload the editor.
			if (DisplaysTopic)
			{
				//find out which topic is currently being displayed.
				bool match = string.Equals(mAutoTopic, FeedbackExplorerFile.CurrentTopic);

				//if there is a new topic that is being displayed reload this editor.
				if (!match)
					BeginLoadProject();
			}
		}

		#endregion

		/// <summary>
		/// Adds the standard strip items to the given ToolStrip.
		/// </summary>
		/// <param name="strip">Item we are to add our element to.</param>
		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			// The type label goes on the strip only when there is no menu strip to carry it.
			if (!CanUseMenuStrip && TypeLabel != null)
				Command.AddLabelTo(strip, TypeLabel);

			if (EnableInfoBar)
				new ViewToggleShowInfoBarCommand().AddTo(this, strip);

			new ViewRefreshCommand().AddTo(this, strip);

			// The date filter button is always added, before any of the charting buttons.
			new EditDateFilterCommand().AddTo(this, strip);

			// The column, chart type, chart filter and print buttons appear only when three things
			// hold: this editor charts, the root editor supports charting, and the running
			// application's product name matches this exact string. Otherwise the strip ends with
			// the date filter.
			if (CanSendToCharting && RootEditor.SupportsCharting && System.Windows.Forms.Application.ProductName == "TorbeTra FeedbackExplorer")
			{
				Command.AddSeparatorTo(strip);
				new MiscSelectChartingColumnCommand().AddTo(this, strip);

				Command.AddSeparatorTo(strip);
				new MiscSetChartTypeCommand().AddTo(this, strip);
				new MiscSetChartDataFilterCommand().AddTo(this, strip);

				Command.AddSeparatorTo(strip);
				new FilePrintPageSetupCommand().AddTo(this, strip);
				new FilePrintPreviewCommand().AddTo(this, strip);
				new FilePrintCommand().AddTo(this, strip);
			}
		}

		/// <summary>
		/// Create an editor for servers.
		/// </summary>
		/// <param name="url">Path to the server data.</param>
		/// <returns>An editor that handles the server data.</returns>
		public static Editor CreateEditor(IUrl url)
		{
			//only handle the file if it doesn't have an open as setting or if the user has specified that it be opened with feedback.
			if (string.IsNullOrEmpty(url.OpenAs) || url.OpenAs == "fbconf")
			{
				//if this is of file type .fbconf then return a Feedback grid view editor.
				if (url.HasExtensionIn("fbconf"))
					return new FeedbackExplorerTopicsGridViewEditor();
			}

			// Any url without the fbconf extension, or one set to open as another type, is
			// declined with null.
			return null;
		}

		/// <summary>
		/// Gets called when this editor is opened.
		/// </summary>
		protected override void OnOpened()
		{
			//the editor has been opened - now go do what is normally done after that.
			base.OnOpened();
		}

		/// <summary>
		/// Loads our data from our document.
		/// </summary>
		protected override void LoadData()
		{
			// The chart is rebuilt only after the base loads the grid, because RefreshChart reads
			// GridView rows and graph columns.
			base.LoadData();
			RefreshChart();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#region Columns
		/// <summary>
		/// Loads our columns.
		/// </summary>
		/// <param name="view">The view for gridview that we are supposed to load the names on.</param>
		protected override void LoadColumns(GridViewPaneView view)
		{
		}
		#endregion //Columns
		#region Open

		/// <summary>
		/// Opens from our local disk the document specified.
		/// This loading happens in the main thread. 
		/// </summary>
		/// <param name="url">Path to the file contents we are to load.</param>
		protected override void Open1(IUrl url)
		{
			// The freshly loaded project must become the global current file before
			// BeginLoadProject runs, because that method assigns mProject from
			// FeedbackExplorerFile.CurrentFile.
			mProject = new FeedbackExplorerFile();
			mProject.Load(url);
			FeedbackExplorerFile.CurrentFile = mProject;
			BeginLoadProject();
		}

		#endregion //Open
		#region AutoDownload

		/// <summary>
		/// Handles AutoDownload.
		/// </summary>
		protected override void OnAutoDownload()
		{
			//load the project page and display the data on it.
			BeginLoadProject();
		}

		/// <summary>
		/// Finishes processing a document loaded by the DownloadDocumentBackgroundWorker.
		/// </summary>
		/// <param name="w">Loaded document.</param>
		protected override void OpenDownloadedDocument(CustomBackgroundWorker w)
		{
			// The previous document is kept only to tell a refresh from a first load. A refresh
			// re-applies the grid's existing sort, while a first load applies the initial sort.
			XmlDocument doc = Document;
			Document = ((OpenXmlDocumentCustomBackgroundWorker)w).Document;
			LoadData();
			if (doc != null)
				GridView.Resort();
			else
				SortOnOpened();

			// Refreshing command state here lets handlers that test Document or Project
			// re-evaluate their enabled state against the new data.
			CommandRouter.UpdateUI(this);
		}

		#endregion //AutoDownload
		#region Download

		/// <summary>
		/// Starts loading the project.
		/// </summary>
		public virtual void BeginLoadProject()
		{
			//grab the current project.
			mProject = FeedbackExplorerFile.CurrentFile;
			// The effective range is cleared first, so with the filter disabled both bounds stay
			// null and no date limit applies.
			mFromDateTimeFilter = null;
			mToDateTimeFilter = null;

			if (mFilterEnabled)
			{
				// A preset is turned into concrete bounds by DateFilterDialogItemList on every
				// load. Custom uses the saved dates as they are, and either of those may be null
				// to leave that side of the range open.
				if (mDateFilterPreset != DateFilterPreset.Custom)
					DateFilterDialogItemList.GetDateTimeRangeFromPreset(mDateFilterPreset, out mFromDateTimeFilter, out mToDateTimeFilter);
				else
				{
					mFromDateTimeFilter = mFromDateTimeFilterSaved;
					mToDateTimeFilter = mToDateTimeFilterSaved;
				}
			}
		}

		#endregion //Download
		#region Registry
		/// <summary>
		/// Load any settings that belong to us.
		/// </summary>
		protected override void LoadSettings()
		{
			// These keys match the ones OnEditDateFilterCommand writes. The filter defaults to
			// off.
			mFilterEnabled = Registry.GetBool("Filter/FilterEnabled", false);

			string dfp = Registry.GetString("Filter/DateFilterPreset", null);
			// When no preset was ever stored, mDateFilterPreset keeps the enum's default value.
			// Otherwise the stored name is parsed back into the enum.
			if (dfp != null)
				mDateFilterPreset = (DateFilterPreset)System.Enum.Parse(typeof(DateFilterPreset), dfp);

			mFromDateTimeFilterSaved = Registry.GetDateTime("Filter/FromDateTimeFilter", null);
			mToDateTimeFilterSaved = Registry.GetDateTime("Filter/ToDateTimeFilter", null);

			base.LoadSettings();
		}
		#endregion //Registry
		#region LoadNotes
		/// <summary>
		/// Loads the editor with no data i.e. no new update to contents was found so we dont need to reload.
		/// </summary>
		protected virtual void LoadEmpty()
		{
			//clear the document.
			Document = null;

			// Clearing Document and re-running the opened handling leaves the grid empty without
			// starting a download.
			OnOpened();
		}

		/// <summary>
		/// Loads a not topic note.
		/// </summary>
		protected void LoadNoTopicNote()
		{
			SetEmptyNote(S.Get(75, "(there is no current topic)"));
		}

		/// <summary>
		/// Loads the empty note.
		/// </summary>
		protected override void LoadEmptyNote()
		{
			// The note tells the user why the grid is empty. With a current file, the server
			// simply returned no rows. Without one, the code separates two cases: no project
			// loaded at all, and a project whose primary target has Feedback off.
			if (FeedbackExplorerFile.CurrentFile != null)
				SetEmptyNote(S.Get(76, "(there is no data to display)"));
			else
			{
				Editor ed = CommandRouter.FindEditor(this);
				if (ed == null || ed.GetCurrentProject() == null)
					SetEmptyNote(S.Get(77, "(no project is loaded)"));
				else
					SetEmptyNote(S.Get(92, "(primary target doesn't have Feedback enabled)"));
			}
		}

		/// <summary>
		/// Loads the empty note.
		/// </summary>
		/// <param name="message">The message to show in the empty not.e</param>
		private void LoadEmptyChartNote(string message)
		{
			// Non-charting editors never create a Chart, so returning here keeps SetEmptyChartNote
			// from touching Chart.Parent.
			if (!CanSendToCharting)
				return;
			SetEmptyChartNote(message);
		}

		/// <summary>
		/// Sets the chart note from the message
		/// </summary>
		/// <param name="message">Message to display</param>
		private void SetEmptyChartNote(string message)
		{
			// The note control is created on first use and inserted at child index 0 of the
			// chart's parent, which puts it at the front of the z-order over the chart. Later
			// calls only restart it with the new message.
			if (EmptyChartNoteControl == null)
			{
				EmptyChartNoteControl = new EmptyEditorNoteControl();
				Chart.Parent.Controls.Add(EmptyChartNoteControl);
				Chart.Parent.Controls.SetChildIndex(EmptyChartNoteControl, 0);
			}

			EmptyChartNoteControl.Start(message);
		}

		/// <summary>
		/// Resets the empty chart note.
		/// </summary>
		private void ResetEmptyChartNote()
		{
			// Same guard as LoadEmptyChartNote. Without it, non-charting editors would have
			// nothing to stop.
			if (!CanSendToCharting)
				return;
			// Stop is skipped when no note was ever shown, since the control only exists after
			// SetEmptyChartNote.
			if (EmptyChartNoteControl != null)
				EmptyChartNoteControl.Stop();
		}


		#endregion //LoadNotes

		#endregion Methods
	}
}
