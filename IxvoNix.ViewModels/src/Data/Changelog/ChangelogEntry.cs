/*
 * Serves changelog entries for a device and its children from a shared static list. LoadChangelog
 * starts background loading at most once. The loading task sets the list to an empty list, so
 * GetChanges yields nothing both before and after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using IO = System.IO;

using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Concrete.Modules;

namespace IxvoNix.ViewModels.Data.Changelog
{
	public class ChangelogEntry
	{
		public DateTime ChangeDate { get; set; }
		public DateTime Version { get; set; }
		public string ModuleName { get; set; }
		public IEnumerable<string> Devices { get; set; }
		public string Description { get; set; }
	}


	public static class ModuleChangelogManager
	{
		const string CHANGELOG_FILE_PATH = @"";


		private static IEnumerable<ChangelogEntry> _changelogEntries;


		public static IEnumerable<ChangelogEntry> GetChanges(MLGBase mlgObj)
		{
			// The device's children are searched as well as the device itself. GetChanges yields
			// nothing if LoadChangelog has not yet set _changelogEntries.
			foreach (var module in mlgObj.Children.With(mlgObj))
			{
				// Entries match by exact equality of ModuleName and the module's Name, so an entry
				// is yielded once for every module carrying that name.
				var moduleEntries = (_changelogEntries ?? Enumerable.Empty<ChangelogEntry>()).Where(x => x.ModuleName == module.Name);

				foreach (var entry in moduleEntries)
				{
					yield return entry;
				}
			}
		}


		public static void LoadChangelog()
		{
			// keep already loaded list
			if (_changelogEntries != null)
			{
				return;
			}

			// The task is not awaited: LoadChangelog returns before _changelogEntries is set.
			Task.Run(LoadChangelogEntriesTask);
		}
		private static void LoadChangelogEntriesTask()
		{
			_changelogEntries = new List<ChangelogEntry>();
			return;
		}

		/// <summary>
		/// Reads the file as UTF-8, line by line. On any exception it logs the message and returns
		/// the lines read so far, possibly none.
		/// </summary>
		private static async Task<IEnumerable<string>> LoadChangelogFileLines()
		{
			List<string> loadedLines = new List<string>();
			try
			{
				using (var sr = new IO.StreamReader(CHANGELOG_FILE_PATH,
					System.Text.Encoding.UTF8))
				{
					string line;

					while ((line = await sr.ReadLineAsync()) != null)
					{
						loadedLines.Add(line);
					}
				}
			}
			catch (Exception ex)
			{
				Reporter.LogError("Could not open changelog file: " + ex.Message);
			}

			return loadedLines;
		}



	}
}
