/*
 * Holds a set of float NamedBinding parameters; Empty makes a group with count default entries to
 * be filled later.
 */
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Misc
{
    public class ParametersGroup
    {
        public NamedBinding<float>[] Parameters { get; set; }

        public static ParametersGroup Empty(int count)
        {
            return new ParametersGroup { Parameters = new NamedBinding<float>[count] };
        }
    }
}
