// Stand-in for AvalonEdit (not served here): a syntax highlighting definition as HighlightingLoader builds it.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>
    /// A highlighting: its named colours and the rule set that colours a text.
    /// </summary>
    public interface IHighlightingDefinition
    {
        string Name { get; }

        HighlightingRuleSet MainRuleSet { get; }

        IEnumerable<HighlightingColor> NamedHighlightingColors { get; }

        HighlightingColor GetNamedColor(string name);
    }

    /// <summary>
    /// Finds a highlighting definition by name (for references from one definition to another).
    /// </summary>
    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    /// <summary>
    /// The look of a piece of text: a foreground and, if given, weight and style.
    /// </summary>
    public class HighlightingColor
    {
        public string Name { get; set; }

        public Brush Foreground { get; set; }

        public FontWeight? FontWeight { get; set; }

        public FontStyle? FontStyle { get; set; }
    }

    /// <summary>
    /// Rules (text matched by a regular expression) and spans (text between a start and an end
    /// expression), each with the colour it gets.
    /// </summary>
    public class HighlightingRuleSet
    {
        public IList<HighlightingSpan> Spans { get; } = new List<HighlightingSpan>();

        public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
    }

    /// <summary>
    /// Text matching Regex gets Color.
    /// </summary>
    public class HighlightingRule
    {
        public Regex Regex { get; set; }

        public HighlightingColor Color { get; set; }
    }

    /// <summary>
    /// Text from a StartExpression match to the next EndExpression match gets SpanColor.
    /// </summary>
    public class HighlightingSpan
    {
        public Regex StartExpression { get; set; }

        public Regex EndExpression { get; set; }

        public HighlightingColor SpanColor { get; set; }
    }
}
