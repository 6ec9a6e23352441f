// Stand-in for Extended.Wpf.Toolkit (not served here): the XAML namespace the real package maps its controls to.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
