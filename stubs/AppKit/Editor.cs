/*
 * Stand-in for the application framework's editors (TELTATRO.AppKit): an editor is a control with
 * an optional tool strip, info bar and context menu around its body. Init loads its settings,
 * builds the body, the strips and the info bar, then its capabilities; Run starts the automatic
 * download of a view that shows no file; Open reads a file and calls OnOpened. An editor without
 * tool strips offers its standard items in its context menu. Downloads run in
 * the background and come back through OpenDownloadedDocument on the UI thread. Standard commands
 * (info bar, save, save to, print, close, properties) are answered here. Settings are kept per
 * RegistryRoot in the user's registry, so they survive a restart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// Implemented by views that refresh themselves when the application is idle.
	/// </summary>
	public interface IUIUpdateConsumer
	{
		void InitiateUpdate();
	}

	/// <summary>
	/// An editor or view.
	/// </summary>
	public class Editor : UserControl, IResponder
	{
		#region Fields

		protected XmlDocument mDocument;
		private Panel mBody;
		private InfoBar mInfoBar;
		private ToolStrip mToolStrip;
		private ContextMenuStrip mContextMenu;
		private EmptyEditorNoteControl mEmptyNote;
		private CustomBackgroundWorker mDownload;
		private EditorSettings mRegistry;
		private bool mComponent;
		private PageSettings mPageSettings;
		private Dictionary<PropertyPath, object> mProperties = new Dictionary<PropertyPath, object>();
		internal readonly List<ToolStripItem> CommandItems = new List<ToolStripItem>();

		#endregion

		public Editor()
		{
			CanUseToolStrips = true;
		}

		#region Properties

		public IUrl CurrentUrl { get; private set; }

		public XmlDocument Document
		{
			get { return mDocument; }
			set { mDocument = value; }
		}

		public string HelpSystemCSHID { get; set; }
		public bool SyncronizePaneImage { get; set; }
		public bool EnableInfoBar { get; set; }
		public bool HideExtension { get; set; }
		public bool CanSave { get; set; }
		public bool CanSaveTo { get; set; }
		public bool CanSaveAs { get; set; }
		public bool CanOpenFiles { get; set; }
		public bool CanReload { get; set; }
		public bool CanAutoReload { get; set; }
		public bool CanPrint { get; set; }
		public bool CanPrintPageSetup { get; set; }
		public bool CanPrintPreview { get; set; }
		public bool CanAdd { get; set; }
		public bool CanDelete { get; set; }
		public bool CanPaste { get; set; }
		public bool CanUsePanes { get; set; }
		public bool CanUseToolStrips { get; set; }
		public bool SupportsCharting { get; set; }
		public Editor ParentEditor { get; set; }

		public bool CanClose
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating if a menu strip carries this editor's commands.
		/// </summary>
		public bool CanUseMenuStrip
		{
			get { return MenuStrip != null; }
		}

		internal MenuStrip MenuStrip { get; set; }

		/// <summary>
		/// The outermost editor this editor sits in.
		/// </summary>
		public Editor RootEditor
		{
			get
			{
				Editor root = this;
				for (Editor e = CommandRouter.FindEditor(Parent); e != null; e = CommandRouter.FindEditor(e.Parent))
					root = e;
				return root;
			}
		}

		public EditorSettings Registry
		{
			get
			{
				if (mRegistry == null)
					mRegistry = new EditorSettings(RegistryRoot);
				return mRegistry;
			}
		}

		public ExecContext ExecContext
		{
			get { return new ExecContext(this); }
		}

		public InfoBar InfoBar
		{
			get { return mInfoBar; }
		}

		public Control EditorBody
		{
			get { return mBody; }
		}

		public virtual string TypeLabel
		{
			get { return GetType().Name; }
		}

		public virtual string RegistryRoot
		{
			get { return GetType().Name; }
		}

		public virtual string ClosePromptTitle
		{
			get { return TypeLabel; }
		}

		public virtual bool CanRunProperties
		{
			get { return false; }
		}

		public virtual bool UseRowNodes
		{
			get { return true; }
		}

		/// <summary>
		/// The control that the empty note covers.
		/// </summary>
		protected virtual Control ContentControl
		{
			get { return mBody; }
		}

		#endregion

		#region Life cycle

		/// <summary>
		/// Marks this editor as a part of another window: it downloads only when told to.
		/// </summary>
		public void PreInitAsComponent()
		{
			mComponent = true;
		}

		public virtual void Init()
		{
			LoadSettings();
			mBody = new Panel() { Dock = DockStyle.Fill };
			Controls.Add(mBody);
			InitBody(mBody);
			if (EnableInfoBar)
			{
				mInfoBar = new InfoBar();
				Controls.Add(mInfoBar);
				InitInfoBar();
			}
			if (CanUseToolStrips)
			{
				mToolStrip = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden };
				Controls.Add(mToolStrip);
				BuildStandardToolStripItems(mToolStrip);
			}
			// An editor without tool strips offers its standard items in its context menu.
			mContextMenu = new ContextMenuStrip();
			if (!CanUseToolStrips)
				BuildStandardToolStripItems(mContextMenu);
			BuildContextMenu(mContextMenu);
			mContextMenu.Opening += delegate { CommandRouter.UpdateUI(this); };
			if (mContextMenu.Items.Count > 0)
				ContentControl.ContextMenuStrip = mContextMenu;
			PostInitCapabilities();
		}

		/// <summary>
		/// Builds the body of the editor.
		/// </summary>
		protected virtual void InitBody(Control body)
		{
		}

		/// <summary>
		/// Starts the editor: a view that shows no file downloads its content.
		/// </summary>
		public void Run()
		{
			if (!mComponent && CurrentUrl == null)
				OnAutoDownload();
			CommandRouter.UpdateUI(this);
		}

		protected virtual void LoadSettings()
		{
		}

		/// <summary>
		/// Sets what the editor can do once it is built; by default it can do nothing more.
		/// </summary>
		protected virtual void PostInitCapabilities()
		{
		}

		protected virtual void BuildStandardToolStripItems(ToolStrip strip)
		{
			if (EnableInfoBar)
				new ViewToggleShowInfoBarCommand().AddTo(this, strip);
		}

		protected virtual void BuildContextMenu(ToolStrip strip)
		{
		}

		/// <summary>
		/// Adds this editor's menus to the main window's menu strip.
		/// </summary>
		protected internal virtual void BuildMenuStrip(MenuStrip strip)
		{
		}

		protected virtual void InitInfoBar()
		{
			mInfoBar.InfoText = TypeLabel;
		}

		/// <summary>
		/// Opens the url: it becomes CurrentUrl, Open1 reads it, then OnOpened runs.
		/// </summary>
		public void Open(IUrl url)
		{
			CurrentUrl = url;
			Open1(url);
			OnOpened();
		}

		/// <summary>
		/// Reads the url's file as this editor's document.
		/// </summary>
		protected virtual void Open1(IUrl url)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(url.ToFileSystemPath());
			Document = doc;
		}

		protected virtual void OnOpened()
		{
			CommandRouter.UpdateUI(this);
		}

		public virtual bool Opens(string openAs)
		{
			return false;
		}

		/// <summary>
		/// A view that shows no file fills itself here.
		/// </summary>
		protected virtual void OnAutoDownload()
		{
			OnOpened();
		}

		/// <summary>
		/// Runs the worker in the background; OpenDownloadedDocument gets it on the UI thread. A
		/// newer download replaces an older one, whose result is dropped.
		/// </summary>
		public void BeginDownloadDocument(CustomBackgroundWorker w)
		{
			mDownload = w;
			w.RunWorkerCompleted += delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
			{
				if (w != mDownload || IsDisposed)
					return;
				mDownload = null;
				if (e.Error != null)
				{
					SetEmptyNote(e.Error.Message);
					UA.ReportException(string.Format("Unable to download from the server:\n\n{0}", e.Error.Message));
				}
				else
					OpenDownloadedDocument(w);
				w.Dispose();
			};
			Workers.Start(w);
		}

		protected virtual void OpenDownloadedDocument(CustomBackgroundWorker w)
		{
			Document = ((OpenXmlDocumentCustomBackgroundWorker)w).Document;
			OnOpened();
		}

		/// <summary>
		/// Closes this editor and the tab or window that holds it.
		/// </summary>
		public bool PerformClose()
		{
			Control host = Parent;
			if (host is Form)
				((Form)host).Close();
			else if (host is TabPage)
			{
				// Mono's tab control moves the focus through a stale index when the page that holds it
				// goes, and leaves the page that takes its place hidden: it takes the focus first, and
				// shows that page after.
				TabControl tabs = (TabControl)host.Parent;
				tabs.Focus();
				host.Dispose();
				if (tabs.SelectedTab != null)
					tabs.SelectedTab.Show();
			}
			else
				Dispose();
			return true;
		}

		#endregion

		#region Notes

		public void SetEmptyNote(string text)
		{
			if (mEmptyNote == null)
			{
				mEmptyNote = new EmptyEditorNoteControl();
				ContentControl.Parent.Controls.Add(mEmptyNote);
				ContentControl.Parent.Controls.SetChildIndex(mEmptyNote, 0);
			}
			mEmptyNote.Start(text);
		}

		protected void HideEmptyNote()
		{
			if (mEmptyNote != null)
				mEmptyNote.Stop();
		}

		protected virtual void LoadEmptyNote()
		{
			SetEmptyNote("(there is nothing to display)");
		}

		#endregion

		#region Commands

		/// <summary>
		/// The editor that holds the focused control, else this editor.
		/// </summary>
		public virtual IResponder GetFirstResponder()
		{
			Control c = this;
			while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null)
				c = ((ContainerControl)c).ActiveControl;
			return CommandRouter.FindEditor(c) ?? this;
		}

		public virtual bool OnCommand(CommandContext cc)
		{
			if (cc.Command is ViewToggleShowInfoBarCommand)
			{
				if (cc.InUpdate)
				{
					cc.Enabled = mInfoBar != null;
					cc.Checked = mInfoBar != null && mInfoBar.Visible;
				}
				else
					mInfoBar.Visible = !mInfoBar.Visible;
				return true;
			}
			if (cc.Command is FileSaveCommand)
			{
				if (cc.InUpdate)
					cc.Enabled = CanSave && CurrentUrl != null && Document != null;
				else
					SaveTo(CurrentUrl);
				return true;
			}
			if (cc.Command is FileSaveToCommand || cc.Command is FileSaveAsCommand)
			{
				if (cc.InUpdate)
				{
					cc.Enabled = cc.Command is FileSaveToCommand ? CanSaveTo : CanSaveAs;
					return true;
				}
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					InitSaveFileDialog(dlg);
					if (dlg.ShowDialog(this) == DialogResult.OK)
						Report(delegate { SaveTo(new Url(dlg.FileName) { Tag = cc.Command }); });
				}
				return true;
			}
			if (cc.Command is FilePrintCommand || cc.Command is FilePrintPreviewCommand || cc.Command is FilePrintPageSetupCommand)
				return OnPrintCommand(cc);
			if (cc.Command is FileCloseCommand)
				return OnFileCloseCommand(cc);
			if (cc.Command is EditPropertiesCommand)
				return OnEditPropertiesCommand(cc);
			return false;
		}

		protected virtual bool OnFileCloseCommand(CommandContext cc)
		{
			if (cc.InUpdate)
				cc.Enabled = CanClose;
			else
				cc.Aborted = !PerformClose();
			return true;
		}

		protected virtual bool OnEditPropertiesCommand(CommandContext cc)
		{
			return false;
		}

		/// <summary>
		/// Runs the action and reports a failure to the user.
		/// </summary>
		private static void Report(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				UA.ReportException(ex.Message);
			}
		}

		#endregion

		#region Save and print

		protected virtual void InitSaveFileDialog(SaveFileDialog dlg)
		{
			dlg.Filter = "All Files (*.*)|*.*";
		}

		public virtual MemoryStream SaveToMemory(IUrl url)
		{
			if (Document == null)
				throw new NotSupportedException();
			MemoryStream ms = new MemoryStream();
			Document.Save(ms);
			return ms;
		}

		public virtual bool SaveTo(IUrl url)
		{
			File.WriteAllBytes(url.ToFileSystemPath(), SaveToMemory(url).ToArray());
			return true;
		}

		private bool OnPrintCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = cc.Command is FilePrintCommand ? CanPrint : cc.Command is FilePrintPreviewCommand ? CanPrintPreview : CanPrintPageSetup;
				return true;
			}
			Report(delegate
			{
				using (PrintDocument pd = new PrintDocument())
				{
					if (mPageSettings != null)
						pd.DefaultPageSettings = mPageSettings;
					pd.PrintPage += OnPrintPage;
					if (cc.Command is FilePrintPreviewCommand)
						ShowPrintPreview();
					else if (cc.Command is FilePrintPageSetupCommand)
					{
						using (PageSetupDialog dlg = new PageSetupDialog() { Document = pd })
							if (dlg.ShowDialog(this) == DialogResult.OK)
								mPageSettings = pd.DefaultPageSettings;
					}
					else
					{
						using (PrintDialog dlg = new PrintDialog() { Document = pd })
							if (dlg.ShowDialog(this) == DialogResult.OK)
								pd.Print();
					}
				}
			});
			return true;
		}

		/// <summary>
		/// Draws the page onto a letter-sized sheet with one-inch margins, at one pixel per
		/// hundredth of an inch, and shows it; no printer is needed.
		/// </summary>
		private void ShowPrintPreview()
		{
			using (Bitmap page = new Bitmap(850, 1100))
			using (Dialog preview = new Dialog() { Text = "Print Preview", ClientSize = new Size(520, 660) })
			{
				using (Graphics g = Graphics.FromImage(page))
				{
					g.Clear(Color.White);
					OnPrintPage(this, new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), mPageSettings));
				}
				preview.Controls.Add(new PictureBox() { Name = "mPage", Image = page, Bounds = new Rectangle(0, 0, 520, 625), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, SizeMode = PictureBoxSizeMode.Zoom, BackColor = SystemColors.AppWorkspace });
				Button close = new Button() { Name = "mCancel", Text = "Close", Bounds = new Rectangle(433, 631, 75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
				preview.Controls.Add(close);
				preview.CancelButton = close;
				preview.Run(this);
			}
		}

		protected virtual void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			e.HasMorePages = false;
		}

		#endregion

		#region Properties bag, projects, charting

		public virtual object GetDefaultValue(PropertyPath path, object defValue)
		{
			return defValue;
		}

		public virtual void SetProperty(PropertyPath path, object value)
		{
			mProperties[path] = value;
		}

		public virtual object TryGetProperty(PropertyPath path, object defValue)
		{
			object value;
			return mProperties.TryGetValue(path, out value) ? value : GetDefaultValue(path, defValue);
		}

		/// <summary>
		/// The authoring project the editor works on; this program has none.
		/// </summary>
		public object GetCurrentProject()
		{
			return null;
		}

		public IChartingController LoadChartingController()
		{
			return new ChartingController();
		}

		/// <summary>
		/// Opens the url in an editor inside the root editor.
		/// </summary>
		public virtual Editor OpenContainedEditor(IUrl url)
		{
			return RootEditor == this ? null : RootEditor.OpenContainedEditor(url);
		}

		#endregion
	}

	/// <summary>
	/// Tabbed pages as an editor.
	/// </summary>
	public class PropertiesEditor : Editor
	{
		private PropertiesDialog mPropertiesDialog = new PropertiesDialog();

		public PropertiesDialog PropertiesDialog
		{
			get { return mPropertiesDialog; }
		}

		public string StartupPage { get; set; }

		protected virtual void LoadPropertyPages()
		{
		}

		protected override void InitBody(Control body)
		{
			mPropertiesDialog.Embed(body);
			LoadPropertyPages();
		}

		/// <summary>
		/// The pages are initialized once the editor has been opened.
		/// </summary>
		protected override void OnOpened()
		{
			base.OnOpened();
			mPropertiesDialog.InitPages(StartupPage);
		}
	}

	/// <summary>
	/// The line of text above an editor that tells what it shows.
	/// </summary>
	public class InfoBar : Label
	{
		public InfoBar()
		{
			Dock = DockStyle.Top;
			AutoSize = false;
			Height = 36;
			Padding = new Padding(6, 4, 6, 4);
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
		}

		public string InfoText
		{
			get { return Text; }
			set { Text = value; }
		}
	}

	/// <summary>
	/// A note over an editor's content that tells why it is empty.
	/// </summary>
	public class EmptyEditorNoteControl : Label
	{
		public EmptyEditorNoteControl()
		{
			Dock = DockStyle.Fill;
			TextAlign = ContentAlignment.MiddleCenter;
			ForeColor = SystemColors.GrayText;
			BackColor = SystemColors.Window;
			Visible = false;
		}

		public void Start(string message)
		{
			Text = message;
			Visible = true;
			BringToFront();
		}

		public void Stop()
		{
			Visible = false;
		}
	}

	/// <summary>
	/// An editor's settings, kept in the user's registry under the application's and the
	/// editor's keys. An empty stored value reads as absent.
	/// </summary>
	public class EditorSettings
	{
		private readonly string mPath;

		public EditorSettings(string registryRoot)
		{
			string app = Application.Shared == null ? "Shared" : Application.Shared.RegistryRoot;
			mPath = string.Format(@"Software\TorbeTra\{0}\{1}", app, registryRoot);
		}

		public string GetString(string key, string def)
		{
			using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(mPath))
			{
				string s = k == null ? null : k.GetValue(key) as string;
				return string.IsNullOrEmpty(s) ? def : s;
			}
		}

		public bool GetBool(string key, bool def)
		{
			bool v;
			return bool.TryParse(GetString(key, null), out v) ? v : def;
		}

		public int GetInt(string key, int def)
		{
			int v;
			return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public DateTime? GetDateTime(string key, DateTime? def)
		{
			DateTime v;
			return DateTime.TryParse(GetString(key, null), out v) ? v : def;
		}

		public T GetEnumValue<T>(string key, T def) where T : struct
		{
			T v;
			return Enum.TryParse(GetString(key, null), out v) ? v : def;
		}

		public void Set(string key, object value)
		{
			using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(mPath))
				k.SetValue(key, Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");
		}
	}
}
