using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrireLor.Tests
{
	static class Helpers
	{
		/// <summary>
		/// A new folder for one test's files.
		/// </summary>
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "PrireLorTests", Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Opens a new dictionary with the chapters "One" (id 0) and "Two" (id 1) as the program's
		/// dictionary.
		/// </summary>
		public static Dictionary OpenDictionary(string folder)
		{
			string path = Path.Combine(folder, "test.odx");
			File.WriteAllText(path, "<dictionary><general><description/><author/><category>0</category></general>" +
				"<chapter id=\"0\"><title>One</title><description/></chapter><chapter id=\"1\"><title>Two</title><description/></chapter></dictionary>");
			MainForm.Dictionary = new Dictionary(path);
			return MainForm.Dictionary;
		}

		/// <summary>
		/// The form's control held in the field of that name.
		/// </summary>
		public static T Get<T>(Form form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		/// <summary>
		/// Handles the messages of this thread until the condition holds.
		/// </summary>
		public static void PumpUntil(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(condition());
		}
	}
}
