/*
 * Finds when the local chart catalog file was last updated by reading its text and parsing the
 * content of the first CatalogDate element. Any failure, from a missing file to a read error, is
 * logged and reported as false with a null date.
 */
using System;
using System.IO;
using Chartplanner.Manager.Logmanager;

namespace Chartplanner.ExternalSoftware.LorlavikSoftware
{
	public class LorlavikCatalog : ILorlavikCatalog
	{
		readonly string _catalogFile = "%PROGRAMDATA%/Chersoft/Oberon/CatalogEntries/Catalog.xml";

		public bool TryDetermineCatalogLastupdated(out DateTime? lastUpdate, string catalogFile = null)
		{
			try
			{
				// A null or empty argument falls back to the default path, whose %PROGRAMDATA%
				// part is expanded before use.
				if (string.IsNullOrEmpty(catalogFile)) catalogFile = _catalogFile;
				lastUpdate = null;
				if (!IsCatalogAvailable(catalogFile)) return false;

				lastUpdate = GetCatalogDateFromCatalog(File.ReadAllText(Environment.ExpandEnvironmentVariables(catalogFile)));
				// Returns true only when the file exists and a date was parsed from it.
				return lastUpdate.HasValue;
			}
			catch (Exception e)
			{
				new LoggingFactory().Controller.CpLogger.Log(e);
				lastUpdate = null;
				return false;
			}
		}

		private bool IsCatalogAvailable(string catalogFile)
		{
			var expandedCatalogFile = Environment.ExpandEnvironmentVariables(catalogFile);
			if (File.Exists(expandedCatalogFile)) return true;

			new LoggingFactory().Controller.CpLogger.Log("LorlavikCatalogInfo: not found " + _catalogFile + " (expanded to " + expandedCatalogFile + ")");
			return false;
		}

		private DateTime? GetCatalogDateFromCatalog(string xmlData)
		{
			string openingTag = "<CatalogDate>";
			string closingTag = "</CatalogDate>";

			if (xmlData.Contains(openingTag) && xmlData.Contains(closingTag))
			{
				// The opening tag is 13 characters long, so an opening tag at index 10 puts the
				// content start at 23, and a closing tag at index 33 gives a length of 10.
				int startIndex = xmlData.IndexOf(openingTag, StringComparison.Ordinal) + openingTag.Length;
				int endIndex = xmlData.IndexOf(closingTag, startIndex, StringComparison.Ordinal) - startIndex;
				string tagContent = xmlData.Substring(startIndex, endIndex);
				// DateTime.TryParse uses the current culture, so the accepted date formats depend
				// on the machine's settings.
				if (DateTime.TryParse(tagContent, out var date))
				{
					return date;
				}
				else
				{
					new LoggingFactory().Controller.CpLogger.Log("LorlavikCatalogInfo: not able to parse the found catalog date " + tagContent + " in file " + _catalogFile + ")");
				}
			}
			else
			{
				new LoggingFactory().Controller.CpLogger.Log("LorlavikCatalogInfo: " + _catalogFile + " does not contain the expected tag " + openingTag + ")");
			}

			return null;
		}
	}
}
