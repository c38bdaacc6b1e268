/*
 * Stand-in for the application framework's grid editors (TELTATRO.GridViewEditorKit): an editor
 * whose body is a grid with one row for each child element of its document; each row's Tag is its
 * node. The grid extracts its rows as a DataTable for charting and exports them as delimited
 * text; Properties (also a double-click) shows the properties dialog of the selected row.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.GridViewEditorKit
{
	/// <summary>
	/// An editor that shows its document in a grid.
	/// </summary>
	public abstract class GridViewEditor : Editor
	{
		private GridViewPaneView mGridView;

		public GridViewPaneView GridView
		{
			get { return mGridView; }
		}

		public override bool CanRunProperties
		{
			get { return true; }
		}

		protected override Control ContentControl
		{
			get { return mGridView; }
		}

		protected override void InitBody(Control body)
		{
			mGridView = new GridViewPaneView() { Dock = DockStyle.Fill };
			LoadColumns(mGridView);
			body.Controls.Add(mGridView);
			mGridView.CellDoubleClick += delegate(object sender, DataGridViewCellEventArgs e)
			{
				if (e.RowIndex >= 0)
					CommandRouter.Route(this, new CommandContext(new EditPropertiesCommand(), false));
			};
		}

		protected abstract void LoadColumns(GridViewPaneView view);

		/// <summary>
		/// Adds the last column, which takes the width the others leave.
		/// </summary>
		public void LoadFillerColumn(GridViewPaneView view)
		{
			view.Columns.Add(new DataGridViewTextBoxColumn() { Name = GridViewPaneView.FillerColumn, HeaderText = "", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
		}

		protected virtual void LoadNode(XmlNode node, DataGridViewRow row)
		{
			foreach (DataGridViewColumn col in row.DataGridView.Columns)
				row.Cells[col.Index].Value = GetColumn(node, col.Name);
		}

		public virtual object GetColumn(XmlNode node, string attribute)
		{
			return XmlNodeWrapper.GetAttributeString(node, attribute, null);
		}

		/// <summary>
		/// Fills the grid with a row for each child element of the document.
		/// </summary>
		protected virtual void LoadData()
		{
			mGridView.Rows.Clear();
			if (Document != null && Document.DocumentElement != null)
			{
				foreach (XmlNode node in Document.DocumentElement.ChildNodes)
				{
					if (node.NodeType != XmlNodeType.Element)
						continue;
					DataGridViewRow row = mGridView.Rows[mGridView.Rows.Add()];
					row.Tag = node;
					LoadNode(node, row);
				}
			}
			if (mGridView.Rows.Count == 0)
				LoadEmptyNote();
			else
				HideEmptyNote();
		}

		protected virtual void SortOnOpened()
		{
			if (mGridView.Columns.Count > 0)
				mGridView.Sort(mGridView.Columns[0], ListSortDirection.Ascending);
		}

		protected override void OnOpened()
		{
			LoadData();
			base.OnOpened();
		}

		protected override void BuildContextMenu(ToolStrip strip)
		{
			base.BuildContextMenu(strip);
			new EditPropertiesCommand().AddTo(this, strip);
		}

		public virtual void SetupPropertiesDialog(PropertiesDialog dialog, Selection sel)
		{
		}

		/// <summary>
		/// Shows the pages that SetupPropertiesDialog adds, filled from the first selected row.
		/// </summary>
		protected override bool OnEditPropertiesCommand(CommandContext cc)
		{
			Selection sel = mGridView.Selection;
			if (cc.InUpdate)
			{
				cc.Enabled = CanRunProperties && sel.Count > 0;
				return true;
			}
			if (!CanRunProperties || sel.Count == 0)
				return true;
			using (PropertiesDialog dlg = new PropertiesDialog())
			{
				SetupPropertiesDialog(dlg, sel);
				foreach (XmlNode node in sel.Rows)
				{
					dlg.Node = node;
					break;
				}
				dlg.Run(this);
			}
			return true;
		}
	}

	/// <summary>
	/// The grid of a grid editor.
	/// </summary>
	public class GridViewPaneView : DataGridView
	{
		internal const string FillerColumn = "Filler";

		public GridViewPaneView()
		{
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			ReadOnly = true;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			GraphColumns = new StringList();
		}

		/// <summary>
		/// The names of the columns that are charted.
		/// </summary>
		public StringList GraphColumns { get; set; }

		public Selection Selection
		{
			get { return new Selection(this); }
		}

		/// <summary>
		/// Sorts again by the column and direction last sorted by.
		/// </summary>
		public void Resort()
		{
			if (SortedColumn != null && SortOrder != SortOrder.None)
				Sort(SortedColumn, SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
		}

		/// <summary>
		/// The rows in grid order, or only the selected ones.
		/// </summary>
		public DataTable ExtractDataTable(bool visibleRowsOnly)
		{
			List<DataGridViewRow> rows = new List<DataGridViewRow>();
			foreach (DataGridViewRow row in Rows)
				if (!visibleRowsOnly || row.Selected)
					rows.Add(row);
			return Extract(rows);
		}

		/// <summary>
		/// The first rows in grid order.
		/// </summary>
		public DataTable ExtractDataTable(int topN)
		{
			List<DataGridViewRow> rows = new List<DataGridViewRow>();
			foreach (DataGridViewRow row in Rows)
				if (rows.Count < topN)
					rows.Add(row);
			return Extract(rows);
		}

		private DataTable Extract(List<DataGridViewRow> rows)
		{
			DataTable table = new DataTable();
			List<DataGridViewColumn> columns = DataColumns();
			foreach (DataGridViewColumn col in columns)
				table.Columns.Add(col.Name, typeof(object));
			foreach (DataGridViewRow row in rows)
			{
				DataRow r = table.NewRow();
				foreach (DataGridViewColumn col in columns)
					r[col.Name] = row.Cells[col.Index].Value ?? System.DBNull.Value;
				table.Rows.Add(r);
			}
			return table;
		}

		/// <summary>
		/// Writes the visible columns of every row in grid order, with the header first.
		/// </summary>
		public MemoryStream ExportText(bool includeHeader, string delimiter)
		{
			List<DataGridViewColumn> columns = DataColumns().FindAll(c => c.Visible);
			StringBuilder sb = new StringBuilder();
			if (includeHeader)
				sb.AppendLine(string.Join(delimiter, columns.ConvertAll(c => Quote(c.HeaderText, delimiter)).ToArray()));
			foreach (DataGridViewRow row in Rows)
				sb.AppendLine(string.Join(delimiter, columns.ConvertAll(c => Quote(System.Convert.ToString(row.Cells[c.Index].Value), delimiter)).ToArray()));
			return new MemoryStream(new UTF8Encoding(false).GetBytes(sb.ToString()));
		}

		private static string Quote(string s, string delimiter)
		{
			s = s ?? "";
			if (s.Contains(delimiter) || s.Contains("\"") || s.Contains("\n"))
				return "\"" + s.Replace("\"", "\"\"") + "\"";
			return s;
		}

		private List<DataGridViewColumn> DataColumns()
		{
			List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
			foreach (DataGridViewColumn col in Columns)
				if (col.Name != FillerColumn)
					columns.Add(col);
			columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
			return columns;
		}
	}

	/// <summary>
	/// The selected rows of a grid, as their XML nodes in grid order.
	/// </summary>
	public class Selection
	{
		private readonly List<XmlNode> mNodes = new List<XmlNode>();

		public Selection(DataGridView view)
		{
			foreach (DataGridViewRow row in view.Rows)
				if (row.Selected && row.Tag is XmlNode)
					mNodes.Add((XmlNode)row.Tag);
		}

		public int Count
		{
			get { return mNodes.Count; }
		}

		public IEnumerable Rows
		{
			get { return mNodes; }
		}
	}
}
