/*
 * Shows one schematic node as an icon over a coloured background, both read from the
 * ISchematicNode in DataContext. When DataContext changes, the PropertyChanged handler moves from
 * the old node to the new one, which _currentContext keeps. A State or IsOpen change, or a change
 * of visibility, repaints the brush and the icon on the UI thread. A Type change on its own does
 * not repaint, so a new Type appears only at the next repaint.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxvoNix.ViewModels.Schematics.Interfaces;

namespace IxvoNix.WPF.Views.Schematics.ZSZ
{
    /// <summary>
    /// Interaction logic for ZSZSchematicNode.xaml
    /// </summary>
    public partial class ZSZSchematicNode : UserControl
    {
        /// <summary>
        /// Node currently subscribed to, so its handler can be removed when DataContext moves on.
        /// </summary>
        private ISchematicNode _currentContext;

        public ZSZSchematicNode()
        {
            InitializeComponent();

            DataContextChanged += ZSZSchematicNode_DataContextChanged;
            IsVisibleChanged += ZSZSchematicNode_IsVisibleChanged;
        }

        /// <summary>
        /// Fires on becoming visible and on becoming hidden; it is the only path that paints a node
        /// that has not yet raised a watched change.
        /// </summary>
        private void ZSZSchematicNode_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ISchematicNode node)
            {
                Dispatcher.Invoke(() =>
                {
                    IconBackground.Background = GetBackgroundColor(node.State);
                    Icon.Source = GetImageSource(node.IsOpen, node.Type);
                });
            }
        }

        /// <summary>
        /// Removing the old handler first keeps this control from reacting to a node it no longer
        /// shows. A non-node value leaves the field on the old, already unhooked node.
        /// </summary>
        private void ZSZSchematicNode_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_currentContext != null)
            {
                _currentContext.PropertyChanged -= Node_PropertyChanged;
            }

            if (e.NewValue is ISchematicNode node)
            {
                _currentContext = node;
                _currentContext.PropertyChanged += Node_PropertyChanged;
            }
        }

        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State and IsOpen trigger a repaint here; the repaint still reads the current
            // Type.
            if (e.PropertyName == nameof(ISchematicNode.State) ||
                e.PropertyName == nameof(ISchematicNode.IsOpen))
            {
                var node = sender as ISchematicNode;

                // Invoke blocks until the UI thread has applied both values, so controls are only
                // touched from the thread that owns them.
                Dispatcher.Invoke(() =>
                {
                    IconBackground.Background = GetBackgroundColor(node.State);
                    Icon.Source = GetImageSource(node.IsOpen, node.Type);
                });
            }
        }

        /// <summary>
        /// Chooses by type, then isOpen: ISOLATOR with isOpen true loads IsolatorOpened.png. Types
        /// other than the two listed return null, so the Image shows nothing.
        /// </summary>
        private ImageSource GetImageSource(bool isOpen, IxvoNix.ViewModels.Schematics.Enums.NODE_TYPE type)
        {
            if (type == IxvoNix.ViewModels.Schematics.Enums.NODE_TYPE.CIRCUIT_BREAKER)
            {
                if (isOpen)
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/BreakerOpened.png", UriKind.Relative)));
                }
                else
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/BreakerClosed.png", UriKind.Relative)));
                }
            }
            else if (type == IxvoNix.ViewModels.Schematics.Enums.NODE_TYPE.ISOLATOR)
            {
                if (isOpen)
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/IsolatorOpened.png", UriKind.Relative)));
                }
                else
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/IsolatorClosed.png", UriKind.Relative)));
                }
            }

            return null;
        }
        /// <summary>
        /// Colour comes from State alone: OPEN (51, 204, 51), CLOSE (248, 0, 0), TEST
        /// (0, 128, 255), MAPPING_ERROR (255, 213, 0). Anything else is gray.
        /// </summary>
        private Brush GetBackgroundColor(IxvoNix.ViewModels.Schematics.Enums.NODE_STATE state)
        {
            // A new brush is built on every call except for the gray case, which returns the
            // shared Brushes.Gray.
            switch (state)
            {
                case IxvoNix.ViewModels.Schematics.Enums.NODE_STATE.OPEN:
                    return (new SolidColorBrush(Color.FromRgb(51, 204, 51)));

                case IxvoNix.ViewModels.Schematics.Enums.NODE_STATE.CLOSE:
                    return (new SolidColorBrush(Color.FromRgb(248, 0, 0)));

                case IxvoNix.ViewModels.Schematics.Enums.NODE_STATE.TEST:
                    return (new SolidColorBrush(Color.FromRgb(0, 128, 255)));

                case IxvoNix.ViewModels.Schematics.Enums.NODE_STATE.MAPPING_ERROR:
                    return (new SolidColorBrush(Color.FromRgb(255, 213, 0)));

                case IxvoNix.ViewModels.Schematics.Enums.NODE_STATE.NONE:
                default:
                    return (Brushes.Gray);
            }
        }
    }
}
