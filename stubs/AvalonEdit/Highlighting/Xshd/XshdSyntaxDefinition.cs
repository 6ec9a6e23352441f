// Stand-in for AvalonEdit (not served here): a .xshd syntax definition as read from its XML.
using System.Collections.Generic;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    /// <summary>
    /// A read .xshd file: its name, file extensions and the SyntaxDefinition element that
    /// HighlightingLoader.Load turns into a highlighting definition.
    /// </summary>
    public class XshdSyntaxDefinition
    {
        internal XshdSyntaxDefinition(XElement root)
        {
            Root = root;
            Name = (string)root.Attribute("name");
            Extensions = ((string)root.Attribute("extensions") ?? string.Empty).Split(';', System.StringSplitOptions.RemoveEmptyEntries);
        }

        public string Name { get; }

        public IList<string> Extensions { get; }

        internal XElement Root { get; }
    }
}
