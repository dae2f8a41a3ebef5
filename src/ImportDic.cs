using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using PrireLor.ImportExport;

namespace PrireLor
{
	/// <summary>
	/// Import screen: reads a semicolon, comma or tab separated file into one chapter.
	/// </summary>
	public class ImportDic : Form
	{
		/// <summary>
		/// The fields that a column can hold; an entry of the column list starts with one of them.
		/// </summary>
		public static readonly string[] Fields = { "Question", "Answer", "Ex. Question", "Ex. Answer", "Sound Question", "Sound Answer",
			"Ex. Sound Question", "Ex. Sound Answer", "Video Question", "Video Answer", "Image Question", "Image Answer" };
		/// <summary>
		/// Indexed by comboBoxType.SelectedIndex, so the order must match the file kinds set in the
		/// constructor: 0 semicolon, 1 comma, 2 tab.
		/// </summary>
		private static readonly char[] separators = { ';', ',', '\t' };
		/// <summary>
		/// One entry per file kind, filled in the constructor.
		/// </summary>
		private ImportExportFileType fileTypes = new ImportExportFileType(3);
		/// <summary>
		/// Keeps the split header line; each entry of listBoxColumns is built from the entry of the
		/// same index here.
		/// </summary>
		private string[] headers = new string[0];
		private ArrayList chapterIds = new ArrayList();

		public ImportDic()
		{
			InitializeComponent();
			fileTypes.SetElement(0, "Semicolon separated (CSV)");
			fileTypes.SetElement(1, "Comma separated (CSV)");
			fileTypes.SetElement(2, "Tab separated (TXT)");
			comboBoxType.Items.AddRange(fileTypes.GetElement);
			// LoadColumns reads separators[comboBoxType.SelectedIndex], so a kind must be selected
			// before any file is chosen.
			comboBoxType.SelectedIndex = 0;
			// "(none)" at index 0 moves every field one place on: Fields[i] is at index i + 1.
			comboBoxField.Items.Add("(none)");
			comboBoxField.Items.AddRange(Fields);
			FillChapters(comboBoxChapter.Items, chapterIds);
			// With no chapters nothing is selected; buttonImport_Click then does not import.
			if (comboBoxChapter.Items.Count > 0)
				comboBoxChapter.SelectedIndex = 0;
		}

		/// <summary>
		/// Returns the field name that an entry of the column list starts with, "" for none; e.g.
		/// "Sound Question (audio)" gives "Sound Question".
		/// </summary>
		public static string splitSelectionToElement(string selection)
		{
			// The first " (" ends the field part, so a column with no field, e.g. " (Chapter)",
			// gives "".
			int end = selection.IndexOf(" (");
			return end < 0 ? selection : selection.Substring(0, end);
		}

		/// <summary>
		/// Lists the titles of the dictionary's chapters and, in the same order, their ids.
		/// </summary>
		internal static void FillChapters(IList titles, ArrayList ids)
		{
			foreach (XmlNode chapter in MainForm.Wordbase.Chapters.Chapters)
			{
				// Title and id are added in pairs, so an index into the titles is also an index
				// into ids.
				titles.Add(chapter["title"].InnerText);
				ids.Add(XmlConvert.ToInt32(chapter.Attributes["id"].Value));
			}
		}

		/// <summary>
		/// Lists one entry per column of the file's header line, with no field set yet.
		/// </summary>
		private void LoadColumns(object sender, EventArgs e)
		{
			listBoxColumns.Items.Clear();
			if (!File.Exists(textBoxFile.Text))
				return;
			string[] lines = File.ReadAllLines(textBoxFile.Text);
			progressBar.Maximum = lines.Length;
			int header = (int)numericUpDownHeader.Value;
			// A header line number past the end of the file is split as an empty line instead of
			// throwing.
			headers = importExportTools.SplitImportString(header < lines.Length ? lines[header] : "", separators[comboBoxType.SelectedIndex]);
			foreach (string column in headers)
				listBoxColumns.Items.Add(" (" + column + ")");
		}

