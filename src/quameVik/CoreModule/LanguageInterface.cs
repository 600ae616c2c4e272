using System;
using System.Collections.Generic;
using System.IO;

namespace quameVik.CoreModule
{
	/// <summary>
	/// The texts of Language.txt beside the program, a key=text line each.
	/// </summary>
	public class LanguageInterface
	{
		static LanguageInterface instance;
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		LanguageInterface()
		{
			foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.txt")))
			{
				int at = line.IndexOf('=');
				if (at > 0)
				{
					texts[line.Substring(0, at).Trim()] = line.Substring(at + 1);
				}
			}
		}

		public static LanguageInterface Instance()
		{
			return instance ?? (instance = new LanguageInterface());
		}

		/// <summary>
		/// The key itself when the file has no text for it.
		/// </summary>
		public string GetStringTrim(string key)
		{
			string text;
			return texts.TryGetValue(key, out text) ? text.Trim() : key;
		}
	}
}
