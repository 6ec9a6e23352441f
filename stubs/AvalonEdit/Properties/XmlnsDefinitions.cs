// Stand-in for AvalonEdit (not served here): the XAML namespace the real package maps its editor to.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
