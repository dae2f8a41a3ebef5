using System;
using System.Xml;

namespace PrireLor
{
	/// <summary>
	/// A dictionary file (extension PRIRELOR.FILE_EXTENSION): a root element holding the general
	/// section, the chapters <c>&lt;chapter id="N"&gt;</c> and the cards <c>&lt;card id="N"&gt;</c>.
	/// </summary>
	public class Dictionary
	{
		private XmlDocument document = new XmlDocument();
		private string dictionaryPath;
		private int currentCard;

		/// <summary>
		/// Loads the dictionary file; a missing or broken file throws.
		/// </summary>
		public Dictionary(string path)
		{
			dictionaryPath = path;
			document.Load(path);
		}

		/// <summary>
		/// Writes the dictionary back to its file.
		/// </summary>
		public void Save()
		{
			document.Save(dictionaryPath);
		}

		public string DictionaryPath { get { return dictionaryPath; } }
		public string Xml { get { return document.OuterXml; } }
		public string Description { get { return GetXmlString("general/description"); } }
		public string Author { get { return GetXmlString("general/author"); } }
		public string Category { get { return GetXmlString("general/category"); } }
		public bool UseDictionaryStyleSheets { get { return GetXmlString("general/usedictionarystylesheets") == "true"; } }
		public string QuestionStyleSheet { get { return GetXmlString("general/questionstylesheet"); } }
		public string AnswerStyleSheet { get { return GetXmlString("general/answerstylesheet"); } }

		/// <summary>
		/// The id of the card last added.
		/// </summary>
		public int CurrentCard { get { return currentCard; } }

		public CardCollection Cards { get { return new CardCollection(GetCardEntryList()); } }
		public ChapterCollection Chapters { get { return new ChapterCollection(document.DocumentElement.SelectNodes("chapter")); } }

		/// <summary>
		/// The text of the node at the XPath relative to the root element, or "" when there is none.
		/// </summary>
		public string GetXmlString(string xpath)
		{
			XmlNode node = document.DocumentElement.SelectSingleNode(xpath);
			return node == null ? "" : node.InnerText;
		}

		/// <summary>
		/// All card elements of the dictionary.
		/// </summary>
		public XmlNodeList GetCardEntryList()
		{
			return document.DocumentElement.SelectNodes("card");
		}

		/// <summary>
		/// Adds a card to the chapter and returns its new id, one above the highest id in the file.
		/// The images are stored only when not empty. The new card becomes CurrentCard.
		/// </summary>
		public int AddCard(string question, string answer, string questionExample, string answerExample, string questionImage, string answerImage, int chapter)
		{
			int id = 0;
			foreach (XmlNode node in GetCardEntryList())
				id = Math.Max(id, XmlConvert.ToInt32(node.Attributes["id"].Value) + 1);

			XmlElement card = document.CreateElement("card");
			card.SetAttribute("id", XmlConvert.ToString(id));
			string[,] entries = { { "chapter", XmlConvert.ToString(chapter) }, { "question", question }, { "answer", answer },
				{ "questionexample", questionExample }, { "answerexample", answerExample } };
			for (int i = 0; i < entries.GetLength(0); i++)
				card.AppendChild(document.CreateElement(entries[i, 0])).InnerText = entries[i, 1];
			document.DocumentElement.AppendChild(card);
			currentCard = id;

			if (questionImage.Length != 0)
				AddMedia(id, questionImage, "questionimage");
			if (answerImage.Length != 0)
				AddMedia(id, answerImage, "answerimage");
			return id;
		}

		/// <summary>
		/// Stores the media path under the card as an element named by type, e.g. "questionaudio".
		/// As default the file becomes the first element of that name, the one that is read back.
		/// </summary>
		public void AddMedia(int cardId, string path, string type, bool isDefault = false)
		{
			XmlNode card = document.DocumentElement.SelectSingleNode("card[@id='" + XmlConvert.ToString(cardId) + "']");
			XmlElement media = document.CreateElement(type);
			media.InnerText = path;
			XmlNode first = card.SelectSingleNode(type);
			if (isDefault && first != null)
				card.InsertBefore(media, first);
			else
				card.AppendChild(media);
		}

		/// <summary>
		/// The cards of a dictionary, read as Cards.Cards.
		/// </summary>
		public class CardCollection
		{
			internal CardCollection(XmlNodeList cards) { Cards = cards; }
			public XmlNodeList Cards { get; private set; }
		}

		/// <summary>
		/// The chapters of a dictionary, read as Chapters.Chapters.
		/// </summary>
		public class ChapterCollection
		{
			internal ChapterCollection(XmlNodeList chapters) { Chapters = chapters; }
			public XmlNodeList Chapters { get; private set; }
		}
	}
}
