using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml;
using Microsoft.Win32;
using System.Threading;
using PrireLor.Components;
using PrireLor.TransferErrorReport;
using System.Collections.Generic;

namespace PrireLor
{
	/// <summary>
	/// Handles errors and compiles an error-report-file which can be sent to the developers.
	/// </summary>
	public class ErrorHandler : Form
	{
		#region declarations
		private PictureBox imgLogo;
		private Label label3;
		private Button buttonSend;
		private Button buttonDontSend;
		private Label label1;
		private TextBox UserDescription;
		private Label ErrorMessage;
		private ListView listViewFiles;
		private object TransferLock = new object();
		private List<Thread> threadList = new List<Thread>();
		private bool CancelAllThreads = false;
		private List<NotifyIcon> trayiconList = new List<NotifyIcon>();
		private bool UserCanceled = false;

		/// <summary>
		/// Creates a tray icon and returns it to the calling thread.
		/// </summary>
		/// <returns></returns>
		private delegate NotifyIcon TrayiconDelegate();
		private TrayiconDelegate trayiconDelegate;		
		private Form trayiconForm;
		#endregion declarations

		/// <summary>
		/// Initializes a new instance of the <see cref="ErrorHandler"/> class.
		/// </summary>
		/// <param name="exception">The exception.</param>
		public ErrorHandler(Exception exception)
		{
			// This must be set before anything can call TrayIconCreate from a worker thread, which
			// marshals through this delegate.
			trayiconDelegate = new TrayiconDelegate(TrayIconCreate);

			try 
			{
				InitializeComponent();

				if (exception != null)
				{
					//okay, an exception was passed; handle it.
					Tag = exception;
					ShowDialog();
				}
				else
				{
					//load classes directly so that they are 100% in the ram
					ZipOutputStream zos = new ZipOutputStream(Stream.Null);
					zos.Dispose();
				    
					//no exception was passed. Process the already logged files over to the 
					//transfer service.
					DirectoryInfo errorReportsUnsent = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Path.Combine(PrireLor.Properties.Settings.Default.AppDataFolder, PrireLor.Properties.Settings.Default.AppDataFolderErrorReportsUnsent)));
					if (errorReportsUnsent.Exists)
					{
						foreach (FileInfo file in errorReportsUnsent.GetFiles())
						{
							// The setting is read per file. While it is off, unsent reports stay
							// in the folder untouched.
							if (Properties.Settings.Default.ENABLE_ErrorReportviaWebservice)
								ErrorReportBeginTransfer(file, false);
						}
					}
				}
			}
			catch(Exception ex)
			{
				InternalErrorHandler(ex, true);
			}
		}

		/// <summary>
		/// Prepares the dialog for a caught error; it shows when Show() is called.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="stackTrace">The stack trace.</param>
		public ErrorHandler(string message, string stackTrace)
		{
			trayiconDelegate = new TrayiconDelegate(TrayIconCreate);
			InitializeComponent();
			Tag = new CaughtException(message, stackTrace);
		}

		/// <summary>
		/// A caught error, reported with the stack trace of the place where it was caught.
		/// </summary>
		private class CaughtException : Exception
		{
			private string stackTrace;

			public CaughtException(string message, string stackTrace) : base(message)
			{
				this.stackTrace = stackTrace;
			}

			public override string StackTrace
			{
				get { return stackTrace; }
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorHandler));
			this.imgLogo = new System.Windows.Forms.PictureBox();
			this.ErrorMessage = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonSend = new System.Windows.Forms.Button();
			this.buttonDontSend = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.UserDescription = new System.Windows.Forms.TextBox();
			this.listViewFiles = new System.Windows.Forms.ListView();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// imgLogo
			// 
			this.imgLogo.Image = global::PrireLor.Properties.Resources.MLIcon48;
			resources.ApplyResources(this.imgLogo, "imgLogo");
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.TabStop = false;
			// 
			// ErrorMessage
			// 
			resources.ApplyResources(this.ErrorMessage, "ErrorMessage");
			this.ErrorMessage.ForeColor = System.Drawing.Color.Red;
			this.ErrorMessage.Name = "ErrorMessage";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.Navy;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// buttonSend
			// 
			resources.ApplyResources(this.buttonSend, "buttonSend");
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Tag = "0";
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// buttonDontSend
			// 
			this.buttonDontSend.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonDontSend, "buttonDontSend");
			this.buttonDontSend.Name = "buttonDontSend";
			this.buttonDontSend.Tag = "1";
			this.buttonDontSend.Click += new System.EventHandler(this.buttonDontSend_Click);
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.Color.Navy;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// UserDescription
			// 
			resources.ApplyResources(this.UserDescription, "UserDescription");
			this.UserDescription.Name = "UserDescription";
			// 
			// listViewFiles
			// 
			this.listViewFiles.CheckBoxes = true;
			this.listViewFiles.FullRowSelect = true;
			this.listViewFiles.GridLines = true;
			resources.ApplyResources(this.listViewFiles, "listViewFiles");
			this.listViewFiles.MultiSelect = false;
			this.listViewFiles.Name = "listViewFiles";
			this.listViewFiles.ShowItemToolTips = true;
			this.listViewFiles.UseCompatibleStateImageBehavior = false;
			this.listViewFiles.View = System.Windows.Forms.View.List;
			this.listViewFiles.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewFiles_MouseDoubleClick);
			// 
			// notifyIcon1
			// 
			resources.ApplyResources(this.notifyIcon1, "notifyIcon1");
			// 
			// ErrorHandler
			// 
			this.AcceptButton = this.buttonSend;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonDontSend;
			this.ControlBox = false;
			this.Controls.Add(this.listViewFiles);
			this.Controls.Add(this.UserDescription);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonDontSend);
			this.Controls.Add(this.buttonSend);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.ErrorMessage);
			this.Controls.Add(this.imgLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorHandler";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ErrorHandler_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ErrorHandler_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion Windows Form Designer generated code
		

		#region events

		// <summary>
        /// Handles the Load event of the ErrorHandler control.
		/// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ErrorHandler_Load(object sender, System.EventArgs e)
		{
			Exception exception = Tag as Exception;
			if (exception != null)
			{
				ErrorMessage.Text = exception.Message;
				UserDescription.Text = string.Empty;
                
				//this is the actual error message
				//something must be completely wrong here, so we gather all
				//the information we can possibly find (and its important) and
				//stow it away for exporting later.
				//set up storage for logfile...
				string completeException = string.Empty;
				Exception ex = exception;
				// This walks the whole InnerException chain as message plus stack trace for each
				// exception. The separator goes only between entries, not after the last. The
				// result is kept in ErrorMessage.Tag for the e-mail body and the zip comment.
				do
				{
					completeException += ex.Message + ex.StackTrace;
					if (ex.InnerException != null)
						completeException += " Inner Exception: ";
				} while ((ex = ex.InnerException) != null);
				ErrorMessage.Tag = completeException;

                // The temp folder gets a random name. listViewFiles.Tag keeps it so
                // ErrorReportGenerate can delete it afterwards.
                DirectoryInfo errorReport = new DirectoryInfo(Path.GetTempPath() + Path.GetRandomFileName());
				listViewFiles.Tag = errorReport;
				try
				{
					//delete and recreate the folder
                    if (errorReport.Exists)
                        errorReport.Delete(true);
                    errorReport.Create();
				}
				catch (Exception ex1)
				{
					InternalErrorHandler(ex1, true);
				}
				//gather information, create file in xml format (with xslt, too), screenshots
				//and include them in a zipfile.
				XmlWriter xmlWriter = null;
				try
				{
					XmlWriterSettings xmlSettings = new XmlWriterSettings();
					// With CloseOutput set, closing the writer also closes the FileStream opened
					// below.
					xmlSettings.CloseOutput = true;
					xmlSettings.Encoding = Encoding.Unicode;
					xmlSettings.Indent = true;
					xmlWriter = XmlWriter.Create(File.Open(Path.Combine(errorReport.FullName, "ErrorReport.xml"), FileMode.Create, FileAccess.Write, FileShare.Read), xmlSettings);
					xmlWriter.WriteStartDocument();
					
					//Include XSLT-Stylesheet
					FileInfo errorhandlerXSLT = new FileInfo(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine(Properties.Settings.Default.AppDataFolder, Properties.Settings.Default.AppDataFolderDesigns)), @"System\ErrorHandler\default.xsl"));
					if (errorhandlerXSLT.Exists)
						xmlWriter.WriteProcessingInstruction("xml-stylesheet", string.Format("type='text/xsl' href='{0}'", errorhandlerXSLT.FullName));
					xmlWriter.WriteComment(string.Format("{0} {1} Error Report, generated {2}", AssemblyData.Title, AssemblyData.AssemblyVersion, DateTime.Now.ToString()));

					xmlWriter.WriteStartElement("ErrorReport");

					#region general ML Information
					//PrireLor Information
					xmlWriter.WriteStartElement("MLInformation");
					ArrayList MLInformation = new ArrayList();
					MLInformation.Add(new string[]{"MLVersion", AssemblyData.AssemblyVersion});
					MLInformation.Add(new string[]{"MLPath", Application.StartupPath});

					//DICTIONARY INFORMATION
					try
					{
						MLInformation.Add(new string[] { "DictionaryDescription", MainForm.Dictionary.Description });
						MLInformation.Add(new string[] { "DictionaryAuthor", MainForm.Dictionary.Author });
						MLInformation.Add(new string[] { "DictionaryCategory", MainForm.Dictionary.Category.ToString() });
						MLInformation.Add(new string[] { "DictionaryPath", MainForm.Dictionary.DictionaryPath });
						MLInformation.Add(new string[] { "DictionaryCardID", MainForm.Dictionary.CurrentCard.ToString() });
						MLInformation.Add(new string[] { "DictionaryCardCount", MainForm.Dictionary.Cards.Cards.Count.ToString() });
						MLInformation.Add(new string[] { "DictionaryChapterCount", MainForm.Dictionary.Chapters.Chapters.Count.ToString() });
						MLInformation.Add(new string[] { "DictionaryStyleSheetsUsed", MainForm.Dictionary.UseDictionaryStyleSheets.ToString() });
						MLInformation.Add(new string[] { "DictionaryQuestionStyleSheet", MainForm.Dictionary.QuestionStyleSheet });
						MLInformation.Add(new string[] { "DictionaryAnswerStyleSheet", MainForm.Dictionary.AnswerStyleSheet });
					}
					catch
					{
						MLInformation.Add(new string[] { "Dictionary", "Readout failed." });
					}

					//DICTIONARY FILE INFORMATION
					try
					{
						MLInformation.Add(new string[] { "DictionarySize", new FileInfo(MainForm.Dictionary.DictionaryPath).Length.ToString() + " Bytes" });
						MLInformation.Add(new string[] { "DictionaryFileAttributes", new FileInfo(MainForm.Dictionary.DictionaryPath).Attributes.ToString() });
						MLInformation.Add(new string[] { "DictionaryACL", new FileInfo(MainForm.Dictionary.DictionaryPath).GetAccessControl().GetSecurityDescriptorSddlForm(AccessControlSections.All) });

						//WINDOWS USER CONTEXT
						MLInformation.Add(new string[] { "LoggedinUser", string.Format("{0} - {1}", Environment.UserName, new NTAccount(Environment.UserName).Translate(typeof(SecurityIdentifier)).Value) });
					}
					catch
					{
						MLInformation.Add(new string[] { "DictionaryFile", "Readout failed." });
					}

					//write out MLInformation
					foreach (string[] element in MLInformation)
						xmlWriter.WriteElementString(element[0], element[1]);

					//write out DictionaryCard/<entryname> for mass information
					string cardInformation = "DictionaryCardXML";
					try
					{
						//find unfiltered card
						XmlDocument dictionaryXML = new XmlDocument();
						// With a null resolver, loading the dictionary does not fetch any external
						// DTDs or entities.
						dictionaryXML.XmlResolver = null;
						dictionaryXML.LoadXml(MainForm.Dictionary.Xml);

						XmlNode cardNode = dictionaryXML.SelectSingleNode(string.Format("//card[@id = '{0}']", MainForm.Dictionary.CurrentCard.ToString()));
						if (cardNode != null)
						{
							xmlWriter.WriteStartElement(cardInformation);
							// WriteRaw inserts the card's inner XML unescaped, as real elements
							// inside DictionaryCardXML.
							xmlWriter.WriteRaw(cardNode.InnerXml);
							xmlWriter.WriteEndElement();
						}
						else
							xmlWriter.WriteElementString(cardInformation, "Card ID not found!");
					}
					catch
					{
						xmlWriter.WriteElementString(cardInformation, "Readout failed.");
					}

					xmlWriter.WriteEndElement(); //MLInformation
					#endregion general ML Information

					#region SystemInformation
					//SystemInformation
					xmlWriter.WriteStartElement("SystemInformation");
					ArrayList sysInformation = new ArrayList();
					try
					{
						//append more information if any is available
						sysInformation.Add(new string[] { "OSVersion", Environment.OSVersion.ToString() });
						sysInformation.Add(new string[] { "IEVersion", Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Internet Explorer", "Version", "-").ToString() });
						sysInformation.Add(new string[] { "CLRVersion", Environment.Version.ToString() });
						sysInformation.Add(new string[] { "SystemDirectory", Environment.SystemDirectory });
					}
						
					catch
					{
						sysInformation.Add(new string[]{"SystemInformation", "Readout failed."});
					}

					//write out SystemInformation
					foreach (string[] element in sysInformation)
						xmlWriter.WriteElementString(element[0], element[1]);
					xmlWriter.WriteEndElement(); //SystemInformation
					#endregion SystemInformation

					#region XMLWriteException
					XMLWriteException(xmlWriter, exception);
					#endregion XMLWriteException
					xmlWriter.WriteEndElement(); //ErrorReport
				}
				catch(Exception ex1)
				{
					InternalErrorHandler(ex1, false);
				}
				finally
				{
					// Closing in finally releases the file even after a partial write, which can
					// leave the XML unclosed.
					if (xmlWriter != null)
						xmlWriter.Close();
				}

				//screenshot (all screens!)
				try
				{
				    int screenCounter = 1;
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        Bitmap memoryImage = new Bitmap(screen.Bounds.Width, screen.Bounds.Height, PixelFormat.Format32bppRgb);
                        Graphics memoryGraphics = Graphics.FromImage(memoryImage);
                        // Each screen is copied from its own virtual-desktop origin, which can be
                        // negative for secondary monitors, into its own bitmap at 0,0.
                        memoryGraphics.CopyFromScreen(screen.Bounds.X, screen.Bounds.Y, 0, 0, screen.Bounds.Size, CopyPixelOperation.SourceCopy);
                        memoryGraphics.Dispose();

                        EncoderParameters imageEncoderParameters = new EncoderParameters(1);
                        // JPEG quality 15 combined with the grayscale conversion keeps screenshot
                        // files small.
                        imageEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 15L);

                        // Screens are numbered from 1. A failure here ends the loop, but
                        // screenshots already saved are kept.
                        using (Bitmap grayscaleImage = ConvertToGrayscale(memoryImage))
                            grayscaleImage.Save(Path.Combine(errorReport.FullName, string.Format("ScreenshotScreen{0}.jpg", screenCounter.ToString())), GetEncoderInfo("image/jpeg"), imageEncoderParameters);
                        memoryImage.Dispose();
                        screenCounter++;
                    }
				  
				}
				catch
				{
					//we don't care if screenshot could not be taken.
				}

				//dump xml
				StreamWriter sw = null;
				try
				{
					// The dictionary XML is dumped in UTF-16 under the dictionary file's name with
					// ".xml" appended.
					sw = new StreamWriter(Path.Combine(errorReport.FullName, new FileInfo(MainForm.Dictionary.DictionaryPath).Name + ".xml"), false, Encoding.Unicode);
					sw.Write(MainForm.Dictionary.Xml);
				}
				catch
				{
					//we don't care if xml file could not be dumped.
				}
				finally
				{
					if (sw != null)
						sw.Close();
				}

				//populate file select listview
				foreach (FileInfo file in errorReport.GetFiles())
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Tag = file;
					lvi.ToolTipText = file.FullName;
					lvi.Text = string.Format("{0} ({1})", file.Name, Tools.FileSizeToString(file.Length));
					// Screenshots start unchecked, so they go into the zip only if the user checks
					// them. This works because the display text begins with the file name.
					lvi.Checked = (lvi.Text.ToLower().StartsWith("screenshot")) ? false : true;
					listViewFiles.Items.Add(lvi);
				}
			}
		}
		/// <summary>
		/// Handles the Click event of the buttonSend control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonSend_Click(object sender, System.EventArgs e)
		{
			try
			{
				//generate error zip
				DirectoryInfo errorReports = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Path.Combine(PrireLor.Properties.Settings.Default.AppDataFolder, PrireLor.Properties.Settings.Default.AppDataFolderErrorReportsUnsent)));
				// The zip is written into the unsent folder first. A transfer that fails leaves it
				// there, and the constructor's null-exception path picks it up again.
				FileInfo errorReport = ErrorReportGenerate(errorReports);

				if (errorReport != null && errorReport.Exists)
				{
					if (Properties.Settings.Default.ENABLE_ErrorReportviaWebservice)
						ErrorReportBeginTransfer(errorReport, true);
					else
						ErrorReportTransferViaEmail(errorReport);
				}

				Close();
			}
			catch(Exception ex)
			{
				InternalErrorHandler(ex, true);
			}
		}
		/// <summary>
		/// Handles the Click event of the buttonDontSend control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonDontSend_Click(object sender, System.EventArgs e)
		{
			try
			{
				//let's save this report
				Close();
                Application.DoEvents();

				//generate error zip
				DirectoryInfo errorReports = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Path.Combine(PrireLor.Properties.Settings.Default.AppDataFolder, PrireLor.Properties.Settings.Default.AppDataFolderErrorReports)));
				ErrorReportGenerate(errorReports);
			}
			catch
			{
			}
		}
		#endregion events

		/// <summary>
		/// Starts a thread to transfer an error report and tries to transfer it.
		/// </summary>
		/// <param name="errorReportFile">The error report file.</param>
		/// <param name="showMessages">if set to <c>true</c> balloon messages will be shown to the user.</param>
        public void ErrorReportBeginTransfer(FileInfo errorReportFile, bool showMessages)
        {
            if (errorReportFile.Exists)
            {
				if (trayiconForm == null)
				{
					// This is a hidden form with an empty region, created on the calling thread.
					// It owns the message loop that every tray icon is created and updated on, and
					// it is made once and reused by later transfers.
					trayiconForm = new Form();
					trayiconForm.Disposed += new EventHandler(trayiconForm_Disposed);
					trayiconForm.ShowIcon = false;
					trayiconForm.ShowInTaskbar = false;
					trayiconForm.Region = new Region(new Rectangle(0, 0, 0, 0));
					trayiconForm.CreateControl();
					trayiconForm.Show();
				}

				ParameterizedThreadStart transferInformation = new ParameterizedThreadStart(ErrorReportTransfer);
				Thread transferThread = new Thread(transferInformation);
				transferThread.Start(new object[] { errorReportFile, showMessages });
            }
        }

		private void trayiconForm_Disposed(object sender, EventArgs e)
		{
			lock (threadList)
			{
				//terminate all threads that are maybe still running
				if (threadList.Count > 0)
				{
					// Transfer threads check CancelAllThreads between chunks. They get 500 ms to
					// stop on their own before the remaining live ones are aborted.
					CancelAllThreads = true;
					//give it some time to cancel
					Thread.Sleep(500);
					//cancel it by hand
					foreach (Thread thread in threadList)
						if ((thread != null) && (thread.IsAlive))
							thread.Abort();
				}
			}
			
			//finally clean up trayicons
			lock (trayiconList)
			{
				//dispose all trayicons
				if (trayiconList.Count > 0)
					foreach (NotifyIcon trayicon in trayiconList)
					{
						if (trayicon != null)
						{
							trayicon.Icon = null;
							trayicon.Visible = false;
							trayicon.Dispose();
						}
					}
			}
		}

		/// <summary>
		/// Errors the report transfer via email. This method calls Exit() since no further processing is needed when the mailer is initialized.
		/// </summary>
		/// <param name="errorReportFile">The error report file.</param>
		public void ErrorReportTransferViaEmail(FileInfo errorReportFile)
		{
			string ErrorReportFileText = Properties.Resources.ERROR_MAIL_ATTACHFILETEXT;
			// The report is moved to the ErrorReports folder first, so it will not be uploaded
			// later. The path goes on the clipboard for the user to attach by hand.
			errorReportFile = ErrorReportMoveToSend(errorReportFile);
			if (errorReportFile != null && errorReportFile.Exists)
			{
				//put errorreport-path to clipboard...
				Clipboard.SetDataObject(errorReportFile.FullName, true);
				ErrorReportFileText = string.Format(ErrorReportFileText, errorReportFile.FullName);
		}
			else
				ErrorReportFileText = string.Empty;
			
			//limit exception message length to 1350 chars which is the maximum mailto can retrieve in mozilla and thunderbird
			string exception = ErrorMessage.Tag as string;
			if (exception.Length > 1350)
				exception = exception.Substring(0, 1350);

			string mailContents = string.Format(Properties.Resources.ERROR_MAIL_TEXT
				, AssemblyData.AssemblyVersion
				, Uri.EscapeDataString(ErrorReportFileText)
				, Uri.EscapeDataString(ErrorMessage.Text)
				, Uri.EscapeDataString(exception)
				, Uri.EscapeDataString(UserDescription.Text));

			//encode CRLf
			mailContents = mailContents.Replace(Environment.NewLine, "%0A");

			try
			{
				Process.Start(mailContents);
			}
			catch
			{
				MessageBox.Show(Properties.Resources.ERROR_LAUNCH_EXTERNAL_APPLICATION_TEXT, Properties.Resources.ERROR_LAUNCH_EXTERNAL_APPLICATION_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			Close();
		}

		/// <summary>
		/// Moves the error report to the send-queue
		/// </summary>
		/// <param name="errorReportFile">The error report file.</param>
		public FileInfo ErrorReportMoveToSend(FileInfo errorReportFile)
		{
			if (errorReportFile.Exists)
			{
				FileInfo errorReportDestination = new FileInfo(Path.Combine(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Path.Combine(PrireLor.Properties.Settings.Default.AppDataFolder, PrireLor.Properties.Settings.Default.AppDataFolderErrorReports)), errorReportFile.Name));
				if (!errorReportDestination.Directory.Exists)
					errorReportDestination.Directory.Create();
				// If a report with this name is already in the target folder, that copy is kept
				// and the source is deleted. Either way the destination is returned.
				if (!errorReportDestination.Exists)
					File.Move(errorReportFile.FullName, errorReportDestination.FullName);
				else
				{
					//if target-file exists (from an earlier transfer)
					//just delete it.
					try { errorReportFile.Delete(); }
					catch { }
				}
				errorReportFile = errorReportDestination;
				// Refresh updates Exists and Length after the move.
				errorReportFile.Refresh();
			}
			return errorReportFile;
		}

		/// <summary>
		/// Generates an error report from the listViewFiles contents and writes it to the specified path.
		/// </summary>
		/// <param name="errorReportPath">Path where the error report should be stored.</param>
		/// <returns></returns>
		private FileInfo ErrorReportGenerate(DirectoryInfo errorReportPath)
		{
			ZipOutputStream s = null;
			try
			{
				// With nothing checked, no zip is written and null is returned. Callers test for
				// null before sending.
				if (listViewFiles.CheckedItems.Count > 0)
				{
					//generate error zip
					FileInfo tempFile = new FileInfo(Path.Combine(errorReportPath.FullName, string.Format("{0}_ErrorReport_{1}_{2}.zip", AssemblyData.Title, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"), AssemblyData.AssemblyVersion)));
					if (!tempFile.Directory.Exists)
						tempFile.Directory.Create();
					s = new ZipOutputStream(File.Create(tempFile.FullName));
					s.SetLevel(9); // 0-9, 9 being the highest compression
					foreach (ListViewItem file in listViewFiles.CheckedItems)
					{
						ZipEntry entry = new ZipEntry(((FileInfo)file.Tag).Name);
						s.PutNextEntry(entry);
						BinaryReader br = new BinaryReader(new FileStream(((FileInfo)file.Tag).FullName, FileMode.Open, FileAccess.Read));
						// Each file is read whole into memory. Convert.ToInt32 throws
						// OverflowException for files over Int32.MaxValue bytes.
						Int32 size = Convert.ToInt32(((FileInfo)file.Tag).Length);
						Byte[] buffer = new Byte[size];
						br.Read(buffer, 0, size);
						s.Write(buffer, 0, size);
						br.Close();
					}

					//add user description
					if (!string.IsNullOrEmpty(UserDescription.Text))
					{
						s.PutNextEntry(new ZipEntry("UserDescription.txt"));
                        // The user note is stored as a separate UTF-16 entry next to the zip
                        // comment.
                        s.Write(Encoding.Unicode.GetBytes(UserDescription.Text), 0, Encoding.Unicode.GetByteCount(UserDescription.Text));
					}
					
					//add error message
					s.SetComment(ErrorMessage.Text + ErrorMessage.Tag + Environment.NewLine + @"User Description: " + UserDescription.Text);	//stored as "short-description" in logfiles
					s.Finish();

					return tempFile;
				}
				else
				{
					return null;
				}
			}
			finally
			{
				// The temp folder is always deleted here, whether a zip was written, nothing was
				// checked or an exception left early. The list items then point at files that no
				// longer exist, so only the first call of this method can build a report.
				if (s != null)
					s.Close();
				try
				{
					DirectoryInfo di = listViewFiles.Tag as DirectoryInfo;
					if (di != null)
						di.Delete(true);
				}
				catch { }
			}
		}
		#region Callbacks
		/// <summary>
		/// Handles the MouseDoubleClick event of the listViewFiles control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventHandler"/> instance containing the event data.</param>
		private void listViewFiles_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The double-click also toggles the checkbox. If the file cannot be opened, its
				// folder is opened instead.
				listViewFiles.SelectedItems[0].Checked = !(listViewFiles.SelectedItems[0].Checked);
				try
				{
					Process.Start((listViewFiles.SelectedItems[0].Tag as FileInfo).FullName);
				}
				catch
				{
					try
					{
						Process.Start((listViewFiles.SelectedItems[0].Tag as FileInfo).Directory.FullName);
					}
					catch (Exception ex)
					{
						InternalErrorHandler(ex, false);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Errors the report transfer.
		/// </summary>
		/// <param name="param">An array of objects, whose first element is the error report file info, and the second the showMessage bool.</param>
		private void ErrorReportTransfer(object param)
		{
			// Only a two-element array of FileInfo and bool is handled. Any other param makes the
			// thread end without doing anything.
			if (param is Array)
			{
				if ((param as Array).Length == 2)
				{
					//add this thread to our list of threads which will be processed.
					lock (threadList)
					{
						threadList.Add(Thread.CurrentThread);
					}
					// Only one upload runs at a time. Every call of ErrorReportBeginTransfer
					// starts its own thread, and the extra threads queue here.
					lock (TransferLock)		//only allow 1 thread at a time to act in here
					{
						FileInfo errorReportFile = ((param as Array).GetValue(0) as FileInfo);

						//add this thread's own icon
						NotifyIcon trayicon = TrayIconCreate();
						TrayIconSetText(trayicon, Properties.Resources.ERROR_TRANSMIT_SENDING, (bool)((param as Array).GetValue(1)));

						ErrorReportService transferService = null;
						bool bSuccess = false;
						try
						{
							if (!CancelAllThreads)
							{
								//read errorfile into mem
								byte[] bErrorReport = File.ReadAllBytes(errorReportFile.FullName);

								//prepare webservice
								transferService = new ErrorReportService();
								// Giving the proxy a CookieContainer keeps server cookies across
								// TransferStart, TransferChunk and TransferFinish, so all three
								// calls share one session.
								transferService.CookieContainer = new CookieContainer();

								//begin transfer
								const int chunkDataSize = 4 * 1024;
								// Multiplying by 1.0 forces floating division so Math.Ceiling can
								// round up. A zero-length file gives 0 chunks: the loop is skipped
								// and TransferFinish is called with 0.
								Int32 chunkCount = Convert.ToInt32(Math.Ceiling(errorReportFile.Length * 1.0 / chunkDataSize));
								if (bSuccess = transferService.TransferStart(errorReportFile.Name, bErrorReport.Length, chunkDataSize))
								{
									for (int i = 0; i < chunkCount; i++)
									{
										if (CancelAllThreads)
										{
											bSuccess = false;
											break;
										}

										//how many bytes should be transfered?
										int iSize = 0;
										// Worked numbers for 10000 bytes with 4096-byte chunks:
										// chunkCount = ceiling(10000 / 4096) = 3, sent as 4096,
										// 4096 and 10000 % 4096 = 1808. For 8192 bytes both chunks
										// are full, because the >= test takes the full size before
										// the modulo could give 0.
										if (bErrorReport.Length >= (i + 1) * chunkDataSize)
											iSize = chunkDataSize;
										else
											iSize = bErrorReport.Length % chunkDataSize;
	
										//generate chunk
										Byte[] data = new Byte[iSize];
										CopyByteArrayTo(bErrorReport, data, i * chunkDataSize, 0, iSize);
										
										//transfer chunk
										if (!(bSuccess = transferService.TransferChunk(errorReportFile.Name, data, chunkCount)))
											break;
										else
											if (trayicon != null) 
											{
												// The progress value is i / chunkCount after chunk i
												// is sent, so it tops out at (chunkCount - 1) /
												// chunkCount and never shows 100.
												TrayIconSetText(trayicon, string.Format(Properties.Resources.ERROR_TRANSMIT_SENDSTAT, 1.0 * i / chunkCount), false);
												TrayIconPercent(trayicon, 1.0 * i / chunkCount);
											}
									}
									if (bSuccess)
									{
										//finish transfer
										bSuccess = transferService.TransferFinish(errorReportFile.Name, chunkCount);
									}
								}
							}

							//move errorReport-file to archive since it seems to be present at the server.
							if (bSuccess || UserCanceled)
							{
								errorReportFile = ErrorReportMoveToSend(errorReportFile);
							}
							else
							{
								if (trayicon != null)
								{
									//transfer failed, tell user
									TrayIconSetText(trayicon, Properties.Resources.ERROR_TRANSMIT_SERVERERROR, (bool)((param as Array).GetValue(1)));
									// The thread holds the icon for 10 seconds, matching the
									// balloon timeout, so the failure balloon stays readable
									// before the finally block disposes the icon.
									if ((bool)((param as Array).GetValue(1)))
										Thread.Sleep(10000);
								}
							}
						}
						catch
						{
							//some exception occured...
							if (trayicon != null)
							{
								//transfer failed, tell user
								TrayIconSetText(trayicon, Properties.Resources.ERROR_TRANSMIT_ERROR, (bool)((param as Array).GetValue(1)));
								if ((bool)((param as Array).GetValue(1)))
									Thread.Sleep(10000);
							}
						}
						finally
						{
							if (transferService != null)
								transferService.Abort();
							//transfer finished, dispose icon
							if (trayicon != null)
								TrayIconDispose(trayicon);

							//remove this thread from our list of threads which will be processed.
							lock (threadList)
							{
								if (threadList.Contains(Thread.CurrentThread))
									threadList.Remove(Thread.CurrentThread);

								if (threadList.Count < 1)	//if there are no further threads left, close trayiconForm
								{
									// BeginInvoke rather than Invoke, because this thread still
									// holds the threadList lock. trayiconForm_Disposed runs on the
									// form's thread and takes the same lock, so a blocking Invoke
									// here could wait on it forever.
									if (trayiconForm.IsHandleCreated)
										trayiconForm.BeginInvoke((MethodInvoker)delegate() { trayiconForm.Close(); });
								}
							}
							//kill yourself
							Thread.CurrentThread.Abort();
						}
					}
				}
			}
		}

		/// <summary>
		/// General Exception-Handler
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="closeform">if set to <c>true</c> close this window.</param>
		public void InternalErrorHandler(Exception exception, bool closeform)
		{
			MessageBox.Show(string.Format(Properties.Resources.ERROR_INTERNALERROR
				, Environment.NewLine + Environment.NewLine
				, exception.Message + exception.StackTrace)
				, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			//copy to clipboard just in case
			Clipboard.SetDataObject(exception.ToString(), true);

			if (closeform)
				Close();
		}

		#region Tray Icon functions
		/// <summary>
		/// Creates a tray icon and returns it to the calling thread.
		/// </summary>
		/// <returns>Trayicon for calling thread.</returns>
		private NotifyIcon TrayIconCreate()
		{
			if (!trayiconForm.InvokeRequired)
			{
				NotifyIcon trayicon = new NotifyIcon();
				
				lock (trayiconList)
				{
					trayiconList.Add(trayicon);
				}
				ContextMenuStrip contextMenu = new ContextMenuStrip();
				contextMenu.Tag = trayicon;
				contextMenu.Opening += new CancelEventHandler(contextMenu_Opening);
				trayicon.ContextMenuStrip = contextMenu;
				trayicon.BalloonTipTitle = AssemblyData.Title;
				TrayIconSetText(trayicon, AssemblyData.Title, false);
				TrayIconPercent(trayicon, 0);
				// The menu is filled once right away so it already has items before the first
				// right-click.
				contextMenu_Opening(trayicon.ContextMenuStrip, new CancelEventArgs(false));
				return trayicon;
			}
			else
				return trayiconForm.Invoke(trayiconDelegate) as NotifyIcon;
		}

		private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ContextMenuStrip ctxtMenu = sender as ContextMenuStrip;
			ctxtMenu.Items.Clear();
			
			ToolStripMenuItem menu = new ToolStripMenuItem();
			menu.Text = (ctxtMenu.Tag as NotifyIcon).BalloonTipText;
			menu.Enabled = false;
            Stream puzzleIcon = Assembly.GetExecutingAssembly().GetManifestResourceStream("PrireLor.Media.App.ico");
            if (puzzleIcon != null)
                menu.Image = new Icon(puzzleIcon).ToBitmap();
			ctxtMenu.Items.Add(menu);

		    string cancelThreadText = string.Empty;
			lock (threadList) 
			{
				// Only the wording depends on the count. The click always cancels every queued and
				// running transfer.
				if (threadList.Count <= 1)
					cancelThreadText = Properties.Resources.ERROR_TRANSMIT_CANCELTHIS;
				else
					cancelThreadText = string.Format(Properties.Resources.ERROR_TRANSMIT_CANCELALL, threadList.Count);
			}
			ToolStripMenuItem menu2 = new ToolStripMenuItem();
			menu2.Text = cancelThreadText;
			menu2.Click += new EventHandler(cancelUpload_Click);
            Stream stopIcon = Assembly.GetExecutingAssembly().GetManifestResourceStream("PrireLor.Icons.ErrorHandler.stop.png");
            if (stopIcon != null)
                menu2.Image = new Bitmap(stopIcon);
			ctxtMenu.Items.Add(menu2);
		}

		private void cancelUpload_Click(object sender, EventArgs e)
		{
			if (!this.InvokeRequired)
			{
				// Both flags are set on this form's thread. UserCanceled makes canceled reports
				// count as done at the move step.
				CancelAllThreads = true;
				UserCanceled = true;
			}
			else
				this.Invoke(new MethodInvoker(() => { cancelUpload_Click(sender, e); }));
		}

		/// <summary>
		/// Disposes the tray icon.
		/// </summary>
		/// <param name="trayicon">The tray icon.</param>
		private void TrayIconDispose(NotifyIcon trayicon)
		{
			if (!trayiconForm.InvokeRequired)
			{
				if (trayicon != null)
				{
					if (trayiconList.Contains(trayicon))
					trayiconList.Remove(trayicon);
					trayicon.Icon = null;
					trayicon.Visible = false;
					trayicon.Dispose();
				}
			}
			else
				trayiconForm.Invoke(new MethodInvoker(() => { TrayIconDispose(trayicon); }));
		}

		/// <summary>
		/// Sets the text of the specified tray icon.
		/// </summary>
		/// <param name="trayicon">The tray icon.</param>
		/// <param name="text">The text.</param>
		/// <param name="showBaloon">if set to <c>true</c> then a baloon tip will be shown to the user.</param>
		private void TrayIconSetText(NotifyIcon trayicon, string text, bool showBaloon)
		{
			if (!trayiconForm.InvokeRequired)
			{
				if (trayicon != null)
				{
					if (!string.IsNullOrEmpty(text))
					{
						// NotifyIcon.Text throws ArgumentException above 63 characters, so the
						// tooltip is cut to 60. The balloon gets the full text.
						if (text.Length < 60)
							trayicon.Text = text;
						else
							trayicon.Text = text.Substring(0, 60);
						
						trayicon.BalloonTipText = text;
						if (showBaloon)
							trayicon.ShowBalloonTip(10000);
					}
				}
			}
			else
				trayiconForm.Invoke(new MethodInvoker(() => { TrayIconSetText(trayicon, text, showBaloon); }));
		}

		/// <summary>
		/// Show progress of transfer as a percentage to the user.
		/// </summary>
		/// <param name="trayicon">The tray icon.</param>
		/// <param name="percentdouble">The percentdouble.</param>
		private void TrayIconPercent(NotifyIcon trayicon, double percentdouble)
		{
			if (!trayiconForm.InvokeRequired)
			{
				if (trayicon != null)
				{
					if (percentdouble < 0 || percentdouble > 1)
						return;

					// Example: 0.47 gives 47, is rounded down to 40 and formatted as "040", which
					// loads PrireLor.Icons.ErrorHandler.040.ico. Values outside 0 to 1 are
					// ignored.
					int percent = Convert.ToInt32(percentdouble*100);
					percent -= (percent%10);

					//change tray icon
					string strPercent = string.Format("{0:000}", Convert.ToInt16(percent)).Trim();
					
					try
					{
                        Stream puzzleIcon = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("PrireLor.Icons.ErrorHandler.{0}.ico", strPercent));
                        // If the resource is missing, the previous icon stays. The first call from
                        // TrayIconCreate is what makes the icon visible.
                        if (puzzleIcon != null)
                        {
                            // The icon's data is read at once, so the stream and the icon it
                            // replaces are released here.
                            Icon previousIcon = trayicon.Icon;
                            trayicon.Icon = new Icon(puzzleIcon);
                            puzzleIcon.Dispose();
                            if (previousIcon != null)
                                previousIcon.Dispose();
                        }
						if (!trayicon.Visible)
							trayicon.Visible = true;
					}
					catch { }
				}
			}
			else
				trayiconForm.Invoke(new MethodInvoker(() => { TrayIconPercent(trayicon, percentdouble); }));
		}
		#endregion Tray Icon functions

		#region Helper Functions
		private void XMLWriteException(XmlWriter xmlWriter, Exception exception)
		{
			if ((exception != null) && (xmlWriter != null))
			{
				// Inner exceptions nest as child Exception elements, one level per link in the
				// chain.
				xmlWriter.WriteStartElement("Exception");
				xmlWriter.WriteElementString("Message", exception.Message);
				xmlWriter.WriteElementString("Stacktrace", exception.StackTrace);

				if (exception.InnerException != null)
					XMLWriteException(xmlWriter, exception.InnerException);

				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Copy byte array from one array to another
		/// </summary>
		/// <param name="Source">Source array</param>
		/// <param name="Target">Destination array</param>
		/// <param name="SourceStartIndex">Start index in source array</param>
		/// <param name="TargetStartIndex">Start index in destination array</param>
		/// <param name="Count">How many bytes to copy</param>
		private void CopyByteArrayTo(byte[] Source, byte[] Target, long SourceStartIndex, long TargetStartIndex, long Count)
		{
			// Target index i reads Source[SourceStartIndex + (i - TargetStartIndex)]. Example:
			// copying 3 bytes from source 8 to target 0 copies source 8 to 10 into target 0 to 2.
			for (long i = TargetStartIndex; i < TargetStartIndex + Count; i++)
				Target[i] = Source[SourceStartIndex + i - TargetStartIndex];
		}

		private static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			int j;
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			for (j = 0; j < encoders.Length; ++j)
			{
				if (encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			// null means no installed encoder has this MIME type.
			return null;
		}

        /// <summary>
        /// Each output channel becomes 0.3 R + 0.59 G + 0.11 B. The weights sum to 1, so white
        /// stays white. Pure red (255, 0, 0) becomes gray 76.5, and alpha is unchanged.
        /// </summary>
        private static Bitmap ConvertToGrayscale(Bitmap original)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image
            Graphics g = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
               new float[][] 
	      {
		 new float[] {.3f, .3f, .3f, 0, 0},
		 new float[] {.59f, .59f, .59f, 0, 0},
		 new float[] {.11f, .11f, .11f, 0, 0},
		 new float[] {0, 0, 0, 1, 0},
	         new float[] {0, 0, 0, 0, 1}
	      });

            //create some image attributes
            ImageAttributes attributes = new ImageAttributes();

            //set the color matrix attribute
            attributes.SetColorMatrix(colorMatrix);

            //draw the original image on the new image
            //using the grayscale color matrix
            g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
               0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

            //dispose the Graphics object
            g.Dispose();
            return newBitmap;
        }  
		#endregion Helper Functions

		private void ErrorHandler_FormClosed(object sender, FormClosedEventArgs e)
		{

		}
	}
}
