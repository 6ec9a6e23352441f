/*
 * Shows a schematic node as an icon over a coloured background, both taken from the ISchematicNode
 * held in DataContext. When DataContext changes, the PropertyChanged subscription moves from the
 * old node to the new one, which is kept in _currentContext. A change to Type, State or IsOpen, or
 * a change of visibility, redraws the brush and the icon on the UI thread. Icons come from the
 * horizontal breaker and isolator images, and any other node type shows no icon.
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
    /// Interaction logic for ZSZSchematicCentralNode.xaml
    /// </summary>
    public partial class ZSZSchematicCentralNode : UserControl
    {
        /// <summary>
        /// Node whose PropertyChanged this control is subscribed to, kept so the handler can be
        /// removed before another node is hooked.
        /// </summary>
        private ISchematicNode _currentContext;

        public ZSZSchematicCentralNode()
        {
            InitializeComponent();

            DataContextChanged += ZSZSchematicCentralNode_DataContextChanged;
            IsVisibleChanged += ZSZSchematicNode_IsVisibleChanged;
        }

        /// <summary>
        /// Fires when the control becomes visible or hidden and redraws from the node in
        /// DataContext, so a node set earlier gets its visuals without waiting for a property
        /// change.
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

        private void ZSZSchematicCentralNode_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the new value is not an ISchematicNode, the field keeps the old, already unhooked
            // node, and removing the handler from it again later does nothing.
            if (_currentContext != null)
            {
                _currentContext.PropertyChanged -= Node_PropertyChanged;
            }

            // Hooking the node does not repaint; the visuals follow on the next visibility change
            // or watched property change.
            if (e.NewValue is ISchematicNode node)
            {
                _currentContext = node;
                _currentContext.PropertyChanged += Node_PropertyChanged;
            }
        }

        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISchematicNode.Type) ||
                e.PropertyName == nameof(ISchematicNode.State) ||
                e.PropertyName == nameof(ISchematicNode.IsOpen))
            {
                var node = sender as ISchematicNode;

                // Dispatcher.Invoke runs the update synchronously on the control's UI thread,
                // which owns Background and Source, even if PropertyChanged was raised on another
                // thread.
                Dispatcher.Invoke(() =>
                {
                    IconBackground.Background = GetBackgroundColor(node.State);
                    Icon.Source = GetImageSource(node.IsOpen, node.Type);
                });
            }
        }

        /// <summary>
        /// Picks by type first, then isOpen: for example CIRCUIT_BREAKER with isOpen false loads
        /// BreakerClosedHorizontal.png. Each call builds a new BitmapImage, and any other type
        /// returns null, which leaves the Image empty.
        /// </summary>
        private ImageSource GetImageSource(bool isOpen, IxvoNix.ViewModels.Schematics.Enums.NODE_TYPE type)
        {
            if (type == IxvoNix.ViewModels.Schematics.Enums.NODE_TYPE.CIRCUIT_BREAKER)
            {
                if (isOpen)
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/BreakerOpenedHorizontal.png", UriKind.Relative)));
                }
                else
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/BreakerClosedHorizontal.png", UriKind.Relative)));
                }
            }
            else if (type == IxvoNix.ViewModels.Schematics.Enums.NODE_TYPE.ISOLATOR)
            {
                if (isOpen)
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/IsolatorOpenedHorizontal.png", UriKind.Relative)));
                }
                else
                {
                    return (new BitmapImage(new Uri(@"/Resources/Schematics/Icons/IsolatorClosedHorizontal.png", UriKind.Relative)));
                }
            }

            return null;
        }

        /// <summary>
        /// Each listed state gets a new SolidColorBrush per call; NONE and any unlisted value share
        /// the static Brushes.Gray.
        /// </summary>
        private Brush GetBackgroundColor(IxvoNix.ViewModels.Schematics.Enums.NODE_STATE state)
        {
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
