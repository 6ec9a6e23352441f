/*
 * Supplies default configuration entries and filters them. Each List overload runs the derived
 * class's directory scan again and applies a LINQ Where, so nothing is cached and the results
 * match the files present when the sequence is enumerated. Derived services call TryReadHeader to
 * skip any file whose header cannot be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core.DataIO.FileHandlers.Reading;

namespace IxvoNix.Core.DataIO.FileHandlers.Services
{
    public abstract class DefaultConfigurationService : IDefaultConfigurationSource
    {
        public IEnumerable<IDefaultConfigurationInfo> List(int identificator) => List().Where(c => c.Identificator == identificator);

        public IEnumerable<IDefaultConfigurationInfo> List(int identificator, int version) => List().Where(c => c.Identificator == identificator && c.Version == version);

        /// <summary>
        /// Names are compared ordinally and ignoring case, so "abc" matches "ABC". A null name
        /// matches only entries whose Name is also null.
        /// </summary>
        public IEnumerable<IDefaultConfigurationInfo> List(string name) => List().Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<IDefaultConfigurationInfo> List(string name, int version) => List().Where(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Version == version);

        public IEnumerable<IDefaultConfigurationInfo> List() => ListDefaultConfigurationFromDirectory();

        protected abstract IEnumerable<DefaultConfigurationInfo> ListDefaultConfigurationFromDirectory();

        protected static bool TryReadHeader(FileInfo file, out Header header)
        {
            try
            {
                header = FileHeaderReader.ReadHeader(file);
            }
            catch
            {
                header = null;
            }

            return header != null;
        }
    }
}
