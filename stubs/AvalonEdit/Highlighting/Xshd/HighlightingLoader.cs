// Stand-in for AvalonEdit (not served here): reads .xshd (version 2) files into highlighting definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    /// <summary>
    /// Reads the .xshd format: Color elements (name, foreground, fontWeight, fontStyle) and one
    /// unnamed RuleSet (ignoreCase) of Keywords/Word, Rule (a regular expression) and Span
    /// (begin/end as attributes or elements). Named rule sets, Import and span ruleSet references
    /// are not read; they throw NotSupportedException.
    /// </summary>
    public static class HighlightingLoader
    {
        public static XshdSyntaxDefinition LoadXshd(XmlReader reader)
        {
            XElement root = XDocument.Load(reader).Root;
            if (root == null || root.Name.LocalName != "SyntaxDefinition")
            {
                throw new XmlException("An .xshd file must have a SyntaxDefinition root element.");
            }

            return new XshdSyntaxDefinition(root);
        }

        /// <summary>
        /// Builds the definition. The resolver is asked for nothing, since references to other
        /// definitions are not read.
        /// </summary>
        public static IHighlightingDefinition Load(XshdSyntaxDefinition syntaxDefinition, IHighlightingDefinitionReferenceResolver resolver)
        {
            var definition = new Definition(syntaxDefinition.Name);
            foreach (XElement color in Children(syntaxDefinition.Root, "Color"))
            {
                definition.Colors[Attribute(color, "name")] = ReadColor(color);
            }

            XElement[] ruleSets = Children(syntaxDefinition.Root, "RuleSet").ToArray();
            if (ruleSets.Length != 1 || ruleSets[0].Attribute("name") != null || Children(syntaxDefinition.Root, "Import").Any())
            {
                throw new NotSupportedException("Only one unnamed RuleSet is read from an .xshd file.");
            }

            XElement ruleSet = ruleSets[0];
            RegexOptions options = RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture;
            if ((bool?)ruleSet.Attribute("ignoreCase") == true)
            {
                options |= RegexOptions.IgnoreCase;
            }

            foreach (XElement element in ruleSet.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "Keywords":
                        // Longest words first, so a word is not matched by its own prefix.
                        IEnumerable<string> words = Children(element, "Word").Select(word => Regex.Escape(word.Value.Trim())).OrderByDescending(word => word.Length);
                        definition.MainRuleSet.Rules.Add(new HighlightingRule
                        {
                            Regex = new Regex(@"\b(?>" + string.Join("|", words) + @")\b", options),
                            Color = definition.ColorOf(element)
                        });
                        break;
                    case "Rule":
                        definition.MainRuleSet.Rules.Add(new HighlightingRule { Regex = new Regex(element.Value.Trim(), options), Color = definition.ColorOf(element) });
                        break;
                    case "Span":
                        if (element.Attribute("ruleSet") != null || element.Element(element.Name.Namespace + "RuleSet") != null)
                        {
                            throw new NotSupportedException("Span rule sets are not read from an .xshd file.");
                        }

                        string end = (string)element.Attribute("end") ?? element.Element(element.Name.Namespace + "End")?.Value ?? "$";
                        definition.MainRuleSet.Spans.Add(new HighlightingSpan
                        {
                            StartExpression = new Regex((string)element.Attribute("begin") ?? element.Element(element.Name.Namespace + "Begin")?.Value
                                ?? throw new XmlException("Span needs a begin."), options),
                            EndExpression = new Regex(end, options),
                            SpanColor = definition.ColorOf(element)
                        });
                        break;
                }
            }

            return definition;
        }

        private static IEnumerable<XElement> Children(XElement parent, string localName) => parent.Elements().Where(element => element.Name.LocalName == localName);

        private static string Attribute(XElement element, string name) =>
            (string)element.Attribute(name) ?? throw new XmlException($"{element.Name.LocalName} needs a {name} attribute.");

        private static HighlightingColor ReadColor(XElement element)
        {
            var color = new HighlightingColor { Name = (string)element.Attribute("name") };
            if (element.Attribute("foreground") is XAttribute foreground)
            {
                color.Foreground = (Brush)new BrushConverter().ConvertFromInvariantString(foreground.Value);
                color.Foreground.Freeze();
            }

            if (element.Attribute("fontWeight") is XAttribute weight)
            {
                color.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(weight.Value);
            }

            if (element.Attribute("fontStyle") is XAttribute style)
            {
                color.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(style.Value);
            }

            return color;
        }

        /// <summary>
        /// The definition built from one .xshd file.
        /// </summary>
        private sealed class Definition : IHighlightingDefinition
        {
            public Definition(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public HighlightingRuleSet MainRuleSet { get; } = new HighlightingRuleSet();

            public Dictionary<string, HighlightingColor> Colors { get; } = new Dictionary<string, HighlightingColor>();

            public IEnumerable<HighlightingColor> NamedHighlightingColors => Colors.Values;

            public HighlightingColor GetNamedColor(string name) => Colors.TryGetValue(name, out HighlightingColor color) ? color : null;

            /// <summary>
            /// The named colour an element's color attribute refers to (none if it has none).
            /// </summary>
            public HighlightingColor ColorOf(XElement element)
            {
                string name = (string)element.Attribute("color");
                return name == null ? null : GetNamedColor(name) ?? throw new XmlException($"The color {name} is not defined.");
            }
        }
    }
}
