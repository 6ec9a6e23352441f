/*
 * Maps an LEDColor enum value to a solid brush for XAML bindings, so an LED state can be painted
 * directly. It is one-way: ConvertBack gives nothing back. Because it is also a MarkupExtension
 * that returns itself, it can be written inline in a binding without declaring a resource.
 */
using IxvoNix.Core.ConcreteModels.MLC;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace IxvoNix.WPF.Common
{
    public class LEDColorToXAMLColorConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not an LEDColor, including null, falls through to the transparent
            // brush below.
            if (value is IxvoNix.Core.ConcreteModels.MLC.LEDColor)
            {
                switch ((IxvoNix.Core.ConcreteModels.MLC.LEDColor)value)
                {
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.BLUE:
                        // BLUE and CYAN use hand-picked RGB values, while the other colours use
                        // named WPF colours.
                        return new SolidColorBrush(Color.FromRgb(0x2B,0x34,0xDC ));
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.CYAN:
                        return new SolidColorBrush(Color.FromRgb(0x00,0xF1,0xD2));
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.GREEN:
                        return new SolidColorBrush(Colors.Chartreuse);
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.MAGENTA:
                        return new SolidColorBrush(Colors.DarkOrchid);
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.RED:
                        return new SolidColorBrush(Colors.Red);
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.WHITE:
                        return new SolidColorBrush(Colors.White);
                    case IxvoNix.Core.ConcreteModels.MLC.LEDColor.YELLOW:
                        return new SolidColorBrush(Colors.Yellow);
                    // Enum values not listed above draw nothing visible rather than throwing.
                    default:
                        return new SolidColorBrush(Colors.Transparent);
                }
            }
            else
            {
                return new SolidColorBrush(Colors.Transparent);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is display-only; a binding that writes back receives null.
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning this lets XAML use the converter inline, as in
            // Converter={local:LEDColorToXAMLColorConverter}.
            return this;
        }
    }
}
