/*
 * Imports cards from a semicolon-separated file into one chapter of the word base. Run skips the
 * header lines, then reads the file line by line. It stops at the first line that EndOfFile
 * reports as the end, or that has fewer columns than selfields has entries. Each usable line is
 * split into splitedelements. addCard maps those columns through selfields to the card texts and
 * sets cardID, and checkAddMedia then attaches the media columns to that card, so the two must run
 * in that order.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Resources;


namespace PrireLor.ImportExport
{
	internal class CSVImporter
	{
		string filename;
		int headerline;
		string[] selfields;
		string selchapter;
		int selchapterID;

		ArrayList toimport = new ArrayList();
		ColorProgressBar colbar;
		/// <summary>
		/// Holds the columns of the current line and is shared by Run, setFirstForElements and
		/// checkAddMedia; checkAddMedia overwrites media entries with their validated form.
		/// </summary>
		string[] splitedelements;
		int cardID;

		public CSVImporter(string filename, int headerline, string[] selfields, string selchapter, int id, ref ColorProgressBar colbar)
		{
			this.filename = filename;
			this.headerline = headerline;
			this.selfields = selfields;
			this.selchapter = selchapter;
			this.colbar = colbar;
			this.selchapterID = id;
		}

		
		private void addCard()
		{
			// A line that adds no card leaves cardID at -1, so Run attaches no media for it.
			cardID = -1;
			string[] elements = setFirstForElements();
			
			// A card needs both a question and an answer. A field that is empty or is exactly two
			// double quotes counts as missing, and the line is then skipped without an error.
			if (elements[0].Length != 0 && elements[1].Length != 0 &&
				elements[0].CompareTo("\"\"")!=0 && elements[1].CompareTo("\"\"")!=0)
			{
				if (elements[2].CompareTo("\"\"")==0)
					elements[2] = "";

				if (elements[3].CompareTo("\"\"")==0)
					elements[3] = "";

				cardID = MainForm.Wordbase.AddCard(elements[0], elements[1], elements[2], elements[3], "", "", selchapterID);
			}
		}

		/// <summary>
		/// Returns the question, answer, example question and example answer, each empty unless a
		/// column maps to it. When two columns map to the same text, the later column wins. Run's
		/// column-count checks keep the splitedelements index in range.
		/// </summary>
		private string[] setFirstForElements()
		{
			string[] elements = new string[4];
		
			for(int i=0; i<elements.Length; i++)
				elements[i]= "";

			for (int i = 0; i < selfields.Length; i++)
			{
				if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Question"))
					elements[0] = splitedelements[i];
						
				else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Answer"))
					elements[1] = splitedelements[i];

				else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Ex. Question"))
					elements[2] = splitedelements[i];
						
				else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Ex. Answer"))
					elements[3] = splitedelements[i];
						
			}
			return elements;
		}

		/// <summary>
		/// Returns false when the file or its folder is missing, or when opening or reading fails
		/// outside the per-line handling. An exception while adding one card is shown, and the next
		/// line is then tried.
		/// </summary>
		public bool Run()
		{
			Cursor.Current = Cursors.WaitCursor;

			string line = "";
			bool eof = false;
			StreamReader FileReader = null;
			try
			{
				FileReader = new StreamReader(filename);
				// Skipping first set of lines

				for (int i = 0; i <= headerline; i++)
				{
					// The loop runs headerline + 1 times: headerline 2 skips three lines, so the
					// import starts at the fourth line.
					try
					{
						FileReader.ReadLine();
					}	
					catch(OutOfMemoryException ex)
					{
						ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
						MessageBox.Show("No headerline found in the first 8 rows!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					
					}
				}
				
				
				// Only eof ends this loop. At the end of the stream ReadLine returns null,
				// line.StartsWith then throws, and the outer catch sets eof.
				while (!eof)
				{
					try
					{
						try
						{
							line = FileReader.ReadLine();
							// A quoted field that continues past this line is joined to the next
							// line with no line break between them; only one continuation line is
							// added.
							if (line.StartsWith("\"") && !line.EndsWith("\"") && !line.EndsWith(";"))
								line = line + FileReader.ReadLine();
						}
						
						catch(OutOfMemoryException ex)
						{
							ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
							line = "";
							eh.Show();
						}
						catch(IOException ex)
						{
							ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
							line = "";
							eh.Show();
						}

						colbar.PerformStep();
						colbar.Update();

						if (!(importExportTools.EndOfFile(line, ';')))
						{
							// A short line ends the whole import, not just this line.
							if(line.Split(';').Length >= selfields.Length)//if there are less couln't be due to a "forgotten" question or answer
							{
								splitedelements = importExportTools.ValidateStringImport(line, ';');
							
								// The validated split is counted again. A line that fails this
								// check is skipped, but reading goes on.
								if (splitedelements.Length >= selfields.Length)
								{
									try
									{
										addCard();
									
										if (cardID >= 0)
											checkAddMedia();
									}
									catch (Exception ex)
									{
										ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
										eh.Show();
									}
								}
							}
							else eof = true;
						}
						else eof = true;
					}
					catch(Exception ex)
					{
						ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
						eof = true;
					}
				}
				FileReader.Close();
				Cursor.Current = Cursors.Default;
				return true;
			}
			catch(FileNotFoundException ex)
			{
				// FileNotFoundException and DirectoryNotFoundException derive from IOException, so
				// these catches must stay above the IOException catch to be reached.
				ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
				return false;
			}
			catch (DirectoryNotFoundException ex)
			{
				ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
				return false;
			}
			catch(IOException ex)
			{
				ErrorHandler eh = new ErrorHandler(ex.Message, ex.StackTrace);
				if (FileReader != null)
					FileReader.Close();
				Cursor.Current = Cursors.Default;
				return false;
			}
		}

		/// <summary>
		/// Looks at each column whose raw selection starts with one of the eight media labels. If
		/// its value is neither empty nor starts with two double quotes, the value is validated and
		/// added under the matching media type. It tests selfields directly, not through
		/// ImportDic.splitSelectionToElement, and several columns of one kind each add their own
		/// entry.
		/// </summary>
		private void checkAddMedia()
		{
			
			for (int i=0; i<selfields.Length; i++)
			{
				if (selfields[i].StartsWith("Sound Question"))//Sound Question
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionaudio", true);
					}
				}
				else if (selfields[i].StartsWith("Sound Answer"))//Sound Answer
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answeraudio", true);
					}
				}
				else if (selfields[i].StartsWith("Ex. Sound Question"))//Ex. Sound Question
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionexampleaudio");
					}
				}
				else if (selfields[i].StartsWith("Ex. Sound Answer"))//Ex. Sound Answer
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answerexampleaudio");
					}
				}
				else if (selfields[i].StartsWith("Video Question"))//Video Question
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionvideo");
					}
				}
				else if (selfields[i].StartsWith("Video Answer"))//Video Answer
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answervideo");
					}
				}
				else if (selfields[i].StartsWith("Image Question"))//Image Question
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionimage");
					}
				}
				else if (selfields[i].StartsWith("Image Answer"))//Image Answer
				{
					if (splitedelements[i].Length != 0 && !splitedelements[i].StartsWith("\"\""))
					{
						splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
						MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answerimage");
					}
				}
			}
		}
	}
}
