// Stand-in for AvalonEdit (not served here): the registry of highlighting definitions.
namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>
    /// The shared resolver of highlighting names. The real package ships built-in definitions
    /// (C#, XML...); this stand-in ships none, so every name resolves to null.
    /// </summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private HighlightingManager()
        {
        }

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name) => null;
    }
}
