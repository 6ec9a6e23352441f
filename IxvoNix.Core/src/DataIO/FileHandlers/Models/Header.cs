/*
 * Holds the fields parsed from a configuration file's header line; readers choose their parsing
 * path by FileType and pass the whole header to the integrity check along with the content.
 */
using System;

namespace IxvoNix.Core.DataIO.FileHandlers.Models
{
	public class Header
	{
		public string FileType { get; set; }

		public Version IxvoNixVersion { get; set; }

		public string Hash { get; set; }

		public string SerialNumber { get; set; }

		public string TargetType { get; set; }

		public int Version { get; set; }

		public int Identificator { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }
	}
}
