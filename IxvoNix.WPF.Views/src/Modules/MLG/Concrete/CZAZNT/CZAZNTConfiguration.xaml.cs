/*
 * Runs the configuration screen the same way: a menu of CONFIGURATION_GROUP values stands in for
 * tab headers, and picking a group selects the matching tab item in ConfigurationsContainer. The
 * constructor fills the menu. ListView_SelectionChanged moves the IsSelected flag from the old
 * entry to the new one and picks the tab, and SwapSelectedItemToTarget makes the switch. Because
 * the menu and the container are separate controls, the menu's selection alone decides which tab
 * is shown. Nothing in this class remembers the current group.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.ViewModels.Misc;
using System.Linq;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    /// <summary>
    /// Interaction logic for CZAZNTConfiguration.xaml
    /// </summary>
    public partial class CZAZNTConfiguration : UserControl
    {
        /// <summary>
        /// Main constructor.
        /// </summary>
        public CZAZNTConfiguration()
        {
            InitializeComponent();

            // This runs after InitializeComponent so that ConfigurationMenu exists. Each group
            // value is paired with its description in a SelectableValueDescription, which holds
            // the highlight flag that the handler sets.
            ConfigurationMenu.ItemsSource = typeof(CONFIGURATION_GROUP).GetAllValuesAndDescriptions().Select(valueDesc => new SelectableValueDescription(valueDesc));
        }

        /// <summary>
        /// Configuration tab chooser swap to target control.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the removed entry first keeps only one entry flagged at a time. If the
            // selection is cleared and nothing is added, the last group loses its flag and the
            // shown tab stays as it was.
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

                    // Each group maps to one tab item by its XAML name, for example USERS to
                    // UsersTab and HARDWARE to HardwareConfigTab. Some names drop the Tab suffix,
                    // such as Timers and Alarms. A new group therefore needs both a new tab in the
                    // XAML and a new case here, or choosing it changes nothing.
                    switch (addedChoice.Value)
                    {
                        case CONFIGURATION_GROUP.BASIC:
                            SwapSelectedItemToTarget(BasicsTab);
                            break;
                        case CONFIGURATION_GROUP.FIELD:
                            SwapSelectedItemToTarget(FieldTab);
                            break;
                        case CONFIGURATION_GROUP.SAFETY_MODULES:
                            SwapSelectedItemToTarget(SafetiesTab);
                            break;
                        case CONFIGURATION_GROUP.AUTOMATION:
                            SwapSelectedItemToTarget(AutomationTab);
                            break;
                        case CONFIGURATION_GROUP.COMMUNICATION:
                            SwapSelectedItemToTarget(CommunicationsTab);
                            break;
                        case CONFIGURATION_GROUP.INTERNAL_INPUTS:
                            SwapSelectedItemToTarget(InternalInputsTab);
                            break;
                        case CONFIGURATION_GROUP.INTERNAL_OUTPUTS:
                            SwapSelectedItemToTarget(InternalOutputsTab);
                            break;
                        case CONFIGURATION_GROUP.RECORDERS:
                            SwapSelectedItemToTarget(RecordersTab);
                            break;
                        case CONFIGURATION_GROUP.USERS:
                            SwapSelectedItemToTarget(UsersTab);
                            break;
                        case CONFIGURATION_GROUP.TIMERS:
                            SwapSelectedItemToTarget(Timers);
                            break;
                        case CONFIGURATION_GROUP.LOCALIZATION:
                            SwapSelectedItemToTarget(LocalizationTab);
                            break;
                        case CONFIGURATION_GROUP.HARDWARE:
                            SwapSelectedItemToTarget(HardwareConfigTab);
                            break;
                        case CONFIGURATION_GROUP.ALARMS:
                            SwapSelectedItemToTarget(Alarms);
                            break;
                        case CONFIGURATION_GROUP.COMPARATORS:
                            SwapSelectedItemToTarget(Comparators);
                            break;
                        case CONFIGURATION_GROUP.GENERATORS:
                            SwapSelectedItemToTarget(Generators);
                            break;
                        case CONFIGURATION_GROUP.CONFIRMATIONS:
                            SwapSelectedItemToTarget(Confirmations);
                            break;
                        case CONFIGURATION_GROUP.CONTROL:
                            SwapSelectedItemToTarget(Control);
                            break;
                        case CONFIGURATION_GROUP.LEDS:
                            SwapSelectedItemToTarget(Leds);
                            break;
                        case CONFIGURATION_GROUP.EVENTS:
                            SwapSelectedItemToTarget(Events);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Configuration tab chooser swap to target control.
        /// </summary>
        /// <param name="item">Requested tab item.</param>
        private void SwapSelectedItemToTarget(TabItem item)
        {
            // Setting SelectedItem to the tab object, rather than using an index, keeps each case
            // tied to a named tab whatever order the tabs are in.
            ConfigurationsContainer.SelectedItem = item;
        }
    }
}
