/*
 * Maps each ladder-logic connector kind to its own template, with one settable DataTemplate per
 * ConnectorType case. A null item yields no template, and an item that is not a Connector raises
 * ArgumentException. A connector type outside the listed cases is drawn with Line_5_Template.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Elements;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common.TemplateSelectors
{
    public class LadderLogicConnectorTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Line_5_Template { get; set; }
        public DataTemplate Line_10_Template { get; set; }
        public DataTemplate Square_3_Template { get; set; }
        public DataTemplate Square_6_Template { get; set; }
        public DataTemplate Square_12_Template { get; set; }
        public DataTemplate Square_9_Template { get; set; }
        public DataTemplate Threeway_7_Template { get; set; }
        public DataTemplate Threeway_14_Template { get; set; }
        public DataTemplate Threeway_13_Template { get; set; }
        public DataTemplate Threeway_11_Template { get; set; }
        public DataTemplate Crossroad_15_Template { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is null)
            {
                return null;
            }

            // The throw expression folds the type check into the cast: any non-null item that is
            // not a Connector stops here, so input is never null below.
            Connector input = item as Connector ?? throw new ArgumentException("Invalid type.");

            switch (input.Type)
            {
                case ConnectorType.Line_0_2: return Line_5_Template;
                case ConnectorType.Line_1_3: return Line_10_Template;
                case ConnectorType.Square_0_1: return Square_3_Template;
                case ConnectorType.Square_1_2: return Square_6_Template;
                case ConnectorType.Square_2_3: return Square_12_Template;
                case ConnectorType.Square_3_0: return Square_9_Template;
                case ConnectorType.Threeway_0_1_2: return Threeway_7_Template;
                case ConnectorType.Threeway_1_2_3: return Threeway_14_Template;
                case ConnectorType.Threeway_2_3_0: return Threeway_13_Template;
                case ConnectorType.Threeway_3_0_1: return Threeway_11_Template;
                case ConnectorType.Crossroad_0_1_2_3: return Crossroad_15_Template;
                // Any ConnectorType value without its own case, including a numeric value outside
                // the enum's named members, falls back to the same template as Line_0_2.
                default: return Line_5_Template;
            }
        }
    }
}
