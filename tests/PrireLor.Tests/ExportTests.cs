/*
 * Exports the chosen chapter and fields of a small dictionary to CSV and checks the quoting of the
 * written lines. It then imports the file back with CSVCOMMAImport and checks the cards it adds.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using PrireLor.ImportExport;
using Xunit;

namespace PrireLor.Tests
{
	public class ExportTests
	{
		[Fact]
		public void ExportWritesTheCheckedFieldsOfTheCheckedChapterAndImportsBack()
		{
			string folder = Helpers.NewFolder();
			Dictionary dictionary = Helpers.OpenDictionary(folder);
			dictionary.AddCard("one", "eins", "", "", "", "", 0);
			dictionary.AddCard("two", "zwei, \"2\" x", "", "", "", "", 1);
			dictionary.AddCard("three", "drei", "", "", "", "", 1);
			dictionary.AddMedia(2, "old.wav", "questionaudio", true);
			dictionary.AddMedia(2, "extra.wav", "questionaudio");
			// Card 2 gets three media entries, yet the export shows only new.wav as its sound
			// question.
			dictionary.AddMedia(2, "new.wav", "questionaudio", true);

			ExportDic screen = new ExportDic();
			// Only chapter index 1, titled Two, is checked, so card one in chapter 0 is left out.
			Helpers.Get<CheckedListBox>(screen, "checkedListBoxChapters").SetItemChecked(1, true);
			CheckedListBox fields = Helpers.Get<CheckedListBox>(screen, "checkedListBoxFields");
			foreach (string field in new[] { "Question", "Answer", "Sound Question", "Chapter" })
				fields.SetItemChecked(fields.Items.IndexOf(field), true);
			string file = Path.Combine(folder, "export.csv");
			screen.Export(file);

			// Quotes inside a cell are doubled, and the cell is wrapped in quotes because of its
			// comma. The Chapter column holds the title, not the id.
			Assert.Equal(new[] { "Question,Answer,Sound Question,Chapter", "two,\"zwei, \"\"2\"\" x\",,Two", "three,drei,new.wav,Two" }, File.ReadAllLines(file));

			ColorProgressBar bar = new ColorProgressBar();
			string[] selfields = { "Question (Question)", "Answer (Answer)", "Sound Question (Sound Question)", " (Chapter)" };
			Assert.True(new CSVCOMMAImport(file, 0, selfields, "One", 0, ref bar).Run());
			// Skip(3) passes over the three cards added above.
			XmlNode[] imported = dictionary.GetCardEntryList().Cast<XmlNode>().Skip(3).ToArray();
			Assert.Equal(2, imported.Length);
			// On import the doubled quotes become single, but the wrapping quotes stay in the
			// answer.
			Assert.Equal("\"zwei, \"2\" x\"", imported[0]["answer"].InnerText);
			Assert.Equal("new.wav", imported[1]["questionaudio"].InnerText);
		}
	}
}
