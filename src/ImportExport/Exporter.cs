/*
 * Gathers the chapters and cards to export from the word base into two public arrays that callers
 * read after Run. Run first fills Chapter with the id, title and description of each selected
 * chapter. It then walks every card entry and copies each matching card's twelve text and media
 * values into the next free slot of Field. Each value passes through
 * importExportTools.ValidateString before it is stored. The progress bar advances once per card
 * examined.
 */
using System.Windows.Forms;
using System.Resources;

namespace PrireLor.ImportExport{
	/// <summary>
	/// Summary description for CSVExport.
	/// </summary>
	internal class Exporter
	{
		
		public string[] selFields;
		/// <summary>
		/// Ids of the chapters to export; their order sets the order of Chapter.
		/// </summary>
		private int[] selChapt;
		/// <summary>
		/// Size of Field. It must be at least the number of cards in the selected chapters, because
		/// each matching card takes the next slot and a smaller count throws
		/// IndexOutOfRangeException.
		/// </summary>
		private int num_fields;
		private ColorProgressBar progress_bar;
		public ChaptElement[] Chapter;
		public FieldElement[] Field;

		// Constructor
		public Exporter(string[] fields, int[] chapters, int fields_count, ref ColorProgressBar bar_handle)
		{
			this.num_fields = fields_count;
			this.progress_bar = bar_handle;
			this.selFields = fields;
			this.selChapt = chapters;
		}

		
		public void Run()
		{
			// Both arrays are allocated anew on each call, so a second Run replaces the earlier
			// results. Unfilled slots stay default structs, with null strings and 0 ids.
			Chapter = new ChaptElement[this.selChapt.Length];
			Chapter.Initialize();
			SetChapterValues();
			Field = new FieldElement[this.num_fields];
			Field.Initialize();
			SetFieldValues();
			
		}

		 private void SetChapterValues()
		{
			for(int i = 0; i < selChapt.Length; i++)
			{
				// Chapter[i] is an array element, so its properties are set in place; copying the
				// struct into a local first would lose the changes. Id 3 gives the path
				// chapter[@id='3']/title.
				Chapter[i].ChapterID = selChapt[i];
				Chapter[i].ChapterDescription = MainForm.Wordbase.GetXmlString("chapter[@id='" + selChapt[i] + "']/description");
				Chapter[i].ChapterTitle = MainForm.Wordbase.GetXmlString("chapter[@id='" + selChapt[i] + "']/title");
			}
		}

