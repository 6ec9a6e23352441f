/*
 * Picks the view template for a safety module from its FunctionIdentificator. Each supported
 * identifier has its own template property, filled in from XAML, and SelectTemplate returns the
 * property whose number matches. Identifiers 2 through 50, plus 84 and 87, have dedicated
 * templates, and every other identifier gets DebugTemplate. A null item yields no template, while
 * an item of any other type stops selection with an ArgumentException.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class SafetyModulesViewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The template properties are plain auto-properties with no default, so one left
        /// unassigned in XAML makes SelectTemplate return null for its identifier, the same as for
        /// a null item.
        /// </summary>
        public DataTemplate _2_Template { get; set; }
        public DataTemplate _3_Template { get; set; }
        public DataTemplate _4_Template { get; set; }
        public DataTemplate _5_Template { get; set; }
        public DataTemplate _6_Template { get; set; }
        public DataTemplate _7_Template { get; set; }
        public DataTemplate _8_Template { get; set; }
        public DataTemplate _9_Template { get; set; }
        public DataTemplate _10_Template { get; set; }
        public DataTemplate _11_Template { get; set; }
        public DataTemplate _12_Template { get; set; }
        public DataTemplate _13_Template { get; set; }
        public DataTemplate _14_Template { get; set; }
        public DataTemplate _15_Template { get; set; }
        public DataTemplate _16_Template { get; set; }
        public DataTemplate _17_Template { get; set; }
        public DataTemplate _18_Template { get; set; }
        public DataTemplate _19_Template { get; set; }
        public DataTemplate _20_Template { get; set; }
        public DataTemplate _21_Template { get; set; }
        public DataTemplate _22_Template { get; set; }
        public DataTemplate _23_Template { get; set; }
        public DataTemplate _24_Template { get; set; }
        public DataTemplate _25_Template { get; set; }
        public DataTemplate _26_Template { get; set; }
        public DataTemplate _27_Template { get; set; }
        public DataTemplate _28_Template { get; set; }
        public DataTemplate _29_Template { get; set; }
        public DataTemplate _30_Template { get; set; }
        public DataTemplate _31_Template { get; set; }
        public DataTemplate _32_Template { get; set; }
        public DataTemplate _33_Template { get; set; }
        public DataTemplate _34_Template { get; set; }
        public DataTemplate _35_Template { get; set; }
        public DataTemplate _36_Template { get; set; }
        public DataTemplate _37_Template { get; set; }
        public DataTemplate _38_Template { get; set; }
        public DataTemplate _39_Template { get; set; }
        public DataTemplate _40_Template { get; set; }
        public DataTemplate _41_Template { get; set; }
        public DataTemplate _42_Template { get; set; }
        public DataTemplate _43_Template { get; set; }
        public DataTemplate _44_Template { get; set; }
        public DataTemplate _45_Template { get; set; }
        public DataTemplate _46_Template { get; set; }
        public DataTemplate _47_Template { get; set; }
        public DataTemplate _48_Template { get; set; }
        public DataTemplate _49_Template { get; set; }
        public DataTemplate _50_Template { get; set; }
        /// <summary>
        /// After 50 the numbering jumps to 84 and 87; identifiers 51 to 83, 85 and 86 have no
        /// property and fall through to DebugTemplate.
        /// </summary>
        public DataTemplate _84_Template { get; set; }
        public DataTemplate _87_Template { get; set; }
        /// <summary>
        /// Fallback for every identifier the switch does not list, such as 0, 1, 51 or 88.
        /// </summary>
        public DataTemplate DebugTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item returns null before the type test, since null would otherwise fail the
            // pattern match and reach the ArgumentException at the end.
            if (item is null)
            {
                return null;
            }

            // The pattern accepts SafetyModuleBase and any type derived from it; the switch reads
            // only FunctionIdentificator, so derived types are told apart solely by that number
            // and not by their runtime type.
            if (item is SafetyModuleBase safetyModuleBase)
            {
                // Each case maps the identifier to the property with the same number, e.g.
                // FunctionIdentificator 17 returns _17_Template and 84 returns _84_Template.
                switch (safetyModuleBase.FunctionIdentificator)
                {
                    case 2: return _2_Template;
                    case 3: return _3_Template;
                    case 4: return _4_Template;
                    case 5: return _5_Template;
                    case 6: return _6_Template;
                    case 7: return _7_Template;
                    case 8: return _8_Template;
                    case 9: return _9_Template;
                    case 10: return _10_Template;
                    case 11: return _11_Template;
                    case 12: return _12_Template;
                    case 13: return _13_Template;
                    case 14: return _14_Template;
                    case 15: return _15_Template;
                    case 16: return _16_Template;
                    case 17: return _17_Template;
                    case 18: return _18_Template;
                    case 19: return _19_Template;
                    case 20: return _20_Template;
                    case 21: return _21_Template;
                    case 22: return _22_Template;
                    case 23: return _23_Template;
                    case 24: return _24_Template;
                    case 25: return _25_Template;
                    case 26: return _26_Template;
                    case 27: return _27_Template;
                    case 28: return _28_Template;
                    case 29: return _29_Template;
                    case 30: return _30_Template;
                    case 31: return _31_Template;
                    case 32: return _32_Template;
                    case 33: return _33_Template;
                    case 34: return _34_Template;
                    case 35: return _35_Template;
                    case 36: return _36_Template;
                    case 37: return _37_Template;
                    case 38: return _38_Template;
                    case 39: return _39_Template;
                    case 40: return _40_Template;
                    case 41: return _41_Template;
                    case 42: return _42_Template;
                    case 43: return _43_Template;
                    case 44: return _44_Template;
                    case 45: return _45_Template;
                    case 46: return _46_Template;
                    case 47: return _47_Template;
                    case 48: return _48_Template;
                    case 49: return _49_Template;
                    case 50: return _50_Template;
                    case 84: return _84_Template;
                    case 87: return _87_Template;
                    // E.g. an identifier of 60 lands here and gets DebugTemplate; if DebugTemplate
                    // was never set, the result is null as well.
                    default: return DebugTemplate;
                }
            }

            // Reached only for a non-null item that is not a SafetyModuleBase; the exception
            // propagates out of template selection to whatever is applying the template.
            throw new ArgumentException("Invalid input type");
        }
    }
}
