using UnityEngine;
using System.Collections.Generic;

namespace Localization
{
	// The localized texts, read from the text asset Resources/Data/Localization/Strings:
	// one line per id, tab separated: id, then one column per Language (English, French, German, Spanish, Japanese).
	// The first line names the columns. "\n" in a text stands for a line break.
	public static class Strings
	{
		private const string c_dataPath = "Data/Localization/Strings";

		private static Dictionary<string, string[]> s_texts;

		public static Language CurrentLanguage { get; set; }

		public static string Get(StringID _id)
		{
			if (s_texts == null)
			{
				Load();
			}

			string[] texts;
			if (!s_texts.TryGetValue(_id.ToString(), out texts))
			{
				return _id.ToString();
			}

			int column = (int)CurrentLanguage;
			if (column < texts.Length && !string.IsNullOrEmpty(texts[column]))
			{
				return texts[column];
			}
			return texts[(int)Language.English];
		}

		private static void Load()
		{
			s_texts = new Dictionary<string, string[]>();

			TextAsset data = Resources.Load<TextAsset>(c_dataPath);
			if (data == null)
			{
				Debug.LogError("Localization: " + c_dataPath + " not found");
				return;
			}

			string[] lines = data.text.Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				if (line.Length == 0)
				{
					continue;
				}

				string[] columns = line.Split('\t');
				string[] texts = new string[columns.Length - 1];
				for (int c = 1; c < columns.Length; c++)
				{
					texts[c - 1] = columns[c].Replace("\\n", "\n");
				}
				s_texts[columns[0]] = texts;
			}
		}
	}
}
