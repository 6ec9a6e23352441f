using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Elements;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common.TemplateSelectors
{
    /// <summary>
    /// Chooses the shape for a ladder-logic connector. Each template name carries the same number
    /// as the ConnectorType member it serves. Adding a member needs both a property and a case with
    /// the matching number.
    /// </summary>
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

            // A null item returns no template, but any other item that is not a Connector throws.
            // Use this selector only on connector items.
            Connector input = item as Connector ?? throw new ArgumentException("Invalid type.");

            switch (input.Type)
            {
                case ConnectorType.RightToLeft_5: return Line_5_Template;
                case ConnectorType.BottomToTop_10: return Line_10_Template;
                case ConnectorType.RightToTop_3: return Square_3_Template;
                case ConnectorType.RightToBottom_6: return Square_6_Template;
                case ConnectorType.LeftToBottom_12: return Square_12_Template;
                case ConnectorType.LeftToTop_9: return Square_9_Template;
                case ConnectorType.BottomToRightTop_7: return Threeway_7_Template;
                case ConnectorType.TopToLeftRight_14: return Threeway_14_Template;
                case ConnectorType.BottomToLeftRight_13: return Threeway_13_Template;
                case ConnectorType.TopToRightBottom_11: return Threeway_11_Template;
                case ConnectorType.Crossroad_15: return Crossroad_15_Template;
                // Connector types not listed above are drawn with the Line_5 shape instead of
                // failing.
                default: return Line_5_Template;
            }
        }
    }
}
