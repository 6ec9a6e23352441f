/*
 * Reads the first line of a configuration file and turns it into a Header. A regex splits the line
 * into fields that each end in " |", and a field's position in the line decides which Header
 * property it fills. The async and sync pairs differ only in how the line is read. Both reject a
 * missing file with ArgumentException and wrap read errors in InvalidOperationException, and then
 * ParseHeader does the field mapping.
 */
using IxvoNix.Core.DataIO.FileHandlers.Models;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.FileHandlers.Reading
{
    public static class FileHeaderReader
    {
        #region Private Fields

        private const string CONFIGURATION_FILE_HEADER_PATTERN = @" ?(.*?) \|";

        /// <summary>
        /// These are indexes into the match collection, not regex group numbers: field 0 is the
        /// file type, field 1 the version, and so on in line order.
        /// </summary>
        private const int FILE_TYPE_GROUP_NUMBER = 0;
        private const int IXVONIX_VERSION_GROUP_NUMBER = 1;
        private const int HASH_VALUE_GROUP_NUMBER = 2;
        private const int SERIAL_NUMBER_GROUP_NUMBER = 3;
        private const int TARGET_TYPE_GROUP_NUMBER = 4;
        private const int VERSION_GROUP_NUMBER = 5;
        private const int ID_GROUP_NUMBER = 6;
        private const int NAME_GROUP_NUMBER = 7;
        private const int DESCRIPTION_GROUP_NUMBER = 8;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Reads header of provided and valid file.
        /// Takes first line of the file, parses the header and returns <see cref="Header"/>.
        /// In case of error (invalid header or non existing file) throws <see cref="ArgumentException"/>.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static async Task<Header> ReadHeaderAsync(FileInfo file)
        {
            // A FileInfo for a missing path fails here with ArgumentException before any read is
            // tried.
            if (string.IsNullOrEmpty(file.FullName) || !file.Exists)
            {
                throw new ArgumentException("Specified file does not exist.");
            }

            return ParseHeader(await LoadFileHeaderAsync(file.FullName));
        }

        public static Header ReadHeader(FileInfo file)
        {
            if (string.IsNullOrEmpty(file.FullName) || !file.Exists)
            {
                throw new ArgumentException("Specified file does not exist.");
            }

            return ParseHeader(LoadFileHeader(file.FullName));
        }

        public static Header ParseHeader(string headerLine)
        {
            // Null or empty input throws, while a non-empty line with no " |" at all yields null
            // instead, so callers must handle both outcomes.
            if (string.IsNullOrEmpty(headerLine))
            {
                throw new ArgumentException("Header line empty.");
            }

            Regex r = new Regex(CONFIGURATION_FILE_HEADER_PATTERN);
            MatchCollection values = r.Matches(headerLine);

            if (values.Count <= 0)
            {
                return null;
            }

            // Fields missing from a short line get defaults: empty strings, a null version and
            // zero for the two numbers. Version and Identificator go through int.Parse, so a
            // non-numeric value in field 5 or 6 throws FormatException.
            return new Header()
            {
                FileType = values.Count > FILE_TYPE_GROUP_NUMBER ? values[FILE_TYPE_GROUP_NUMBER].Groups[1].Value : string.Empty,
                IxvoNixVersion = values.Count > IXVONIX_VERSION_GROUP_NUMBER ? ParseIxvonixVersion(values[IXVONIX_VERSION_GROUP_NUMBER].Groups[1].Value) : null,
                Hash = values.Count > HASH_VALUE_GROUP_NUMBER ? values[HASH_VALUE_GROUP_NUMBER].Groups[1].Value : string.Empty,
                SerialNumber = values.Count > SERIAL_NUMBER_GROUP_NUMBER ? values[SERIAL_NUMBER_GROUP_NUMBER].Groups[1].Value : string.Empty,
                TargetType = values.Count > TARGET_TYPE_GROUP_NUMBER ? values[TARGET_TYPE_GROUP_NUMBER].Groups[1].Value : string.Empty,
                Version = values.Count > VERSION_GROUP_NUMBER ? int.Parse(values[VERSION_GROUP_NUMBER].Groups[1].Value) : 0,
                Identificator = values.Count > ID_GROUP_NUMBER ? int.Parse(values[ID_GROUP_NUMBER].Groups[1].Value) : 0,
                Name = values.Count > NAME_GROUP_NUMBER ? values[NAME_GROUP_NUMBER].Groups[1].Value : string.Empty,
                Description = values.Count > DESCRIPTION_GROUP_NUMBER ? values[DESCRIPTION_GROUP_NUMBER].Groups[1].Value : string.Empty,
            };
        }

        #endregion Public Methods

        #region Private Methods

        private static async Task<string> LoadFileHeaderAsync(string filePath)
        {
            try
            {
                using (StreamReader reader = new StreamReader(File.OpenRead(filePath)))
                {
                    // Only the first line is read; the rest of the file is left unread.
                    return await reader.ReadLineAsync();
                }
            }
            catch (Exception ex)
            {
                // Any open or read error, including denied access, is rethrown as
                // InvalidOperationException with the original as the inner exception.
                throw new InvalidOperationException("Could not read header from target file.", ex);
            }
        }

        private static string LoadFileHeader(string filePath)
        {
            try
            {
                using (StreamReader reader = new StreamReader(File.OpenRead(filePath)))
                {
                    return reader.ReadLine();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Could not read header from target file.", ex);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the field is not a valid Version string; e.g.
        /// "1.2" parses, but "v1.2" gives null.
        /// </summary>
        private static Version ParseIxvonixVersion(string matchedString)
        {
            if (!Version.TryParse(matchedString, out Version version))
            {
                return null;
            }

            return version;
        }

        #endregion Private Methods
    }
}
