/*
 * Turns a spreadsheet export, already split into lines, into one NewsFeed per language column
 * group. Row one holds the version in its first cell, row two the language codes, and row three is
 * skipped. Each later row gives one entry per language, four cells each, and all feeds share the
 * row-one version.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.News
{
	// Parses TSV (Tab Seperated Values) text into NewsFeed 
	public static class NewsFeedTSVParsing
	{
		const char k_splitToken = '\t';
		const int k_columnsPerLanguage = 4;	//Title, Contents, Link URL, Link Button Text

		public static NewsFeed[] LoadNewsFeedFromTSVText(string[] a_tsvText)
		{
			// Fewer than four lines means there is no entry row, so parsing stops with null.
			if (a_tsvText.Length < 4)
			{
				Debug.LogError("TSV is not valid. Requires minimum 3 lines. (1 line for version/metadata, 1 line for languages, 1 line for unused title, 1 line for news feed entry)");
				return null;
			}

			//line 1 is version/meta data
			string[] versionDataLine = a_tsvText[0].Split(k_splitToken);

			if (versionDataLine.Length == 0)
			{
				Debug.LogError("TSV is not valid. Does not contain required meta data.");
				return null;
			}

			//version is the only required meta data
			int version = 0;
			if (!int.TryParse(versionDataLine[0], out version))
			{
				Debug.LogError("TSV is not valid. Version meta data is invalid.");
				return null;
			}

			//line 2 is language line
			string[] languageLine = a_tsvText[1].Split(k_splitToken);
			if (languageLine.Length < k_columnsPerLanguage)
			{
				Debug.LogError("TSV is not valid. Requires minimum " + k_columnsPerLanguage + " columns of language line.");
				return null;
			}

			// Integer division drops a trailing partial group: a 9-cell header yields 2 languages,
			// whose codes sit in cells 0 and 4.
			int numLanguages = languageLine.Length / k_columnsPerLanguage;
			NewsFeed[] allNewsFeeds = new NewsFeed[numLanguages];
			List< NewsFeedEntry>[] allNewsFeedEntries = new List< NewsFeedEntry>[numLanguages];

			for (int i = 0; i < numLanguages; ++i)
			{
				allNewsFeedEntries[i] = new List< NewsFeedEntry>();
			}

			//lines 0,1,2 are headers/languages/metadata, lines 3+ are actual news
			for (int i = 3; i < a_tsvText.Length; ++i)
			{
				string[] newsFeedEntryLine = a_tsvText[i].Split(k_splitToken);

				int currentColumn = 0;
				int languageColumn = 0;
				// Rows shorter than the header fill only the leading languages: with 2 languages,
				// a 6-cell row gives one entry to the first and none to the second, since 4 + 4
				// exceeds 6.
				while (currentColumn + k_columnsPerLanguage <= newsFeedEntryLine.Length && languageColumn < numLanguages)
				{
					NewsFeedEntry newsFeedEntry = new NewsFeedEntry();
					newsFeedEntry.Title = CleanString(newsFeedEntryLine[currentColumn + 0]);
					newsFeedEntry.Contents = CleanString(newsFeedEntryLine[currentColumn + 1]);
					newsFeedEntry.LinkURL = CleanString(newsFeedEntryLine[currentColumn + 2]);
					newsFeedEntry.LinkButtonText = CleanString(newsFeedEntryLine[currentColumn + 3]);

					// An entry needs both a title and contents; the link cells may be left empty.
					if (!string.IsNullOrEmpty(newsFeedEntry.Title) && !string.IsNullOrEmpty(newsFeedEntry.Contents))
					{
						allNewsFeedEntries[languageColumn].Add(newsFeedEntry);
					}
					else
					{
						Debug.LogWarning("Entry has no title or contents and will not be included. Entry: " + (i - 3) + " Language: " + languageLine[languageColumn * k_columnsPerLanguage]);
					}

					currentColumn += k_columnsPerLanguage;
					languageColumn++;
				}
			}

			//now populate news feeds
			for (int i = 0; i < numLanguages; ++i)
			{
				allNewsFeeds[i] = new NewsFeed();
				allNewsFeeds[i].Entries = allNewsFeedEntries[i].ToArray();
				allNewsFeeds[i].LanguageCode = languageLine[i * k_columnsPerLanguage];
				allNewsFeeds[i].Version = version;
			}

			return allNewsFeeds;
		}

		/// <summary>
		/// Treats the spreadsheet error text #VALUE! as an empty cell, so that value in Title or
		/// Contents drops the entry.
		/// </summary>
		static string CleanString(string a_input)
		{
			if (a_input.Equals("#VALUE!"))	//excel formatting for empty lines
			{
				return string.Empty;
			}

			return a_input;
		}
	}
}
