/*
 * Section configuration: 0 uses section 1 only, and 1 uses sections 1 and 2.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.MPW
{
    public enum SECTIONS_CONFIG : Int32
    {
        [Description("Sekcja 1")]
        SECTION_ONE = 0,
        [Description("Sekcja 1 i Sekcja 2")]
        SECTION_ONE_AND_TWO = 1
    }
}
