/*
 * Imports comma-separated card data from a text file into the open dictionary, one card per line,
 * under the chapter given by its ID. Run skips the header rows and reads each line, joining it
 * with the next when a quoted field seems to continue. It advances the progress bar and hands the
 * line to importExportTools for the end test and splitting. The split fields go into
 * splitedelements, where column i lines up with selfields[i]. addCard maps them to question,
 * answer and example texts and records the new card's ID in cardID, which checkAddMedia then uses
 * to attach sound, video and image files from the same line.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using PrireLor.Components;

namespace PrireLor.ImportExport
{
    class CSVCOMMAImport
    {
        private string filename;
        /// <summary>
        /// Index of the header row: Run skips rows 0 through headerline, so 0 skips one line and 2
        /// skips three.
        /// </summary>
        private int headerline;
        /// <summary>
        /// Column mapping chosen by the user; entry i describes column i of each line, and its
        /// length is the number of columns a line needs to be imported.
        /// </summary>
        private string[] selfields;
        private string selchapter;
        /// <summary>
        /// Chapter ID passed to AddCard for every imported card.
        /// </summary>
        private int selchapterID;
        /// <summary>
        /// Stepped once for each line read after the header rows.
        /// </summary>
        private ColorProgressBar colbar;
        /// <summary>
        /// Fields of the line being imported, shared by addCard, setFirstForElements and
        /// checkAddMedia; it is replaced for each line, and checkAddMedia overwrites media entries
        /// with their unquoted paths.
        /// </summary>
        private string[] splitedelements;
        /// <summary>
        /// ID returned by AddCard for the current line, or -1 when the line added no card.
        /// </summary>
        private int cardID;

        /// <summary>
        /// Only stores the settings; nothing is read until Run is called.
        /// </summary>
        public CSVCOMMAImport(string filename, int headerline, string[] selfields, string selchapter, int id, ref ColorProgressBar colbar)
		{
			
			this.filename = filename;
			this.headerline = headerline;
			this.selfields = selfields;
			this.selchapter = selchapter;
            this.colbar = colbar;
            this.selchapterID = id;
		}

        //------------------ add Card
        private void addCard()
        {
            // A line that adds no card leaves cardID at -1, so Run attaches no media for it.
            cardID = -1;
            string[] elements = setFirstForElements();

            // A quoted empty field arrives as two quote characters, because ValidateSynonyme
            // leaves fields of two characters untouched. So both question and answer must be
            // non-empty and not a bare quote pair, or the line adds no card.
            if ((elements[0].Length != 0) && (elements[1].Length != 0) && (elements[0] != "\"\"") && (elements[1] != "\"\""))
            {
                // Example texts are optional, so a quote pair there is blanked instead of
                // rejecting the line.
                if (elements[2] == "\"\"")
                {
                    elements[2] = "";
                }
                if (elements[3] == "\"\"")
                {
                    elements[3] = "";
                }
                cardID = MainForm.Wordbase.AddCard(elements[0], elements[1], elements[2], elements[3], "", "", selchapterID);
            }
        }

        //----------------- Setze Elemente entsprechend der Benutzerauwahl an die richtige Stelle
        private string[] setFirstForElements()
        {
            // Slots: 0 question, 1 answer, 2 example question, 3 example answer. They start empty,
            // so parts with no mapped column reach AddCard as empty strings.
            string[] elements = new string[4];

            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = "";
            }

            // splitedelements must hold at least selfields.Length entries, which Run checks before
            // calling addCard. If two columns map to the same part, the later column wins.
            for (int i = 0; i < selfields.Length; i++)
            {
                // The prefixes differ at the first character, so a selection starting with "Ex.
                // Question" never matches "Question" and the order of the tests does not matter.
                if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Question"))
                {
                    elements[0] = splitedelements[i];
                }
                else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Answer"))
                {
                    elements[1] = splitedelements[i];
                }
                else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Ex. Question"))
                {
                    elements[2] = splitedelements[i];
                }
                else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Ex. Answer"))
                {
                    elements[3] = splitedelements[i];
                }
            }

            return elements;
        }

        //---------------- Daten in Dic importieren
        public bool Run()
        {
            // The default cursor is restored before returning true or after an IOException.
            Cursor.Current = Cursors.WaitCursor;
            string strElement;
            bool ende = false;
            StreamReader sr = null;
         
            try
            {
                sr = new StreamReader(filename);

                for (int i = 0; i <= headerline; i++)
                {
                    try
                    {
                        sr.ReadLine();
                    }
                    catch (OutOfMemoryException ex)
                    {
                        ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);

                        MessageBox.Show("No headerline found in the first 8 rows!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // Each pass handles one logical line. At end of file ReadLine returns null, the
                // StartsWith call on it throws, and the outer catch sets ende.
                while (!ende)
                {
                    try
                    {
                        try
                        {
                            strElement = sr.ReadLine();
                            // A line that opens a quote but ends with neither a quote nor a comma
                            // is taken as a quoted field broken across two lines. The next line is
                            // appended directly, without a separator, and only one extra line is
                            // joined.
                            if (strElement.StartsWith("\"") && !strElement.EndsWith("\"") && !strElement.EndsWith(","))
                                     {strElement = strElement + sr.ReadLine();}
                        }
                        catch (OutOfMemoryException ex)
                        {
                            ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                            exception.Show();
                            // The empty string then fails the EndOfFile test below and goes to the
                            // tab-count check.
                            strElement = "";
                        }

                        catch (IOException ex)
                        {
                            ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                            exception.Show();
                            strElement = "";
                        }

                        colbar.PerformStep();
                        colbar.Update();

                        // A line EndOfFile rejects is skipped, unless it has fewer tab-separated
                        // parts than selected columns, which ends the import. An empty line with
                        // two or more columns selected gives one part and stops the import.
                        if (!importExportTools.EndOfFile(strElement, ','))
                        {
                            // This raw count also counts commas inside quotes, so it is only a
                            // first filter. A line with fewer raw parts than selected columns ends
                            // the import: with three columns selected, "a,b" stops it.
                            if (strElement.Split(new char[] { ',' }).Length >= selfields.Length)
                            {
                                splitedelements = importExportTools.ValidateStringImport(strElement, ',');
                                // Quoted commas can leave fewer real fields than selected columns;
                                // such a line is skipped without adding a card.
                                if (splitedelements.Length < selfields.Length) { }
                                else

                                {
                                    // An error while adding one card or its media is shown, and
                                    // the loop goes on with the next line.
                                    try
                                    {
                                        addCard();
                                        if (cardID >= 0)
                                        {
                                            checkAddMedia();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                                        exception.Show();
                                    }
                                }
                            }
                            else
                            {ende = true;}
                        }
                        else if (strElement.Split(new char[] { '\t' }).Length < selfields.Length)
                        {ende = true;}
                    }
                    catch (Exception ex)
                    {
                        new ErrorHandler(ex.Message, ex.StackTrace);
                        // Run still returns true after this, so a stop on error and a normal end
                        // look the same to the caller.
                        ende = true;
                    }
                }

                // The reader is closed here on the normal path, and in the IOException catch below
                // on an I/O error.
                sr.Close();
                Cursor.Current = Cursors.Default;
                return true;
            }
            catch (FileNotFoundException ex) 
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // they must be caught before the general clause. They come from the StreamReader
                // constructor, before sr is assigned.
                ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                return false;
            }
            catch (DirectoryNotFoundException ex) 
            {
                ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                return false;
            }
            catch (IOException ex)
            {
                ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                // sr is still null when the constructor itself threw.
                if (sr != null)
                    sr.Close();
                Cursor.Current = Cursors.Default;
                return false;
            }
        }

        //----------- Mediendateien der Karte hinzufügen
        private void checkAddMedia()
        {
            // Matches selfields[i] by prefix directly, unlike setFirstForElements. A column counts
            // only if it has content that does not start with a quote pair. Its surrounding quotes
            // are stripped by validateMedia, and the stripped path is written back into
            // splitedelements before AddMedia is called for cardID.
            for (int i = 0; i < selfields.Length; i++)
            {
                if (selfields[i].StartsWith("Sound Question") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    // Only the two question and answer audio calls pass the extra true argument;
                    // the other media types use the shorter overload.
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionaudio",true);
                }
                else if (selfields[i].StartsWith("Sound Answer") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answeraudio", true);
                }
                else if (selfields[i].StartsWith("Ex. Sound Question") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionexampleaudio");
                }
                else if (selfields[i].StartsWith("Ex. Sound Answer") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answerexampleaudio");
                }
                else if (selfields[i].StartsWith("Video Question") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionvideo");
                }
                else if (selfields[i].StartsWith("Video Answer") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answervideo");
                }
                else if (selfields[i].StartsWith("Image Question") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionimage");
                }
                else if (selfields[i].StartsWith("Image Answer") && (splitedelements[i].Length != 0) && !splitedelements[i].StartsWith("\"\""))
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answerimage");
                }
            }
        }


	}
}
