/*
 * Imports a tab-separated text file into one chapter of the word base, one card per data line. Run
 * opens the file, skips the header, and splits each following line into splitedelements, whose
 * positions line up with the column choices in selfields. addCard picks Question, Answer and the
 * two example texts out of that array through setFirstForElements and stores the new card id in
 * cardID. checkAddMedia then uses that id to attach sound, video and image paths from the same
 * line. Both helpers read these per-line fields, so Run calls them in that order for each line.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;

/* =================================================
 *  class CSVTABImport
 * 
 *  file structure:
 *      \t separated values
 *      headerline may be choosen
 * 
 * does the import of csv and tab files.
 * 
 * =============================================== */
namespace PrireLor.ImportExport
{
    internal class CSVTABImport
    {
        private string filename;
        private int headerline;
        /// <summary>
        /// Field chosen for each column, by column position; entry i describes splitedelements[i]
        /// of the current line.
        /// </summary>
        private string[] selfields;
        private string selchapter;
        /// <summary>
        /// Chapter id handed to AddCard for every card this import creates.
        /// </summary>
        private int selchapterID;
        private ArrayList toimport = new ArrayList();
        private ColorProgressBar colbar;

        //new variables of import routine
        private String[] splitedelements;
        /// <summary>
        /// Id returned by AddCard for the current line, read by checkAddMedia to link that line's
        /// media to the card.
        /// </summary>
        private int cardID;

        ///<summary>constructor: one chapterfile import from imports.xml</summary>
        public CSVTABImport(string filename, int headerline, string[] selfields, string selchapter, int id, ref ColorProgressBar colbar)
        {
            this.filename = filename;
            this.headerline = headerline;
            this.selfields = selfields;
            this.selchapter = selchapter;
            // Only the reference is kept; Run steps this bar once for each line it reads.
            this.colbar = colbar;
            this.selchapterID = id;
        }

        ///<summary>adds the card with <c>setFirstForElements()</c> to the DB</summary>
        private void addCard()
        {
            // A line that adds no card leaves cardID at -1, so Run attaches no media for it.
            cardID = -1;
            String[] e = setFirstForElements();
            // A card needs both a Question and an Answer that are neither empty nor the
            // two-character text of a bare pair of quote marks; otherwise the line adds nothing.
            if (e[0].Length != 0 && e[1].Length != 0 && e[0] != "\"\"" && e[1] != "\"\"")
            {
                // Example texts may be missing, so a bare pair of quotes in an example column
                // becomes an empty string instead of being stored literally.
                if (e[2] == "\"\"")
                    e[2] = "";
                if (e[3] == "\"\"")
                    e[3] = "";
                // The two further text arguments are passed empty, and the returned id is what
                // checkAddMedia later attaches media to.
                cardID = MainForm.Wordbase.AddCard(e[0], e[1], e[2], e[3], "", "", selchapterID);
            }
        }

        ///<summary>sorts system-fields Question, Answer, Ex.Question and Ex.Answer and returns them as a string[4]</summary>
        private String[] setFirstForElements()
        {
            // Slots 0 to 3 hold Question, Answer, Ex. Question and Ex. Answer; a slot whose field
            // was not selected stays empty.
            String[] e = new string[4];
            for (int i = 0; i < e.Length; i++)
                e[i] = "";

            // Each column's selection is reduced with ImportDic.splitSelectionToElement and
            // matched by prefix; if two columns map to the same slot, the later column wins, e.g.
            // Question in columns 0 and 3 gives column 3's text.
            for (int i = 0; i < selfields.Length; i++)
            {
                if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Question"))
                {
                    e[0] = splitedelements[i];
                }
                else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Answer"))
                {
                    e[1] = splitedelements[i];
                }
                else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Ex. Question"))
                {
                    e[2] = splitedelements[i];
                }
                else if (ImportDic.splitSelectionToElement(selfields[i]).StartsWith("Ex. Answer"))
                {
                    e[3] = splitedelements[i];
                }
            }
            return e;
        }

