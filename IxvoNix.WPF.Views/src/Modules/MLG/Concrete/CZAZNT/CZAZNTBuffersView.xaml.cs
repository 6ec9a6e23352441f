/*
 * Runs a buffers screen in which a menu of BUFFERS_TYPE choices stands in for a tab strip. The
 * constructor fills the menu with one selectable entry for each enum value and its description.
 * The selection handler keeps each entry's IsSelected flag in step with the menu's selection and
 * maps the chosen value to a named tab item. SwapSelectedItemToTarget then makes that tab the
 * selected item of ConfigurationsContainer. The class keeps no state of its own: the chosen entry
 * and the shown tab live in the two controls.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.ViewModels.Misc;
using System.Linq;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTBuffersView.xaml
    /// </summary>
    public partial class CZAZNTBuffersView : UserControl
    {
        /// <summary>
        /// Main constructor.
        /// </summary>
        public CZAZNTBuffersView()
        {
            InitializeComponent();

            // ItemsSource is set after InitializeComponent, which creates BuffersMenu. Each value
            // and its description is wrapped in a SelectableValueDescription so the menu entry
            // carries its own IsSelected flag.
            BuffersMenu.ItemsSource = typeof(BUFFERS_TYPE).GetAllValuesAndDescriptions().Select(valueDesc => new SelectableValueDescription(valueDesc));
        }

        /// <summary>
        /// Event while buffers menu selected item has changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Selection changed event arguments.</param>
        private void ServiceBuffersMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old entry is cleared before the new one is set. Moving from STATUS to ALARMS
            // leaves STATUS with IsSelected false and ALARMS with true. Only the first removed
            // item and the first added item are read.
            if (e.RemovedItems.Count > 0)
            {
                if (e.RemovedItems[0] is SelectableValueDescription removedChoice)
                {
                    removedChoice.IsSelected = false;
                }
            }

            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is SelectableValueDescription addedChoice)
                {
                    addedChoice.IsSelected = true;

                    // A value with no case here still gets its flag set, but the shown tab does
                    // not change.
                    switch (addedChoice.Value)
                    {
                        case BUFFERS_TYPE.STATUS:
                            // Tab names do not follow the enum names, for example STATUS shows
                            // Stan, TRACKS shows TrackBuffers and BIT_STATES shows BitStates.
                            SwapSelectedItemToTarget(Stan);
                            break;
                        case BUFFERS_TYPE.TRACKS:
                            SwapSelectedItemToTarget(TrackBuffers);
                            break;
                        case BUFFERS_TYPE.MEASUREMENTS:
                            SwapSelectedItemToTarget(Measurements);
                            break;
                        case BUFFERS_TYPE.ALARMS:
                            SwapSelectedItemToTarget(Alarms);
                            break;
                        case BUFFERS_TYPE.AUTOMATION_STATUSES:
                            SwapSelectedItemToTarget(AutomationStatuses);
                            break;
                        case BUFFERS_TYPE.SAFETY_MODULES_STATUSES:
                            SwapSelectedItemToTarget(SafetyModulesStatuses);
                            break;
                        case BUFFERS_TYPE.BIT_STATES:
                            SwapSelectedItemToTarget(BitStates);
                            break;
                        case BUFFERS_TYPE.SERVICE:
                            SwapSelectedItemToTarget(Service);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Buffers tab chooser swap to target control.
        /// </summary>
        /// <param name="item">Requested tab item..</param>
        private void SwapSelectedItemToTarget(TabItem item)
        {
            ConfigurationsContainer.SelectedItem = item;
        }
    }
}
