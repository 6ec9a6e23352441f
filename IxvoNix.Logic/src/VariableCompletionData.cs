/*
 * Provides autocomplete entries for global variables in the code editor. Each entry shows the
 * variable name, has no icon and a fixed description, and replaces the typed segment with the
 * name.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using IxvoNix.Logic.Instructions.Models.Symbols;
using System;
using System.Windows.Media;

namespace IxvoNix.Logic
{
    public class VariableCompletionData : ICompletionData
    {
        #region Public
        public ImageSource Image => null;
        public string Text { get; }
        public object Content => Text;
        public object Description { get; }
        public double Priority { get; }
        #endregion

        public VariableCompletionData(Variable variable, double priority)
        {
            Text = variable.Name;
            Priority = priority;
            Description = "Zmienna globalna";
        }

        #region Public

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            // Like SymbolCompletionData, first removes the single character before the segment,
            // then inserts only the variable name.
            textArea.Document.Remove(completionSegment.Offset - 1, 1);
            textArea.Document.Replace(completionSegment, Text);
        }

        #endregion
    }
}
