/*
 * Lists default device configurations by scanning the source directory tree for .talmeren files
 * and turning each readable header into a DefaultConfigurationInfo. The scan is an iterator, so it
 * runs only when the base List methods are enumerated. Files with unreadable headers are skipped
 * without error.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core.DataIO.FileHandlers.Reading;

namespace IxvoNix.Core.DataIO.FileHandlers.Services
{
    public class DeviceDefaultConfigurationService : DefaultConfigurationService
    {
        private const string TalmerenFilesSearchPattern = "*.talmeren";
        private readonly DirectoryInfo _source;

        public DeviceDefaultConfigurationService(string directoryPath)
        {
            if (string.IsNullOrWhiteSpace(directoryPath))
                throw new ArgumentException("Directory path cannot be empty.");

            // CreateDirectory also returns an existing directory, so a missing folder is created
            // instead of making later scans fail.
            _source = Directory.CreateDirectory(directoryPath);
        }

        protected override IEnumerable<DefaultConfigurationInfo> ListDefaultConfigurationFromDirectory()
        {
            foreach (FileInfo file in _source.EnumerateFiles(TalmerenFilesSearchPattern, SearchOption.AllDirectories))
            {
                // When the header has no description, a generated text that includes the header
                // version is used. Name takes the header's TargetType, which is the value the base
                // Name filters compare against.
                if (TryReadHeader(file, out Header header))
                    yield return new DefaultConfigurationInfo
                    {
                        Identificator = header.Identificator,
                        Description = string.IsNullOrWhiteSpace(header.Description) ? $"Domyślna konfiguracja - wersja {header.Version}" : header.Description,
                        Name = header.TargetType,
                        Path = file.FullName,
                        Version = header.Version
                    };
            }
        }
    }
}
