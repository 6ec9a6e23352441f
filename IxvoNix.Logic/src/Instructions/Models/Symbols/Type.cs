/*
 * Empty internal class; inside this namespace the simple name Type resolves to it rather than to
 * System.Type.
 */
using System;

namespace IxvoNix.Logic.Instructions.Models.Symbols
{
    class Type
    {

    }
}
