using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace PrireLor
{
	static class Program
	{
		/// <summary>
		/// Opens the dictionary file named by the first argument in the main window.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e) { new ErrorHandler(e.Exception); };
			AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e) { new ErrorHandler((Exception)e.ExceptionObject); };

			if (args.Length == 0 || !File.Exists(args[0]))
			{
				MessageBox.Show(MSG.DIR_NOT_FOUND_TEXT, MSG.DIR_NOT_FOUND_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Uploads the error reports left unsent.
			new ErrorHandler(null);
			Application.Run(new MainForm(args[0]));
		}
	}
}