        //adding routine
        ///<summary>starts the csv/tab import</summary>
        ///<returns>false if file was not found</returns>
        public bool Run()
        {
            #region Read From Textfile, Split Elements, Call adding method
            // The wait cursor is set back to default on normal completion and after an I/O error
            // below.
            Cursor.Current = Cursors.WaitCursor;
            String read;
            bool end = false;
            StreamReader sr = null;
            int i;

            try
            {
                sr = new StreamReader(filename);
                // The loop runs headerline + 1 times, dropping the header row and every row before
                // it; with headerline 3, four lines are skipped.
                for (i = 0; i <= headerline; i++)
                {
                    try
                    {
                        sr.ReadLine();
                    }
                    catch (OutOfMemoryException e) //if headerline isn't found
                    {
                        ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                        MessageBox.Show("No headerline found in the first 8 rows!",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }

                while (end == false)
                {
                    #region get elements of the current line in dataset in a string[]
                    try
                    {
                        try
                        {
                            // At end of stream ReadLine returns null, so read.StartsWith throws
                            // and the outer catch ends the loop.
                            read = sr.ReadLine();
                            #region test for importExportTools
                            if (read.StartsWith("\""))
                            {
                                // A quoted field that does not close on this line is taken to
                                // continue on the next one, which is appended with no separator,
                                // so a line "abc followed by def gives "abcdef; only one extra
                                // line is joined.
                                if (read.EndsWith("\"") != true && read.EndsWith("\t") != true)
                                {
                                    read += sr.ReadLine();
                                }
                            }
                            #endregion
                        }
                        catch (OutOfMemoryException e)
                        {
                            ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                            // After a read error the line is treated as empty and passed on to the
                            // end-of-file test.
                            read = "";
                            eh.Show();
                        }
                        catch (IOException e)
                        {
                            ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                            read = "";
                            eh.Show();
                        }
                        //for progress bar
                        this.colbar.PerformStep();
                        // The bar moves one step per line read, whether or not that line becomes a
                        // card.
                        this.colbar.Update();

                        //test for EOF (hidden reason for a bug, if you import from excel)
                        if (importExportTools.EndOfFile(read, '\t') != true)
                        {
                            // A line with fewer tab-separated parts than selected fields stops the
                            // whole import, not just this line; with five fields, a three-part
                            // line ends the loop.
                            if (read.Split('\t').Length >= selfields.Length)//2008.09.04 added to action when number of elements is correct
                            {
                                // splitedelements is refreshed here, before addCard and
                                // checkAddMedia read it by column index.
                                this.splitedelements = importExportTools.ValidateStringImport(read, '\t');

                                //if splittedelements contains to less elements then the selected fields
                                if (this.splitedelements.Length >= selfields.Length)
                                {
                                    #region add elements to database in method-call
                                    // A failure while adding one card or its media is shown, and
                                    // the loop moves on to the next line.
                                    try
                                    {
                                        this.addCard();
                                        // addCard sets cardID to -1 when it skipped this line.
                                        if (cardID >= 0)
                                        {
                                            this.checkAddMedia();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                                        eh.Show();
                                    }
                                    #endregion
                                }//if less elements are imported then fields are selected
                                // When ValidateStringImport returns fewer parts than there are
                                // fields, the line is skipped but reading continues.
                                end = false;
                            }
                            else
                                end = true;
                        }
                        else//if EOF turn end to true
                            end = true;
                    }
                    catch (Exception e)
                    {
                        // Any other failure in reading or handling a line ends the loop, and the
                        // reader is then closed below.
                        ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                        end = true;
                    }
                    #endregion get elements of the current line in dataset in a string[]

                } //while(end==false)

                // This point is reached only after the loop has ended, so the reader is closed on
                // normal completion. An I/O error below closes it in its catch.
                sr.Close();
                Cursor.Current = Cursors.Default;
                return true;
            }//open file (try)
            catch (FileNotFoundException e)
            {
                // A missing file or folder returns false before any line is read.
                ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                return false;
            }
            catch (DirectoryNotFoundException e)
            {
                ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                return false;
            }
            catch (IOException e)
            {
                ErrorHandler eh = new ErrorHandler(e.Message, e.StackTrace);
                // sr is still null when the StreamReader constructor itself failed, so it is
                // closed only when it was opened.
                if (sr != null)
                    sr.Close();
                Cursor.Current = Cursors.Default;
                return false;
            }
            #endregion Read From Textfile, Split Elements, Call adding method
        }//importcsv

        #region new versions
        /// <summary>
        /// checks if files are available before adding them
        /// </summary>
        private void checkAddMedia()
        {
            // Each column is matched by prefix of its raw selfields entry; a column whose text is
            // empty or starts with a pair of quote marks gets no media, and only the first
            // matching branch runs for a column.
            for (int i = 0; i < this.selfields.Length; i++)
            {
                if (selfields[i].StartsWith("Sound Question")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    // The value from validateMedia replaces the column text in splitedelements
                    // before AddMedia stores it; the two sound branches pass an extra true that
                    // the example, video and image branches leave out.
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionaudio", true);
                }
                else if (selfields[i].StartsWith("Sound Answer")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answeraudio", true);
                }
                else if (selfields[i].StartsWith("Ex. Sound Question")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    // Example sounds are stored under their own kinds, questionexampleaudio and
                    // answerexampleaudio, separate from the main question and answer audio.
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionexampleaudio");
                }
                else if (selfields[i].StartsWith("Ex. Sound Answer")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answerexampleaudio");
                }
                else if (selfields[i].StartsWith("Video Question")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionvideo");
                }
                else if (selfields[i].StartsWith("Video Answer")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answervideo");
                }
                else if (selfields[i].StartsWith("Image Question")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "questionimage");
                }
                else if (selfields[i].StartsWith("Image Answer")
                    && splitedelements[i].Length != 0
                    && splitedelements[i].StartsWith("\"\"") != true)
                {
                    splitedelements[i] = importExportTools.validateMedia(splitedelements[i]);
                    MainForm.Wordbase.AddMedia(cardID, splitedelements[i], "answerimage");
                }
            }
        }
        #endregion new versions
    }//class CSVTABImport


}//namespace