		private void listBoxColumns_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBoxColumns.SelectedIndex >= 0)
				comboBoxField.SelectedIndex = Array.IndexOf(Fields, splitSelectionToElement((string)listBoxColumns.SelectedItem)) + 1;
		}

		private void comboBoxField_SelectedIndexChanged(object sender, EventArgs e)
		{
			int column = listBoxColumns.SelectedIndex;
			if (column < 0)
				return;
			// Choosing "(none)" writes an empty field part, which splitSelectionToElement reads
			// back as "".
			string field = comboBoxField.SelectedIndex > 0 ? (string)comboBoxField.SelectedItem : "";
			listBoxColumns.Items[column] = field + " (" + headers[column] + ")";
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Text files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				textBoxFile.Text = dialog.FileName;
		}

		private void buttonImport_Click(object sender, EventArgs e)
		{
			// Without a selected chapter, chapterIds[-1] in Import would throw.
			if (comboBoxChapter.SelectedIndex >= 0 && Import())
				Close();
		}

		/// <summary>
		/// Runs the importer of the chosen kind; tells the user when the file can't be opened.
		/// </summary>
		internal bool Import()
		{
			string[] selfields = new string[listBoxColumns.Items.Count];
			// Each entry is "field (header)", one per column in file order.
			listBoxColumns.Items.CopyTo(selfields, 0);
			string file = textBoxFile.Text;
			int header = (int)numericUpDownHeader.Value;
			int id = (int)chapterIds[comboBoxChapter.SelectedIndex];
			progressBar.Value = 0;

			bool imported;
			// The index matches separators: 0 semicolon, 1 comma, 2 tab.
			if (comboBoxType.SelectedIndex == 0)
				imported = new CSVImporter(file, header, selfields, comboBoxChapter.Text, id, ref progressBar).Run();
			else if (comboBoxType.SelectedIndex == 1)
				imported = new CSVCOMMAImport(file, header, selfields, comboBoxChapter.Text, id, ref progressBar).Run();
			else
				imported = new CSVTABImport(file, header, selfields, comboBoxChapter.Text, id, ref progressBar).Run();

			if (!imported)
				MessageBox.Show("The file could not be opened.", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return imported;
		}

		#region Windows Form Designer generated code
		private Label labelFile;
		private TextBox textBoxFile;
		private Button buttonBrowse;
		private Label labelType;
		private ComboBox comboBoxType;
		private Label labelHeader;
		private NumericUpDown numericUpDownHeader;
		private Label labelChapter;
		private ComboBox comboBoxChapter;
		private Label labelColumns;
		private ListBox listBoxColumns;
		private Label labelField;
		private ComboBox comboBoxField;
		private ColorProgressBar progressBar;
		private Button buttonImport;

		private void InitializeComponent()
		{
			this.labelFile = new Label();
			this.textBoxFile = new TextBox();
			this.buttonBrowse = new Button();
			this.labelType = new Label();
			this.comboBoxType = new ComboBox();
			this.labelHeader = new Label();
			this.numericUpDownHeader = new NumericUpDown();
			this.labelChapter = new Label();
			this.comboBoxChapter = new ComboBox();
			this.labelColumns = new Label();
			this.listBoxColumns = new ListBox();
			this.labelField = new Label();
			this.comboBoxField = new ComboBox();
			this.progressBar = new ColorProgressBar();
			this.buttonImport = new Button();
			this.SuspendLayout();
			// 
			// labels
			// 
			this.labelFile.Location = new System.Drawing.Point(12, 15);
			this.labelFile.Size = new System.Drawing.Size(80, 20);
			this.labelFile.Text = "File:";
			this.labelType.Location = new System.Drawing.Point(12, 45);
			this.labelType.Size = new System.Drawing.Size(80, 20);
			this.labelType.Text = "Kind:";
			this.labelHeader.Location = new System.Drawing.Point(12, 75);
			this.labelHeader.Size = new System.Drawing.Size(80, 20);
			this.labelHeader.Text = "Header line:";
			this.labelChapter.Location = new System.Drawing.Point(12, 105);
			this.labelChapter.Size = new System.Drawing.Size(80, 20);
			this.labelChapter.Text = "Chapter:";
			this.labelColumns.Location = new System.Drawing.Point(12, 135);
			this.labelColumns.Size = new System.Drawing.Size(80, 20);
			this.labelColumns.Text = "Columns:";
			this.labelField.Location = new System.Drawing.Point(12, 275);
			this.labelField.Size = new System.Drawing.Size(80, 20);
			this.labelField.Text = "Field:";
			// 
			// textBoxFile
			// 
			this.textBoxFile.Location = new System.Drawing.Point(95, 12);
			this.textBoxFile.Size = new System.Drawing.Size(265, 20);
			this.textBoxFile.TextChanged += new EventHandler(this.LoadColumns);
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Location = new System.Drawing.Point(365, 10);
			this.buttonBrowse.Size = new System.Drawing.Size(85, 24);
			this.buttonBrowse.Text = "Browse...";
			this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxType.Location = new System.Drawing.Point(95, 42);
			this.comboBoxType.Size = new System.Drawing.Size(355, 21);
			this.comboBoxType.SelectedIndexChanged += new EventHandler(this.LoadColumns);
			// 
			// numericUpDownHeader
			// 
			this.numericUpDownHeader.Location = new System.Drawing.Point(95, 72);
			this.numericUpDownHeader.Maximum = 7;
			this.numericUpDownHeader.Size = new System.Drawing.Size(60, 20);
			this.numericUpDownHeader.ValueChanged += new EventHandler(this.LoadColumns);
			// 
			// comboBoxChapter
			// 
			this.comboBoxChapter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxChapter.Location = new System.Drawing.Point(95, 102);
			this.comboBoxChapter.Size = new System.Drawing.Size(355, 21);
			// 
			// listBoxColumns
			// 
			this.listBoxColumns.Location = new System.Drawing.Point(95, 132);
			this.listBoxColumns.Size = new System.Drawing.Size(355, 130);
			this.listBoxColumns.SelectedIndexChanged += new EventHandler(this.listBoxColumns_SelectedIndexChanged);
			// 
			// comboBoxField
			// 
			this.comboBoxField.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxField.Location = new System.Drawing.Point(95, 272);
			this.comboBoxField.Size = new System.Drawing.Size(355, 21);
			this.comboBoxField.SelectedIndexChanged += new EventHandler(this.comboBoxField_SelectedIndexChanged);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 305);
			this.progressBar.Size = new System.Drawing.Size(438, 20);
			this.progressBar.Step = 1;
			// 
			// buttonImport
			// 
			this.buttonImport.Location = new System.Drawing.Point(365, 335);
			this.buttonImport.Size = new System.Drawing.Size(85, 24);
			this.buttonImport.Text = "Import";
			this.buttonImport.Click += new EventHandler(this.buttonImport_Click);
			// 
			// ImportDic
			// 
			this.ClientSize = new System.Drawing.Size(462, 371);
			this.Controls.AddRange(new Control[] { this.labelFile, this.textBoxFile, this.buttonBrowse, this.labelType, this.comboBoxType,
				this.labelHeader, this.numericUpDownHeader, this.labelChapter, this.comboBoxChapter, this.labelColumns, this.listBoxColumns,
				this.labelField, this.comboBoxField, this.progressBar, this.buttonImport });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportDic";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Import";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
