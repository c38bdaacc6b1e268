/*
 * Stand-in for the application framework's commands (TELTATRO.AppKit): a command puts an item on
 * a tool strip, menu or context menu; clicking it, or choosing an entry of a list command, routes
 * a CommandContext to the owner editor's first responder. The update pass routes the same context
 * with InUpdate set and applies what the handler answered to the item.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// Something that answers commands.
	/// </summary>
	public interface IResponder
	{
		bool OnCommand(CommandContext cc);
	}

	/// <summary>
	/// A user command.
	/// </summary>
	public abstract class Command
	{
		protected Command(string caption, string toolTipText)
		{
			Caption = caption;
			ToolTipText = toolTipText;
		}

		public string Caption { get; private set; }

		public string ToolTipText { get; private set; }

		/// <summary>
		/// Gets a value indicating if the command offers a list of entries to choose from.
		/// </summary>
		public virtual bool IsList
		{
			get { return false; }
		}

		/// <summary>
		/// Adds an item for this command to the strip; the owner answers it.
		/// </summary>
		public ToolStripItem AddTo(Editor owner, ToolStrip strip)
		{
			ToolStripItem item;
			if (IsList)
			{
				ToolStripComboBox combo = new ToolStripComboBox();
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				combo.SelectedIndexChanged += delegate
				{
					CommandBinding b = (CommandBinding)combo.Tag;
					DialogItem entry = combo.SelectedItem as DialogItem;
					if (!b.Updating && entry != null && entry != b.Prompt)
						CommandRouter.Execute(b, entry.Key);
				};
				item = combo;
			}
			else
			{
				if (strip is ToolStripDropDown)
					item = new ToolStripMenuItem();
				else
					item = new ToolStripButton() { DisplayStyle = ToolStripItemDisplayStyle.Text };
				item.Click += delegate { CommandRouter.Execute((CommandBinding)item.Tag, null); };
			}
			item.Text = Caption;
			item.ToolTipText = ToolTipText;
			item.Tag = new CommandBinding(this, owner, item);
			owner.CommandItems.Add(item);
			strip.Items.Add(item);
			return item;
		}

		public static void AddSeparatorTo(ToolStrip strip)
		{
			strip.Items.Add(new ToolStripSeparator());
		}

		public static void AddLabelTo(ToolStrip strip, string text)
		{
			strip.Items.Add(new ToolStripLabel(text));
		}
	}

	/// <summary>
	/// Joins a tool strip item to its command and owner.
	/// </summary>
	internal class CommandBinding
	{
		public CommandBinding(Command command, Editor owner, ToolStripItem item)
		{
			Command = command;
			Owner = owner;
			Item = item;
		}

		public Command Command { get; private set; }
		public Editor Owner { get; private set; }
		public ToolStripItem Item { get; private set; }
		public bool Updating { get; set; }
		public DialogItem Prompt { get; set; }
	}

	/// <summary>
	/// One run or one update of a command.
	/// </summary>
	public class CommandContext
	{
		public CommandContext(Command command, bool inUpdate)
		{
			Command = command;
			InUpdate = inUpdate;
			Visible = true;
			Caption = command.Caption;
			ToolTipText = command.ToolTipText;
		}

		public Command Command { get; private set; }
		public bool InUpdate { get; private set; }
		public bool LoadNewItems { get; set; }
		public bool Enabled { get; set; }
		public bool Visible { get; set; }
		public bool Checked { get; set; }
		public string Caption { get; set; }
		public string ToolTipText { get; set; }
		public DialogItemList Items { get; set; }
		public object Argument { get; set; }
		public bool Aborted { get; set; }

		private object mValue;

		internal bool HasValue { get; private set; }

		public object Value
		{
			get { return mValue; }
			set { mValue = value; HasValue = true; }
		}
	}

	/// <summary>
	/// Routes commands to editors.
	/// </summary>
	public static class CommandRouter
	{
		/// <summary>
		/// The nearest editor that holds the control, the control itself included.
		/// </summary>
		public static Editor FindEditor(Control c)
		{
			while (c != null && !(c is Editor))
				c = c.Parent;
			return (Editor)c;
		}

		/// <summary>
		/// Offers the context to the owner's first responder, then to the owner.
		/// </summary>
		public static bool Route(Editor owner, CommandContext cc)
		{
			IResponder r = owner.GetFirstResponder();
			if (r != null && r.OnCommand(cc))
				return true;
			return r != owner && owner.OnCommand(cc);
		}

		internal static void Execute(CommandBinding b, object argument)
		{
			CommandContext cc = new CommandContext(b.Command, false);
			cc.Argument = argument;
			Route(b.Owner, cc);
			if (!b.Owner.IsDisposed)
				UpdateUI(b.Owner);
		}

		/// <summary>
		/// Runs the update pass over the command items of the editor that holds the control.
		/// </summary>
		public static void UpdateUI(Control c)
		{
			Editor editor = FindEditor(c);
			if (editor == null)
				return;
			foreach (ToolStripItem item in editor.CommandItems.ToArray())
				UpdateItem((CommandBinding)item.Tag);
		}

		private static void UpdateItem(CommandBinding b)
		{
			ToolStripItem item = b.Item;
			ToolStripComboBox combo = item as ToolStripComboBox;
			CommandContext cc = new CommandContext(b.Command, true);
			cc.LoadNewItems = combo != null && combo.Items.Count == 0;
			if (!Route(b.Owner, cc))
				cc.Enabled = false;

			b.Updating = true;
			try
			{
				if (item.Enabled != cc.Enabled)
					item.Enabled = cc.Enabled;
				if (item.Available != cc.Visible)
					item.Available = cc.Visible;
				if (item.ToolTipText != cc.ToolTipText)
					item.ToolTipText = cc.ToolTipText;
				ToolStripButton button = item as ToolStripButton;
				if (button != null && button.Checked != cc.Checked)
					button.Checked = cc.Checked;
				ToolStripMenuItem menuItem = item as ToolStripMenuItem;
				if (menuItem != null && menuItem.Checked != cc.Checked)
					menuItem.Checked = cc.Checked;
				if (combo == null)
				{
					if (item.Text != cc.Caption)
						item.Text = cc.Caption;
					return;
				}
				if (cc.Items != null && cc.LoadNewItems)
				{
					combo.Items.Clear();
					b.Prompt = null;
					foreach (DialogItem entry in cc.Items)
						combo.Items.Add(entry);
					if (!cc.HasValue && combo.Items.Count > 0)
						combo.SelectedIndex = 0;
				}
				if (cc.HasValue)
					SelectValue(b, combo, cc.Value);
			}
			finally
			{
				b.Updating = false;
			}
		}

		/// <summary>
		/// Selects the entry with the value as key; a value that is no key is shown as a prompt.
		/// </summary>
		private static void SelectValue(CommandBinding b, ToolStripComboBox combo, object value)
		{
			foreach (DialogItem entry in combo.Items)
			{
				if (entry != b.Prompt && object.Equals(entry.Key, value))
				{
					if (combo.SelectedItem != entry)
						combo.SelectedItem = entry;
					return;
				}
			}
			if (b.Prompt == null)
			{
				b.Prompt = new DialogItem(value, value == null ? "" : value.ToString());
				combo.Items.Insert(0, b.Prompt);
			}
			if (combo.SelectedItem != b.Prompt)
				combo.SelectedItem = b.Prompt;
		}
	}

	/// <summary>
	/// One entry of a list: a key and its text.
	/// </summary>
	public class DialogItem
	{
		public DialogItem(object key, string text)
		{
			Key = key;
			Text = text;
		}

		public object Key { get; private set; }
		public string Text { get; private set; }

		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// The entries of a list control or list command.
	/// </summary>
	public class DialogItemList : List<DialogItem>
	{
		public void Add(object key, string text)
		{
			Add(new DialogItem(key, text));
		}
	}

	#region Standard commands

	public class ViewRefreshCommand : Command
	{
		public ViewRefreshCommand() : base("Refresh", "Reload the view") { }
	}

	public class ViewToggleShowInfoBarCommand : Command
	{
		public ViewToggleShowInfoBarCommand() : base("Info", "Show or hide the info bar") { }
	}

	public class FileOpenCommand : Command
	{
		public FileOpenCommand() : base("Open...", "Open a file") { }
	}

	public class FileCloseCommand : Command
	{
		public FileCloseCommand() : base("Close", "Close the view") { }
	}

	public class FileSaveCommand : Command
	{
		public FileSaveCommand() : base("Save", "Save") { }
	}

	public class FileSaveToCommand : Command
	{
		public FileSaveToCommand() : base("Save To...", "Save a copy to a file") { }
	}

	public class FileSaveAsCommand : Command
	{
		public FileSaveAsCommand() : base("Save As...", "Save to another file") { }
	}

	public class FilePrintPageSetupCommand : Command
	{
		public FilePrintPageSetupCommand() : base("Page Setup", "Set up the printed page") { }
	}

	public class FilePrintPreviewCommand : Command
	{
		public FilePrintPreviewCommand() : base("Print Preview", "Preview the printed page") { }
	}

	public class FilePrintCommand : Command
	{
		public FilePrintCommand() : base("Print", "Print") { }
	}

	public class EditPropertiesCommand : Command
	{
		public EditPropertiesCommand() : base("Properties", "Show the properties of the selection") { }
	}

	#endregion
}
