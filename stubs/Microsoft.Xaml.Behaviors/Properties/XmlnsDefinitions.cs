// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the XAML namespace the real package maps Interaction to.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
