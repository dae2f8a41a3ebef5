/*
 * Drives the error-report dialog end to end against a temporary application-data folder. The
 * dialog writes an ErrorReport.xml and lists it, Don't Send zips the checked files with the user's
 * text into ErrorReports, and Send uploads the zip to a local ErrorReportServer. Each test that
 * uploads first points the service setting at a free loopback port, so an upload reaches only the
 * test server or nothing. Reports left in ErrorReportsUnsent are retried when an ErrorHandler is
 * built with a null argument, and they stay put until a server answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using PrireLor.Properties;
using Xunit;

namespace PrireLor.Tests
{
	public class ErrorHandlerTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder and fresh
		/// report subfolders.
		/// </summary>
		private string folder = Helpers.NewFolder();

		public ErrorHandlerTests()
		{
			// An absolute folder name puts the program's application-data folder here.
			Settings.Default["AppDataFolder"] = folder;
		}

		private string ReportFolder(string name)
		{
			return Path.Combine(folder, name);
		}

		/// <summary>
		/// Port 0 lets the system pick a free loopback port. The probe is stopped at once so the
		/// test server can bind that port later, and the service URL setting is rewritten to use
		/// it.
		/// </summary>
		private static int PointServiceAtFreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Settings.Default["PrireLor_TransferErrorReport_ErrorReportService"] = "http://127.0.0.1:" + port + "/ErrorReportService.asmx";
			return port;
		}

		[Fact]
		public void DialogListsTheReportAndDontSendZipsTheCheckedFilesWithTheDescription()
		{
			Helpers.OpenDictionary(folder);
			ErrorHandler dialog = new ErrorHandler("Boom happened", "at Somewhere()");
			dialog.Show();
			ListView files = Helpers.Get<ListView>(dialog, "listViewFiles");
			// Single fails the test unless exactly one listed file, whose Tag carries its
			// FileInfo, is named ErrorReport.xml.
			FileInfo report = files.Items.Cast<ListViewItem>().Select(item => (FileInfo)item.Tag).Single(file => file.Name == "ErrorReport.xml");
			Assert.Contains("<Message>Boom happened</Message>", File.ReadAllText(report.FullName));
			Assert.Equal("Boom happened", Helpers.Get<Label>(dialog, "ErrorMessage").Text);

			Helpers.Get<TextBox>(dialog, "UserDescription").Text = "I clicked import";
			Helpers.Get<Button>(dialog, "buttonDontSend").PerformClick();

			// Exactly one zip must land in ErrorReports after Don't Send.
			using (ZipFile zip = new ZipFile(Directory.GetFiles(ReportFolder("ErrorReports")).Single()))
			{
				// Ordinal sorting keeps the check independent of entry order inside the zip; the
				// dictionary file is expected as test.odx.xml.
				Assert.Equal(new[] { "ErrorReport.xml", "UserDescription.txt", "test.odx.xml" }, zip.Cast<ZipEntry>().Select(entry => entry.Name).OrderBy(name => name, StringComparer.Ordinal));
				// The description entry is read as UTF-16 via Encoding.Unicode.
				string description = new StreamReader(zip.GetInputStream(zip.GetEntry("UserDescription.txt")), Encoding.Unicode).ReadToEnd();
				Assert.Equal("I clicked import", description);
			}
		}

		[Fact]
		public void SendUploadsTheReportInChunksAndMovesItToErrorReports()
		{
			Dictionary dictionary = Helpers.OpenDictionary(folder);
			// The 300 cards of random GUID text keep the zip above the 4096 bytes asserted below.
			for (int i = 0; i < 300; i++)
				dictionary.AddCard(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "", "", "", "", 0);
			ErrorReportServer.Server server = new ErrorReportServer.Server(PointServiceAtFreePort(), ReportFolder("received"));
			server.Start();

			ErrorHandler dialog = new ErrorHandler("Boom", "at Somewhere()");
			dialog.Show();
			Helpers.Get<Button>(dialog, "buttonSend").PerformClick();
			// Waits up to the sixty seconds PumpUntil allows for the dialog to close after
			// sending.
			Helpers.PumpUntil(() => Application.OpenForms.Count == 0);
			server.Stop();

			string sent = Directory.GetFiles(ReportFolder("ErrorReports")).Single();
			Assert.True(new FileInfo(sent).Length > 4096);
			// The server's copy must match the kept zip byte for byte.
			Assert.Equal(File.ReadAllBytes(sent), File.ReadAllBytes(Path.Combine(ReportFolder("received"), Path.GetFileName(sent))));
			Assert.Empty(Directory.GetFiles(ReportFolder("ErrorReportsUnsent")));
		}

		[Fact]
		public void AtStartAnUnsentReportStaysWhileNoServerAnswersAndIsUploadedOnceOneDoes()
		{
			string unsent = Path.Combine(ReportFolder("ErrorReportsUnsent"), "report.zip");
			Directory.CreateDirectory(ReportFolder("ErrorReportsUnsent"));
			byte[] content = new byte[10000];
			new Random().NextBytes(content);
			File.WriteAllBytes(unsent, content);
			int port = PointServiceAtFreePort();

			// No server listens on the port yet, so the retry fails and the file must remain.
			new ErrorHandler(null);
			Helpers.PumpUntil(() => Application.OpenForms.Count == 0);
			Assert.True(File.Exists(unsent));

			ErrorReportServer.Server server = new ErrorReportServer.Server(port, ReportFolder("received"));
			server.Start();
			// This second pass finds the server, uploads the report and moves it from
			// ErrorReportsUnsent to ErrorReports.
			new ErrorHandler(null);
			Helpers.PumpUntil(() => Application.OpenForms.Count == 0);
			server.Stop();

			Assert.False(File.Exists(unsent));
			Assert.Equal(content, File.ReadAllBytes(Path.Combine(ReportFolder("received"), "report.zip")));
			Assert.Equal(content, File.ReadAllBytes(Path.Combine(ReportFolder("ErrorReports"), "report.zip")));
		}
	}
}
