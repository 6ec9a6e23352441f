/*
 * Editor kinds. Each Description attribute holds the display text for its kind.
 */
using System.ComponentModel;

namespace IxvoNix.Logic.Enums
{
    public enum EditorType
    {
        [Description("Lista instrukcji")] InstructionList,
        [Description("Schemat drabinkowy")] Ladder
    }
}
