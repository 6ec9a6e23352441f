/*
 * Lists default safety module configurations from .smc files anywhere under the source directory,
 * which is created on construction if it is missing. A file is listed only if its header can be
 * read, its FileType is exactly "SafetyModuleBase", and its TargetType parses as an integer. That
 * integer becomes the entry's Identificator, which the base List(int) overloads filter on. Entries
 * are produced lazily, once per enumeration.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core.DataIO.FileHandlers.Reading;

namespace IxvoNix.Core.DataIO.FileHandlers.Services
{
    public class SafetyModuleDefaultConfigurationService : DefaultConfigurationService
    {
        private const string SafetyModuleConfigurationFilesSearchPattern = "*.smc";
        private readonly DirectoryInfo _source;

        public SafetyModuleDefaultConfigurationService(string directoryPath)
        {
            if (string.IsNullOrWhiteSpace(directoryPath))
                throw new ArgumentException("Directory path cannot be empty.");

            _source = Directory.CreateDirectory(directoryPath);
        }

        protected override IEnumerable<DefaultConfigurationInfo> ListDefaultConfigurationFromDirectory()
        {
            foreach (FileInfo file in _source.EnumerateFiles(SafetyModuleConfigurationFilesSearchPattern, SearchOption.AllDirectories))
            {
                if (TryReadHeader(file, out Header header) && IsSafetyConfigurationFileAndHasValidId(header, out int idFromFile))
                    yield return new DefaultConfigurationInfo
                    {
                        Identificator = idFromFile,
                        Description = GetDescriptionOrDefault(header),
                        Name = header.Name,
                        Path = file.FullName,
                        Version = header.Version
                    };
            }
        }

        private static string GetDescriptionOrDefault(Header header)
        {
            if (!string.IsNullOrWhiteSpace(header.Description))
                return header.Description;

            // For a header named "S20B" with no description, the result is the fixed prefix
            // followed by S20B.
            return "Domyślna konfiguracja zabezpieczenia " + header.Name;
        }

        private static bool IsSafetyConfigurationFileAndHasValidId(Header header, out int idFromFile)
        {
            // A TargetType of "20" gives id 20 and passes if FileType matches, while "S20B" fails
            // to parse and the file is skipped. Because && short-circuits, FileType is not
            // compared after a failed parse. The FileType comparison is ordinal and
            // case-sensitive.
            return int.TryParse(header.TargetType, out idFromFile) && string.Equals("SafetyModuleBase", header.FileType);
        }
    }
}
