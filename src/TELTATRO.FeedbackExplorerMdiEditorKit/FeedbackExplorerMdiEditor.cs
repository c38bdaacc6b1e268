/*
 * The main window's editor: each feedback view is a tab. File > Open opens a .fbconf project in
 * the view that CreateEditor picks, the View menu opens each feedback view, and Properties of a
 * topic opens it as a Topic View tab. The file bar lists the open projects; the one chosen is
 * FeedbackExplorerFile.CurrentFile, and the shown view follows it through InitiateUpdate when the
 * application is idle.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.FeedbackExplorerGridViewEditorKit;
using TELTATRO.FeedbackExplorerMdiEditorApi;
using TELTATRO.FeedbackExplorerTopicEditorKit;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerMdiEditorKit
{
	public class FeedbackExplorerMdiEditor : Editor
	{
		#region Fields

		/// <summary>
		/// The tabs of the views.
		/// </summary>
		private TabControl mTabs;

		/// <summary>
		/// The list of open projects.
		/// </summary>
		private ToolStripComboBox mFileBar;

		/// <summary>
		/// True while the file bar is set from CurrentFile.
		/// </summary>
		private bool mSyncingFileBar;

		#endregion

		#region Constructors

		public FeedbackExplorerMdiEditor()
		{
			SupportsCharting = true;
		}

		#endregion

		#region Properties

		public override string TypeLabel
		{
			get { return "Feedback Explorer"; }
		}

		public override string RegistryRoot
		{
			get { return "FeedbackExplorerMdiEditor"; }
		}

		/// <summary>
		/// Gets the editor of the shown tab.
		/// </summary>
		public Editor ActiveEditor
		{
			get
			{
				TabPage page = mTabs.SelectedTab;
				return page == null || page.Controls.Count == 0 ? null : page.Controls[0] as Editor;
			}
		}

		protected override Control ContentControl
		{
			get { return mTabs; }
		}

		#endregion

		#region Init

		protected override void InitBody(Control body)
		{
			mTabs = new TabControl() { Dock = DockStyle.Fill };
			body.Controls.Add(mTabs);
			System.Windows.Forms.Application.Idle += Application_Idle;
		}

		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);
			Command.AddLabelTo(strip, "Project:");
			mFileBar = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
			mFileBar.SelectedIndexChanged += delegate
			{
				if (!mSyncingFileBar && mFileBar.SelectedItem != null)
					FeedbackExplorerFile.CurrentFile = (FeedbackExplorerFile)((DialogItem)mFileBar.SelectedItem).Key;
			};
			strip.Items.Add(mFileBar);
		}

		protected override void BuildMenuStrip(MenuStrip strip)
		{
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			new FileOpenCommand().AddTo(this, file.DropDown);
			new FileCloseCommand().AddTo(this, file.DropDown);
			Command.AddSeparatorTo(file.DropDown);
			new FileSaveCommand().AddTo(this, file.DropDown);
			new FileSaveToCommand().AddTo(this, file.DropDown);
			Command.AddSeparatorTo(file.DropDown);
			new FilePrintPageSetupCommand().AddTo(this, file.DropDown);
			new FilePrintPreviewCommand().AddTo(this, file.DropDown);
			new FilePrintCommand().AddTo(this, file.DropDown);

			ToolStripMenuItem view = new ToolStripMenuItem("&View");
			new ViewFeedbackCommand("Topics", typeof(FeedbackExplorerTopicsGridViewEditor)).AddTo(this, view.DropDown);
			new ViewFeedbackCommand("Comments", typeof(FeedbackExplorerCommentsGridViewEditor)).AddTo(this, view.DropDown);
			new ViewFeedbackCommand("CSH Calls", typeof(FeedbackExplorerCshCallsGridViewEditor)).AddTo(this, view.DropDown);
			new ViewFeedbackCommand("Searches With No Results", typeof(FeedbackExplorerNoSearchResultsGridViewEditor)).AddTo(this, view.DropDown);
			new ViewFeedbackCommand("Operating Systems", typeof(FeedbackExplorerOSStatisticsGridViewEditor)).AddTo(this, view.DropDown);
			new ViewFeedbackCommand("Browsers", typeof(FeedbackExplorerBrowserStatisticsGridViewEditor)).AddTo(this, view.DropDown);
			new ViewFeedbackCommand("Synonyms", typeof(FeedbackExplorerIndexingSynonymEditor)).AddTo(this, view.DropDown);

			foreach (ToolStripMenuItem menu in new ToolStripMenuItem[] { file, view })
			{
				menu.DropDownOpening += delegate { CommandRouter.UpdateUI(this); };
				strip.Items.Add(menu);
			}
		}

		#endregion

		#region Opening

		/// <summary>
		/// The editor for the url: a project opens in the Topics view, a topic in a Topic View.
		/// </summary>
		public static Editor CreateEditor(IUrl url)
		{
			return FeedbackExplorerGridViewEditor.CreateEditor(url) ?? FeedbackExplorerTopicEditor.CreateEditor(url);
		}

		/// <summary>
		/// Opens a project in a new tab and adds it to the file bar.
		/// </summary>
		protected override void Open1(IUrl url)
		{
			if (OpenContainedEditor(url) == null)
			{
				UA.ReportException(string.Format("Unable to open {0}: it is not a Feedback Explorer project.", url));
				return;
			}
			FeedbackExplorerFile project = FeedbackExplorerFile.CurrentFile;
			mSyncingFileBar = true;
			mFileBar.Items.Add(new DialogItem(project, Path.GetFileNameWithoutExtension(url.ToFileSystemPath())));
			mFileBar.SelectedIndex = mFileBar.Items.Count - 1;
			mSyncingFileBar = false;
		}

		/// <summary>
		/// Opens the url in a new tab.
		/// </summary>
		public override Editor OpenContainedEditor(IUrl url)
		{
			Editor editor = CreateEditor(url);
			if (editor == null)
				return null;
			AddTab(editor, editor.TypeLabel + ": " + Path.GetFileName(url.ToFileSystemPath()));
			editor.Init();
			editor.Open(url);
			editor.Run();
			return editor;
		}

		/// <summary>
		/// Shows the view of the type, opening it when no tab shows it.
		/// </summary>
		public Editor ShowView(Type editorType)
		{
			foreach (TabPage page in mTabs.TabPages)
			{
				Editor shown = (Editor)page.Controls[0];
				if (shown.GetType() == editorType && shown.CurrentUrl == null)
				{
					mTabs.SelectedTab = page;
					return shown;
				}
			}
			Editor editor = (Editor)Activator.CreateInstance(editorType);
			AddTab(editor, editor.TypeLabel);
			editor.Init();
			editor.Run();
			return editor;
		}

		private void AddTab(Editor editor, string text)
		{
			TabPage page = new TabPage(text);
			editor.Dock = DockStyle.Fill;
			page.Controls.Add(editor);
			mTabs.TabPages.Add(page);
			mTabs.SelectedTab = page;
		}

		#endregion

		#region Commands

		/// <summary>
		/// The shown view answers first.
		/// </summary>
		public override IResponder GetFirstResponder()
		{
			Editor active = ActiveEditor;
			return active == null ? this : active.GetFirstResponder();
		}

		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is FileOpenCommand)
			{
				if (cc.InUpdate)
				{
					cc.Enabled = true;
					return true;
				}
				using (OpenFileDialog dlg = new OpenFileDialog() { Filter = "Feedback Explorer Projects (*.fbconf)|*.fbconf" })
					if (dlg.ShowDialog(this) == DialogResult.OK)
						Open(new Url(dlg.FileName));
				return true;
			}
			if (cc.Command is ViewFeedbackCommand)
			{
				if (cc.InUpdate)
					cc.Enabled = true;
				else
					ShowView(((ViewFeedbackCommand)cc.Command).EditorType);
				return true;
			}
			if (cc.Command is FileCloseCommand)
			{
				// Reached only when no view is shown: the main window is not closed from here.
				cc.Enabled = false;
				return true;
			}
			return base.OnCommand(cc);
		}

		#endregion

		#region Idle

		/// <summary>
		/// The file bar shows CurrentFile, and the shown view follows it.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			if (IsDisposed)
				return;
			mSyncingFileBar = true;
			foreach (DialogItem item in mFileBar.Items)
				if (item.Key == FeedbackExplorerFile.CurrentFile && mFileBar.SelectedItem != item)
					mFileBar.SelectedItem = item;
			mSyncingFileBar = false;

			Editor active = ActiveEditor;
			if (active == null)
				return;
			IUIUpdateConsumer consumer = active as IUIUpdateConsumer;
			if (consumer != null)
				consumer.InitiateUpdate();
			CommandRouter.UpdateUI(active);
		}

		protected override void Dispose(bool disposing)
		{
			System.Windows.Forms.Application.Idle -= Application_Idle;
			base.Dispose(disposing);
		}

		#endregion
	}
}

namespace TELTATRO.InstallFeedbackExplorerKit
{
	using Microsoft.Win32;

	/// <summary>
	/// Registers the .fbconf file type for this program.
	/// </summary>
	public static class FeedbackExplorerFileExtensions
	{
		public static void Install()
		{
			string exe = System.Reflection.Assembly.GetEntryAssembly() == null ? "" : System.Reflection.Assembly.GetEntryAssembly().Location;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.fbconf"))
				key.SetValue("", "FeedbackExplorer.Project");
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\FeedbackExplorer.Project"))
			{
				key.SetValue("", "Feedback Explorer Project");
				using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
					command.SetValue("", string.Format("\"{0}\" \"%1\"", exe));
			}
		}
	}
}
