/*
 * Stand-in for the application framework's synonym file and synonym editor
 * (TELTATRO.IndexingKit, TELTATRO.IndexingSynonymEditorKit): a synonyms document of groups of
 * words that mean the same, shown as an editable grid with one group a row.
 */
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.IndexingKit
{
	/// <summary>
	/// A synonyms document: &lt;Synonyms&gt; with a &lt;Group Words="..."/&gt; for each group.
	/// </summary>
	public class SynonymFile
	{
		public SynonymFile()
		{
			Document = new XmlDocument();
			Document.LoadXml("<Synonyms/>");
		}

		public XmlDocument Document { get; private set; }

		public void LoadDocument(XmlDocument doc)
		{
			Document = doc;
		}

		public void SaveTo(IUrl url)
		{
			Document.Save(url.ToFileSystemPath());
		}
	}
}

namespace TELTATRO.IndexingSynonymEditorKit
{
	using TELTATRO.IndexingKit;

	/// <summary>
	/// Edits a synonyms document in a grid; each change is written back to the document.
	/// </summary>
	public class IndexingSynonymEditor : Editor
	{
		private DataGridView mGrid;
		private bool mLoading;

		public bool EnableLanguageTab { get; set; }

		public override string TypeLabel
		{
			get { return "Synonyms"; }
		}

		protected override Control ContentControl
		{
			get { return mGrid; }
		}

		protected override void InitBody(Control body)
		{
			mGrid = new DataGridView() { Dock = DockStyle.Fill, RowHeadersVisible = true, AllowUserToDeleteRows = true };
			mGrid.Columns.Add(new DataGridViewTextBoxColumn() { Name = "Words", HeaderText = "Synonyms (comma separated)", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
			mGrid.CellValueChanged += delegate { SyncDocument(); };
			// Under Mono a value typed into the new row changes while it is still the new row: the
			// row is written back once the user has added it.
			mGrid.UserAddedRow += delegate { SyncDocument(); };
			mGrid.UserDeletedRow += delegate { SyncDocument(); };
			body.Controls.Add(mGrid);
		}

		protected override void PostInitCapabilities()
		{
			base.PostInitCapabilities();
			CanSave = true;
			CanSaveTo = true;
		}

		protected override void Open1(IUrl url)
		{
			SynonymFile file = url.Tag as SynonymFile;
			if (file == null)
			{
				file = new SynonymFile();
				XmlDocument doc = new XmlDocument();
				doc.Load(url.ToFileSystemPath());
				file.LoadDocument(doc);
			}
			Document = file.Document;
		}

		protected override void OnOpened()
		{
			mLoading = true;
			mGrid.Rows.Clear();
			if (mDocument != null)
				foreach (XmlNode group in mDocument.DocumentElement.SelectNodes("Group"))
					mGrid.Rows.Add(group.Attributes["Words"] == null ? "" : group.Attributes["Words"].Value);
			mLoading = false;
			if (mDocument != null)
				HideEmptyNote();
			base.OnOpened();
		}

		/// <summary>
		/// Writes the grid's groups back into the document.
		/// </summary>
		private void SyncDocument()
		{
			if (mLoading || mDocument == null)
				return;
			XmlElement root = mDocument.DocumentElement;
			foreach (XmlNode group in root.SelectNodes("Group"))
				root.RemoveChild(group);
			foreach (DataGridViewRow row in mGrid.Rows)
			{
				string words = row.IsNewRow ? null : row.Cells[0].Value as string;
				if (!string.IsNullOrEmpty(words))
					((XmlElement)root.AppendChild(mDocument.CreateElement("Group"))).SetAttribute("Words", words);
			}
		}
	}
}
