/*
 * Shows a schematic node as an icon on a colored background, both taken from an ISchematicNode
 * view model. The data-context handler moves a PropertyChanged subscription to each new node, and
 * State or IsOpen changes then repaint the brush and icon on the UI thread. GetBackgroundColor
 * maps state to a brush, and GetImageSource maps the open flag and node type to a bitmap.
 */
using IxvoNix.ViewModels.Schematics.Enums;
using IxvoNix.ViewModels.Schematics.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxvoNix.WPF.Views.Schematics.CZAZNT
{
    public partial class CZAZNTSchematicNode : UserControl
    {
        /// <summary>
        /// Node currently subscribed to, kept so its handler can be detached when the data context
        /// changes.
        /// </summary>
        private ISchematicNode _currentContext;

        public CZAZNTSchematicNode()
        {
            InitializeComponent();
            DataContextChanged += CZAZNTSchematicNode_DataContextChanged;
            IsVisibleChanged += CZAZNTchematicNode_IsVisibleChanged;
        }

        /// <summary>
        /// Repaints from the current DataContext whenever visibility changes, whether the control
        /// is shown or hidden; a non-node context leaves the visuals as they are.
        /// </summary>
        private void CZAZNTchematicNode_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
             var context = (DataContext as ISchematicNode);
            if (context != null)
            {
                Dispatcher.Invoke(() =>
                {
                    IconBackground.Background = GetBackgroundColor(context.State);
                    Icon.Source = GetImageSource(context.IsOpen, context.Type);
                });
            }

        }

        private void CZAZNTSchematicNode_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching first stops a replaced node from repainting this control. If the new value
            // is not a node, the field keeps the old reference with its handler already removed.
            if (_currentContext != null)
            {
                ((INotifyPropertyChanged)_currentContext).PropertyChanged -= Node_PropertyChanged;
            }

            if (e.NewValue is ISchematicNode node)
            {
                _currentContext = node;
                ((INotifyPropertyChanged)_currentContext).PropertyChanged += Node_PropertyChanged;
            }
        }

        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State and IsOpen trigger a repaint; Type is read but not listened to.
            if (e.PropertyName == nameof(ISchematicNode.State) || e.PropertyName == nameof(ISchematicNode.IsOpen))
            {
                var context = sender as ISchematicNode;
                // Invoke runs the update synchronously on the control's dispatcher thread, so a
                // PropertyChanged raised on another thread can still touch the controls.
                Dispatcher.Invoke(() =>
                {
                    IconBackground.Background = GetBackgroundColor(context.State);
                    Icon.Source = GetImageSource(context.IsOpen, context.Type);
                });
            }
        }

        /// <summary>
        /// Only breakers and isolators get an icon; any other type returns null, which clears
        /// Icon.Source.
        /// </summary>
        private ImageSource GetImageSource(bool isOpen, NODE_TYPE type)
        {
            if (type == NODE_TYPE.CIRCUIT_BREAKER)
            {
                if (isOpen == true) return new BitmapImage(new Uri("/Resources/Schematics/Icons/BreakerOpened.png", UriKind.Relative));
                else return new BitmapImage(new Uri("/Resources/Schematics/Icons/BreakerClosed.png", UriKind.Relative));
            }
            
            else if (type == NODE_TYPE.ISOLATOR)
            {
                if (isOpen == true) return new BitmapImage(new Uri("/Resources/Schematics/Icons/IsolatorOpened.png", UriKind.Relative));
                else return new BitmapImage(new Uri("/Resources/Schematics/Icons/IsolatorClosed.png", UriKind.Relative));
            }
            else return null;
        }
        /// <summary>
        /// Unknown states fall back to the shared gray brush, while the listed states build a new
        /// brush on each call.
        /// </summary>
        private Brush GetBackgroundColor(NODE_STATE state)
        {
            switch (state)
            {
                case NODE_STATE.CLOSE:
                    return new SolidColorBrush(Color.FromRgb(51, 204, 51));
                case NODE_STATE.OPEN:
                    return new SolidColorBrush(Color.FromRgb(248, 0, 0));
                case NODE_STATE.ERROR:
                    return new SolidColorBrush(Color.FromRgb(0, 128, 255));
                default:
                    return Brushes.Gray;
            }
        }
    }
}
