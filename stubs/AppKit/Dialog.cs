/*
 * Stand-in for the application framework's dialogs (TELTATRO.AppKit): Dialog runs modally or as
 * a page embedded in another window; it calls OnDialogInit once, OnUpdateUI after init and after
 * each change of a control's value, OnControlClicked for buttons, and closes with OK (after
 * OnValidateInput and OnAcceptInput) or Cancel when the buttons named mOK and mCancel are clicked.
 * Also the progress dialog that runs a worker, the properties dialog of tab pages whose
 * sync_attribute_ fields are filled from an XML node, message boxes, and a plain browser control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.GridViewEditorKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A dialog or dialog page.
	/// </summary>
	public class Dialog : Form
	{
		private bool mInitialized;

		public Dialog()
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
		}

		#region Properties

		public bool PreviewMode { get; set; }

		public string HelpSystemCSHID { get; set; }

		public ExecContext ExecContext
		{
			get { return new ExecContext(this); }
		}

		#endregion

		#region Overridables

		public virtual void InitLocalizedStrings()
		{
		}

		protected virtual void OnDialogInit(EventArgs e)
		{
		}

		protected virtual void OnDialogVisible(EventArgs e)
		{
		}

		protected virtual void OnDialogActivated(EventArgs e)
		{
		}

		protected virtual void OnAcceptInput(EventArgs e)
		{
		}

		protected virtual void OnValidateInput(CancelEventArgs e)
		{
		}

		/// <summary>
		/// mOK validates, accepts and closes with OK; mCancel closes with Cancel.
		/// </summary>
		protected virtual bool OnControlClicked(Control c)
		{
			if (c.Name == "mOK")
			{
				if (Accept() && Modal)
					DialogResult = DialogResult.OK;
				else if (Modal)
					DialogResult = DialogResult.None;
				return true;
			}
			if (c.Name == "mCancel")
			{
				DialogResult = DialogResult.Cancel;
				return true;
			}
			return false;
		}

		protected virtual void OnUpdateUI(Control c)
		{
		}

		#endregion

		#region Running

		/// <summary>
		/// Shows the dialog modally.
		/// </summary>
		public DialogResult Run(IWin32Window owner)
		{
			InitDialog();
			return ShowDialog(owner);
		}

		/// <summary>
		/// Initializes the dialog once: strings, OnDialogInit, control events, OnUpdateUI.
		/// </summary>
		internal void InitDialog()
		{
			if (mInitialized)
				return;
			mInitialized = true;
			InitLocalizedStrings();
			OnDialogInit(EventArgs.Empty);
			HookControls(this);
			OnUpdateUI(null);
		}

		/// <summary>
		/// Validates and accepts the input; false when validation refused it.
		/// </summary>
		internal virtual bool Accept()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnValidateInput(e);
			if (e.Cancel)
				return false;
			OnAcceptInput(EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Tells an embedded page that it has been shown and activated.
		/// </summary>
		internal void ShowPage()
		{
			OnDialogVisible(EventArgs.Empty);
			OnDialogActivated(EventArgs.Empty);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			OnDialogVisible(e);
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			OnDialogActivated(e);
		}

		private void HookControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				Control control = c;
				if (c is Editor)
					continue;
				if (c is ButtonBase && !(c is CheckBox) && !(c is RadioButton))
					c.Click += delegate { OnControlClicked(control); };
				else if (c is CheckBox)
					((CheckBox)c).CheckedChanged += delegate { OnUpdateUI(control); };
				else if (c is RadioButton)
					((RadioButton)c).CheckedChanged += delegate { OnUpdateUI(control); };
				else if (c is ListBox)
					((ListBox)c).SelectedIndexChanged += delegate { OnUpdateUI(control); };
				else if (c is ComboBox)
					((ComboBox)c).SelectedIndexChanged += delegate { OnUpdateUI(control); };
				else if (c is DateTimePicker)
					HookPicker((DateTimePicker)c);
				else if (c is NumericUpDown)
					((NumericUpDown)c).ValueChanged += delegate { OnUpdateUI(control); };
				else if (c is TextBoxBase)
					c.TextChanged += delegate { OnUpdateUI(control); };
				HookControls(c);
			}
		}

		/// <summary>
		/// Runs OnUpdateUI when the picker's value changes, and when a click or key ticks or clears its
		/// check box, which raises no event under Mono; the picker is then repainted, which Mono leaves
		/// undone after a key.
		/// </summary>
		private void HookPicker(DateTimePicker picker)
		{
			bool isChecked = picker.Checked;
			Action changed = delegate
			{
				if (picker.Checked == isChecked)
					return;
				isChecked = picker.Checked;
				OnUpdateUI(picker);
				picker.Invalidate();
			};
			picker.ValueChanged += delegate { isChecked = picker.Checked; OnUpdateUI(picker); };
			picker.MouseUp += delegate { changed(); };
			picker.KeyUp += delegate { changed(); };
		}

		#endregion

		#region Helpers

		/// <summary>
		/// The editor this dialog page sits in.
		/// </summary>
		public Editor FindCallerEditor()
		{
			return CommandRouter.FindEditor(Parent);
		}

		/// <summary>
		/// Puts the replacement where the old control was.
		/// </summary>
		public void ReplaceControl(Control old, Control replacement)
		{
			Control parent = old.Parent;
			int index = parent.Controls.GetChildIndex(old);
			replacement.Bounds = old.Bounds;
			replacement.Anchor = old.Anchor;
			replacement.Dock = old.Dock;
			replacement.TabIndex = old.TabIndex;
			parent.Controls.Remove(old);
			parent.Controls.Add(replacement);
			parent.Controls.SetChildIndex(replacement, index);
		}

		public void StartBackgroundWorker(CustomBackgroundWorker w)
		{
			Workers.Start(w);
		}

		/// <summary>
		/// The entries of a list box or combo box; null for any other control.
		/// </summary>
		private static System.Collections.IList ListItems(Control c)
		{
			if (c is ListBox)
				return ((ListBox)c).Items;
			return c is ComboBox ? ((ComboBox)c).Items : null;
		}

		public void AddList(Control c, DialogItemList items, bool selectFirst)
		{
			System.Collections.IList target = ListItems(c);
			target.Clear();
			foreach (DialogItem item in items)
				target.Add(item);
			if (selectFirst && items.Count > 0)
				((ListControl)c).SelectedIndex = 0;
		}

		public void SetControl(Control c, object value)
		{
			System.Collections.IList items = ListItems(c);
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
					if (object.Equals(((DialogItem)items[i]).Key, value))
						((ListControl)c).SelectedIndex = i;
			}
			else if (c is DateTimePicker)
			{
				if (value is DateTime)
					((DateTimePicker)c).Value = (DateTime)value;
			}
			else if (c is CheckBox)
				((CheckBox)c).Checked = (bool)value;
			else if (c is NumericUpDown)
				((NumericUpDown)c).Value = Convert.ToDecimal(value);
			else
				c.Text = value == null ? "" : value.ToString();
		}

		public object GetControl(Control c)
		{
			System.Collections.IList items = ListItems(c);
			if (items != null)
			{
				int index = ((ListControl)c).SelectedIndex;
				return index < 0 ? null : ((DialogItem)items[index]).Key;
			}
			if (c is DateTimePicker)
			{
				DateTimePicker p = (DateTimePicker)c;
				return p.ShowCheckBox && !p.Checked ? (object)null : p.Value;
			}
			if (c is CheckBox)
				return ((CheckBox)c).Checked;
			if (c is NumericUpDown)
				return ((NumericUpDown)c).Value;
			return c.Text;
		}

		#endregion
	}

	/// <summary>
	/// Starts workers so that their completion comes back on the UI thread.
	/// </summary>
	internal static class Workers
	{
		public static void Start(BackgroundWorker w)
		{
			if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			w.RunWorkerAsync();
		}
	}

	/// <summary>
	/// Runs a worker while showing progress; closes with OK when it ends, reports its error.
	/// </summary>
	public class ThreadProgressDialog : Dialog
	{
		private Button mCancel;
		private Exception mError;

		public ThreadProgressDialog()
		{
			ProgressBar bar = new ProgressBar() { Style = ProgressBarStyle.Marquee, Bounds = new Rectangle(12, 12, 320, 20) };
			mCancel = new Button() { Name = "mCancel", Text = "Cancel", Bounds = new Rectangle(257, 42, 75, 23) };
			ClientSize = new Size(344, 77);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			Controls.Add(bar);
			Controls.Add(mCancel);
		}

		public CustomBackgroundWorker BackgroundWorker { get; set; }

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			mCancel.Text = SharedStrings.DialogCancel;
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			BackgroundWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			Workers.Start(BackgroundWorker);
		}

		private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (IsDisposed || !Visible)
				return;
			mError = e.Error;
			DialogResult = e.Error == null ? DialogResult.OK : DialogResult.Abort;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (mError != null)
				UA.ReportException(mError.Message);
		}
	}

	/// <summary>
	/// Tab pages in a dialog, or in an editor when it is embedded.
	/// </summary>
	public class PropertiesDialog : Dialog
	{
		private TabControl mTabs = new TabControl() { Dock = DockStyle.Fill };
		private Panel mButtons = new Panel() { Dock = DockStyle.Bottom, Size = new Size(460, 35) };
		private System.Collections.Generic.Dictionary<string, Dialog> mPages = new System.Collections.Generic.Dictionary<string, Dialog>();

		public PropertiesDialog()
		{
			Text = "Properties";
			ClientSize = new Size(460, 340);
			Button ok = new Button() { Name = "mOK", Text = SharedStrings.DialogOK, Anchor = AnchorStyles.Right | AnchorStyles.Top, Bounds = new Rectangle(292, 6, 75, 23) };
			Button cancel = new Button() { Name = "mCancel", Text = SharedStrings.DialogCancel, Anchor = AnchorStyles.Right | AnchorStyles.Top, Bounds = new Rectangle(373, 6, 75, 23) };
			mButtons.Controls.Add(ok);
			mButtons.Controls.Add(cancel);
			CancelButton = cancel;
			Controls.Add(mTabs);
			Controls.Add(mButtons);
			mTabs.SelectedIndexChanged += delegate
			{
				if (mTabs.SelectedTab != null && mInitPages)
					((Dialog)mTabs.SelectedTab.Tag).ShowPage();
			};
		}

		private bool mInitPages;

		/// <summary>
		/// The XML node whose attributes fill the pages' sync_attribute_ fields.
		/// </summary>
		internal XmlNode Node { get; set; }

		public void AddPage(Dialog page)
		{
			AddPage(page, page.Name);
		}

		public void AddPage(Dialog page, string name)
		{
			TabPage tab = new TabPage(page.Text) { Tag = page };
			page.TopLevel = false;
			page.FormBorderStyle = FormBorderStyle.None;
			page.Dock = DockStyle.Fill;
			tab.Controls.Add(page);
			page.Visible = true;
			mTabs.TabPages.Add(tab);
			mPages[name] = page;
		}

		public Dialog FindPage(string name)
		{
			Dialog page;
			return mPages.TryGetValue(name, out page) ? page : null;
		}

		/// <summary>
		/// Makes this the body of an editor, without OK and Cancel.
		/// </summary>
		internal void Embed(Control parent)
		{
			TopLevel = false;
			FormBorderStyle = FormBorderStyle.None;
			Dock = DockStyle.Fill;
			mButtons.Visible = false;
			parent.Controls.Add(this);
			Visible = true;
		}

		/// <summary>
		/// Initializes every page, fills its fields and shows the startup page.
		/// </summary>
		internal void InitPages(string startupPage)
		{
			foreach (TabPage tab in mTabs.TabPages)
			{
				Dialog page = (Dialog)tab.Tag;
				page.InitDialog();
				tab.Text = page.Text;
				if (Node != null)
					FillFields(page, Node);
			}
			mInitPages = true;
			Dialog start = startupPage == null ? null : FindPage(startupPage);
			if (start != null && mTabs.SelectedTab != start.Parent)
				mTabs.SelectedTab = (TabPage)start.Parent;
			else if (mTabs.SelectedTab != null)
				((Dialog)mTabs.SelectedTab.Tag).ShowPage();
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			InitPages(null);
		}

		internal override bool Accept()
		{
			foreach (Dialog page in mPages.Values)
				if (!page.Accept())
					return false;
			return base.Accept();
		}

		private static void FillFields(Control parent, XmlNode node)
		{
			foreach (Control c in parent.Controls)
			{
				if (c.Name.StartsWith("sync_attribute_"))
				{
					string name = c.Name.Substring("sync_attribute_".Length);
					XmlAttribute a = node.Attributes[name];
					XmlNode child = node[name];
					c.Text = a != null ? a.Value : child != null ? child.InnerText : "";
				}
				FillFields(c, node);
			}
		}
	}

	/// <summary>
	/// A message with OK, or a question with Yes and No.
	/// </summary>
	internal class MessageDialog : Dialog
	{
		public MessageDialog(string message, bool question)
		{
			Text = System.Windows.Forms.Application.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			Label label = new Label() { Name = "mMessage", Text = message, Location = new Point(12, 12) };
			Size size = TextRenderer.MeasureText(message, label.Font, new Size(420, 0), TextFormatFlags.WordBreak);
			label.Size = size;
			Controls.Add(label);
			int top = 24 + size.Height;
			ClientSize = new Size(Math.Max(250, size.Width + 24), top + 35);
			Button ok = new Button() { Name = "mOK", Text = question ? "Yes" : SharedStrings.DialogOK, Bounds = new Rectangle(ClientSize.Width - (question ? 168 : 87), top, 75, 23) };
			Controls.Add(ok);
			AcceptButton = ok;
			if (question)
			{
				Button no = new Button() { Name = "mCancel", Text = "No", Bounds = new Rectangle(ClientSize.Width - 87, top, 75, 23) };
				Controls.Add(no);
				CancelButton = no;
			}
			else
				CancelButton = ok;
		}
	}

	/// <summary>
	/// Messages and questions to the user.
	/// </summary>
	public static class UA
	{
		private static string mFormatted;

		public static void ReportException(string message)
		{
			using (MessageDialog dlg = new MessageDialog(message, false))
				dlg.Run(null);
		}

		public static void Format(string format, params object[] args)
		{
			mFormatted = string.Format(format, args);
		}

		/// <summary>
		/// Asks the question last set by Format.
		/// </summary>
		public static bool ConfirmYesNo()
		{
			return ConfirmYesNo(mFormatted);
		}

		public static bool ConfirmYesNo(string message)
		{
			using (MessageDialog dlg = new MessageDialog(message, true))
				return dlg.Run(null) == DialogResult.OK;
		}
	}

	public static class SharedStrings
	{
		public static string DialogOK
		{
			get { return "OK"; }
		}

		public static string DialogCancel
		{
			get { return "Cancel"; }
		}
	}

	/// <summary>
	/// A plain stand-in for the framework's browser control: it holds the address it is pointed
	/// at and shows it; no page is rendered.
	/// </summary>
	public class CustomWebBrowser : UserControl
	{
		private TextBox mAddress = new TextBox() { Dock = DockStyle.Top, ReadOnly = true };
		private Label mDocument = new Label() { Dock = DockStyle.Fill };

		public CustomWebBrowser()
		{
			Controls.Add(mDocument);
			Controls.Add(mAddress);
		}

		public Color BorderColor { get; set; }

		public Stream DocumentStream { get; set; }

		public string DocumentText
		{
			get { return mDocument.Text; }
			set { mDocument.Text = value; }
		}

		public Uri Url
		{
			get { return mAddress.Text.Length == 0 ? null : new Uri(mAddress.Text); }
			set { mAddress.Text = value == null ? "" : value.ToString(); }
		}

		public void Navigate(string url)
		{
			Url = new Uri(url);
		}
	}
}