		/// <summary>
		/// Returns the text of the first node that matches xpath relative to card, or an empty
		/// string when nothing matches, so missing elements export as empty fields.
		/// </summary>
		private string GetNodeContentAsString(System.Xml.XmlNode card, string xpath)
		{
			System.Xml.XmlNode node = card.SelectSingleNode(xpath);
			if (node != null)
			{
				return node.InnerText;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Cards are added in the order of the card list, not grouped by chapter. A card matches
		/// when its chapter element text equals the id formatted by XmlConvert; for example, a
		/// chapter element reading 3 matches selected id 3. An id that appears twice in selChapt
		/// adds the same card twice.
		/// </summary>
		private void SetFieldValues()
		{
			int AddedFieldsCount = 0;
			System.Xml.XmlNodeList AllFields = MainForm.Wordbase.GetCardEntryList();
			progress_bar.Maximum = AllFields.Count;
			
			for (int i = 0; i < AllFields.Count; i++)
			{
				System.Xml.XmlNode SingleCard = AllFields.Item(i); //get node with the requested fields
				for (int j = 0; j < this.selChapt.Length; j++)
				{
					if (GetNodeContentAsString(SingleCard, "chapter")==System.Xml.XmlConvert.ToString(this.selChapt[j]))
					{
						Field[AddedFieldsCount].Answer = GetNodeContentAsString(SingleCard, "answer");
						Field[AddedFieldsCount].Answer = importExportTools.ValidateString(Field[AddedFieldsCount].Answer);

						Field[AddedFieldsCount].Question = GetNodeContentAsString(SingleCard, "question");
						Field[AddedFieldsCount].Question = importExportTools.ValidateString(Field[AddedFieldsCount].Question);

						Field[AddedFieldsCount].ExampleAnswer = GetNodeContentAsString(SingleCard, "answerexample");
						Field[AddedFieldsCount].ExampleAnswer = importExportTools.ValidateString(Field[AddedFieldsCount].ExampleAnswer);

						Field[AddedFieldsCount].ExampleQuestion = GetNodeContentAsString(SingleCard, "questionexample");
						Field[AddedFieldsCount].ExampleQuestion = importExportTools.ValidateString(Field[AddedFieldsCount].ExampleQuestion);

						Field[AddedFieldsCount].ImageAnswer = GetNodeContentAsString(SingleCard, "answerimage");
						Field[AddedFieldsCount].ImageAnswer = importExportTools.ValidateString(Field[AddedFieldsCount].ImageAnswer);

						Field[AddedFieldsCount].ImageQuestion = GetNodeContentAsString(SingleCard, "questionimage");
						Field[AddedFieldsCount].ImageQuestion = importExportTools.ValidateString(Field[AddedFieldsCount].ImageQuestion);

						Field[AddedFieldsCount].SoundAnswer = GetNodeContentAsString(SingleCard, "answeraudio");
						Field[AddedFieldsCount].SoundAnswer = importExportTools.ValidateString(Field[AddedFieldsCount].SoundAnswer);

						Field[AddedFieldsCount].SoundQuestion = GetNodeContentAsString(SingleCard, "questionaudio");
						Field[AddedFieldsCount].SoundQuestion = importExportTools.ValidateString(Field[AddedFieldsCount].SoundQuestion);

						Field[AddedFieldsCount].SoundExampleAnswer = GetNodeContentAsString(SingleCard, "answerexampleaudio");
						Field[AddedFieldsCount].SoundExampleAnswer = importExportTools.ValidateString(Field[AddedFieldsCount].SoundExampleAnswer);

						Field[AddedFieldsCount].SoundExampleQuestion = GetNodeContentAsString(SingleCard, "questionexampleaudio");
						Field[AddedFieldsCount].SoundExampleQuestion = importExportTools.ValidateString(Field[AddedFieldsCount].SoundExampleQuestion);

						Field[AddedFieldsCount].VideoAnswer = GetNodeContentAsString(SingleCard, "answervideo");
						Field[AddedFieldsCount].VideoAnswer = importExportTools.ValidateString(Field[AddedFieldsCount].VideoAnswer);

						Field[AddedFieldsCount].VideoQuestion = GetNodeContentAsString(SingleCard, "questionvideo");
						Field[AddedFieldsCount].VideoQuestion = importExportTools.ValidateString(Field[AddedFieldsCount].VideoQuestion);

						// FieldID holds the card's chapter id, not a field number.
						Field[AddedFieldsCount].FieldID = this.selChapt[j];
						AddedFieldsCount++;
					}
				}

				// The bar steps once for each card, matched or not, in line with Maximum being set
				// to the card count. DoEvents lets the form repaint during the loop.
				progress_bar.PerformStep();
				Application.DoEvents();
			}
		}

		/// <summary>
		/// One exported card: its question, answer and the two example texts, the text of its
		/// sound, example sound, video and image elements, and its chapter id in FieldID.
		/// </summary>
		public struct FieldElement
		{
			private string question;
			private string answer;
			private string question_ex;
			private string answer_ex;
			private string question_sound;
			private string answer_sound;
			private string question_sound_ex;
			private string answer_sound_ex;
			private string question_video;
			private string answer_video;
			private string question_image;
			private string answer_image;
			private int field;

			public string Question { get{ return question;} set {this.question = value;} }
			public string Answer { get {return answer;} set {this.answer = value;} }
			public string ExampleQuestion { get{ return question_ex;} set {this.question_ex = value;} }
			public string ExampleAnswer { get {return answer_ex;} set {this.answer_ex = value;} }
			public string SoundQuestion { get{ return question_sound;} set {this.question_sound = value;} }
			public string SoundAnswer { get {return answer_sound;} set {this.answer_sound = value;} }
			public string SoundExampleQuestion { get{ return question_sound_ex;} set {this.question_sound_ex = value;} }
			public string SoundExampleAnswer { get {return answer_sound_ex;} set {this.answer_sound_ex = value;} }
			public string VideoQuestion { get{ return question_video;} set {this.question_video = value;} }
			public string VideoAnswer { get {return answer_video;} set {this.answer_video = value;} }
			public string ImageQuestion { get{ return question_image;} set {this.question_image = value;} }
			public string ImageAnswer { get {return answer_image;} set {this.answer_image = value;} }
			public int FieldID { get {return field;} set {this.field = value;} }
		}

		public struct ChaptElement
		{
			private string title;
			private string description;
			private int chapter;

			public string ChapterTitle { get{ return title;} set {this.title = value;} }
			public string ChapterDescription { get{ return description;} set {this.description = value;} }
			public int ChapterID { get {return chapter;} set {this.chapter = value;} }
		}
	}
}
