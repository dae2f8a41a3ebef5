using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using PrireLor.ImportExport;

namespace PrireLor
{
	/// <summary>
	/// Export screen: writes the checked fields of the cards of the checked chapters to a
	/// comma-separated file.
	/// </summary>
	public class ExportDic : Form
	{
		/// <summary>
		/// Holds the chapter ids in the same order as the entries of checkedListBoxChapters, so a
		/// checked index of the list is also an index into this list.
		/// </summary>
		private ArrayList chapterIds = new ArrayList();

		public ExportDic()
		{
			InitializeComponent();
			ImportDic.FillChapters(checkedListBoxChapters.Items, chapterIds);
			checkedListBoxFields.Items.AddRange(ImportDic.Fields);
			// "Chapter" is not one of ImportDic.Fields, so GetValue finds no case for it and looks
			// up the chapter title instead.
			checkedListBoxFields.Items.Add("Chapter");
		}

		private void buttonExport_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "Comma separated (*.csv)|*.csv";
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				Export(dialog.FileName);
				Close();
			}
		}

		/// <summary>
		/// Writes a header line of the checked field names, then one line per exported card.
		/// </summary>
		internal void Export(string fileName)
		{
			string[] fields = new string[checkedListBoxFields.CheckedItems.Count];
			checkedListBoxFields.CheckedItems.CopyTo(fields, 0);
			// Turns the checked list positions into chapter ids; e.g. with ids 0 and 1 listed,
			// checking the second entry gives { 1 }.
			int[] chapters = new int[checkedListBoxChapters.CheckedIndices.Count];
			for (int i = 0; i < chapters.Length; i++)
				chapters[i] = (int)chapterIds[checkedListBoxChapters.CheckedIndices[i]];

			Exporter exporter = new Exporter(fields, chapters, MainForm.Wordbase.Cards.Cards.Count, ref progressBar);
			exporter.Run();

			using (StreamWriter writer = new StreamWriter(fileName))
			{
				// The field names contain no comma, so the header line needs no quoting.
				writer.WriteLine(string.Join(",", fields));
				foreach (Exporter.FieldElement card in exporter.Field)
				{
					// The entries after the last exported card are empty.
					if (card.Question == null)
						break;
					string[] values = new string[fields.Length];
					for (int i = 0; i < fields.Length; i++)
						values[i] = GetValue(exporter, card, fields[i]);
					writer.WriteLine(string.Join(",", values));
				}
			}
		}

		private static string GetValue(Exporter exporter, Exporter.FieldElement card, string field)
		{
			switch (field)
			{
				case "Question": return card.Question;
				case "Answer": return card.Answer;
				case "Ex. Question": return card.ExampleQuestion;
				case "Ex. Answer": return card.ExampleAnswer;
				case "Sound Question": return card.SoundQuestion;
				case "Sound Answer": return card.SoundAnswer;
				case "Ex. Sound Question": return card.SoundExampleQuestion;
				case "Ex. Sound Answer": return card.SoundExampleAnswer;
				case "Video Question": return card.VideoQuestion;
				case "Video Answer": return card.VideoAnswer;
				case "Image Question": return card.ImageQuestion;
				case "Image Answer": return card.ImageAnswer;
			}
			// Chapter: FieldID holds the id of the card's chapter.
			foreach (Exporter.ChaptElement chapter in exporter.Chapter)
				if (chapter.ChapterID == card.FieldID)
					return importExportTools.ValidateString(chapter.ChapterTitle);
			// A card whose chapter id matches no chapter gets an empty Chapter cell.
			return "";
		}

		#region Windows Form Designer generated code
		private Label labelChapters;
		private CheckedListBox checkedListBoxChapters;
		private Label labelFields;
		private CheckedListBox checkedListBoxFields;
		private ColorProgressBar progressBar;
		private Button buttonExport;

		private void InitializeComponent()
		{
			this.labelChapters = new Label();
			this.checkedListBoxChapters = new CheckedListBox();
			this.labelFields = new Label();
			this.checkedListBoxFields = new CheckedListBox();
			this.progressBar = new ColorProgressBar();
			this.buttonExport = new Button();
			this.SuspendLayout();
			// 
			// labelChapters
			// 
			this.labelChapters.Location = new System.Drawing.Point(12, 9);
			this.labelChapters.Size = new System.Drawing.Size(215, 20);
			this.labelChapters.Text = "Chapters:";
			// 
			// checkedListBoxChapters
			// 
			this.checkedListBoxChapters.CheckOnClick = true;
			this.checkedListBoxChapters.Location = new System.Drawing.Point(12, 32);
			this.checkedListBoxChapters.Size = new System.Drawing.Size(215, 229);
			// 
			// labelFields
			// 
			this.labelFields.Location = new System.Drawing.Point(235, 9);
			this.labelFields.Size = new System.Drawing.Size(215, 20);
			this.labelFields.Text = "Fields:";
			// 
			// checkedListBoxFields
			// 
			this.checkedListBoxFields.CheckOnClick = true;
			this.checkedListBoxFields.Location = new System.Drawing.Point(235, 32);
			this.checkedListBoxFields.Size = new System.Drawing.Size(215, 229);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 270);
			this.progressBar.Size = new System.Drawing.Size(438, 20);
			this.progressBar.Step = 1;
			// 
			// buttonExport
			// 
			this.buttonExport.Location = new System.Drawing.Point(365, 300);
			this.buttonExport.Size = new System.Drawing.Size(85, 24);
			this.buttonExport.Text = "Export";
			this.buttonExport.Click += new EventHandler(this.buttonExport_Click);
			// 
			// ExportDic
			// 
			this.ClientSize = new System.Drawing.Size(462, 336);
			this.Controls.AddRange(new Control[] { this.labelChapters, this.checkedListBoxChapters, this.labelFields,
				this.checkedListBoxFields, this.progressBar, this.buttonExport });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportDic";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Export";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
