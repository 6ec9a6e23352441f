using System;

namespace Common.Library.Attributes
{
    /// <summary>
    /// Display texts for an enum member in the editor: a header followed by the texts of the
    /// fields the member affects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EditorFieldPenetrationAttribute : Attribute
    {
        public EditorFieldPenetrationAttribute(string header, params string[] fieldTexts)
        {
            Header = header;
            FieldTexts = fieldTexts;
        }

        public string Header { get; }

        public string[] FieldTexts { get; }
    }
}
