/*
 * Runs the ImportDic screen over the same card file with semicolon, comma and tab separators. It
 * then tests the importExportTools helpers directly: splitting on separators outside quotes,
 * collapsing doubled quotes, and spotting where a file ends. A separate case checks that
 * CSVImporter reports an unreadable file by returning false.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using PrireLor.ImportExport;
using Xunit;

namespace PrireLor.Tests
{
	public class ImportTests
	{
		/// <summary>
		/// comboBoxType indexes 0, 1 and 2 are paired with semicolon, comma and tab.
		/// </summary>
		[Theory]
		[InlineData(0, ";")]
		[InlineData(1, ",")]
		[InlineData(2, "\t")]
		public void ImportAddsOneCardPerCompleteLineWithItsMediaToTheChapter(int kind, string separator)
		{
			string folder = Helpers.NewFolder();
			Dictionary dictionary = Helpers.OpenDictionary(folder);
			string file = Path.Combine(folder, "cards.txt");
			// The second line names the columns. q2's answer cell is empty, q3's audio cell holds
			// a lone quote, and q4 has no media.
			string[] lines = { "My cards", "Q|A|Q example|A example|audio|picture", "q1|a1|qe1|ae1|q1.wav|p1.png",
				"q2||qe2||q2.wav|p2.png", "q3|a3|||\"|", "q4|a4||||" };
			File.WriteAllLines(file, lines.Select(line => line.Replace("|", separator)));

			ImportDic screen = new ImportDic();
			Helpers.Get<ComboBox>(screen, "comboBoxType").SelectedIndex = kind;
			Helpers.Get<NumericUpDown>(screen, "numericUpDownHeader").Value = 1;
			Helpers.Get<TextBox>(screen, "textBoxFile").Text = file;
			Helpers.Get<ComboBox>(screen, "comboBoxChapter").SelectedIndex = 1;
			string[] fields = { "Question", "Answer", "Ex. Question", "Ex. Answer", "Sound Question", "Image Answer" };
			// Each column is selected in turn and then given its field, so the combo box change
			// applies to the selected column.
			for (int i = 0; i < fields.Length; i++)
			{
				Helpers.Get<ListBox>(screen, "listBoxColumns").SelectedIndex = i;
				Helpers.Get<ComboBox>(screen, "comboBoxField").SelectedItem = fields[i];
			}
			// The list entry joins the chosen field with the column name from the header line.
			Assert.Equal("Sound Question (audio)", Helpers.Get<ListBox>(screen, "listBoxColumns").Items[4]);

			Assert.True(screen.Import());

			Assert.Empty(Application.OpenForms.OfType<ErrorHandler>());
			XmlNodeList cards = dictionary.GetCardEntryList();
			// q2, whose answer cell is empty, is not imported; the other cards keep file order.
			Assert.Equal(new[] { "q1", "q3", "q4" }, cards.Cast<XmlNode>().Select(card => card["question"].InnerText));
			Assert.All(cards.Cast<XmlNode>(), card => Assert.Equal("1", card["chapter"].InnerText));
			Assert.Equal("<card id=\"0\"><chapter>1</chapter><question>q1</question><answer>a1</answer><questionexample>qe1</questionexample>" +
				"<answerexample>ae1</answerexample><questionaudio>q1.wav</questionaudio><answerimage>p1.png</answerimage></card>", cards[0].OuterXml);
			// The lone quote of q3's media cell becomes an empty file name.
			Assert.Equal("", cards[1]["questionaudio"].InnerText);
			// An empty media cell adds no questionaudio element at all.
			Assert.Null(cards[2]["questionaudio"]);
			Assert.DoesNotContain("q2", dictionary.Xml);
		}

		[Fact]
		public void ImportReportsAFileThatCannotBeOpened()
		{
			Helpers.OpenDictionary(Helpers.NewFolder());
			ColorProgressBar bar = new ColorProgressBar();
			// A path that cannot be opened makes Run return false instead of throwing.
			Assert.False(new CSVImporter("/nonexistent/cards.csv", 0, new[] { "Question ()" }, "One", 0, ref bar).Run());
		}

		[Fact]
		public void SplitKeepsSeparatorsInsideQuotesAndValidateTurnsDoubledQuotesIntoOne()
		{
			// Split keeps the quotes and the separator inside them, and yields an empty cell
			// between two adjacent separators.
			Assert.Equal(new[] { "a", "\"b;c\"", "", "d" }, importExportTools.SplitImportString("a;\"b;c\";;d", ';'));
			Assert.Equal(new[] { "x", "\"say \"hi\", then\"", "y" }, importExportTools.ValidateStringImport("x,\"say \"\"hi\"\", then\",y", ','));
			// A line without the separator gives a single empty cell.
			Assert.Equal(new[] { "" }, importExportTools.ValidateStringImport("a|b", '|'));
			// Split alone leaves doubled quotes as they are.
			Assert.Equal(new[] { "\"x \"\"2\"\"\"", "b" }, importExportTools.SplitImportString("\"x \"\"2\"\"\";b", ';'));
		}

		[Fact]
		public void EndOfFileIsAnEmptyLineOrOneStartingWithASeparatorOrEmptyFields()
		{
			Assert.True(importExportTools.EndOfFile("", '\t'));
			Assert.True(importExportTools.EndOfFile(";a", ';'));
			// A line whose leading cells are empty quoted pairs also counts as the end.
			Assert.True(importExportTools.EndOfFile("\"\",\"\",x", ','));
			Assert.False(importExportTools.EndOfFile("a\tb", '\t'));
			Assert.False(importExportTools.EndOfFile("a;b", ';'));
			// With '|' as separator, a two-cell line still counts as an end, in line with the
			// single empty cell ValidateStringImport gives for it.
			Assert.True(importExportTools.EndOfFile("a|b", '|'));
			Assert.True(importExportTools.EndOfFile(null, ','));
		}
	}
}
