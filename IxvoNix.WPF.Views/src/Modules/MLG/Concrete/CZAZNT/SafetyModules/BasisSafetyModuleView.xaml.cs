/*
 * Shows a safety module's basis as a flat list of editable 16-bit register values and writes edits
 * back to the module. Each byte[] line from Translate() yields eight values, read at offsets 1, 3,
 * …, 15 and numbered as consecutive registers. On update, the list is cut back into groups of
 * eight and packed into new 22-byte lines. A deep copy of the module's Basis is taken when the
 * DataContext arrives, and the reset button restores that copy.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT.SafetyModules
{
    /// <summary>
    /// Interaction logic for BasisSafetyModuleView.xaml
    /// </summary>
    public partial class BasisSafetyModuleView : UserControl
    {
        SafetyModuleBase _representedModule;
        /// <summary>
        /// Deep-cloned so that later changes to the module's arrays do not reach the copy the reset
        /// button restores.
        /// </summary>
        List<byte[]> _basisBackup;

        public BasisSafetyModuleView()
        {
            InitializeComponent();
            DataContextChanged += BasisSafetyModuleView_DataContextChanged;
        }


        private void SetItemsControl()
        {
            if (_representedModule != null)
            {
                var basis = _representedModule.Translate();
                BasisItemsControl.ItemsSource = BasisToBindableValueDesc(basis);
            }
        }
        private void SetBasis()
        {
            var userInput = BasisItemsControl.Items.Cast<GenericValueDescription<ushort>>();
            // ToList enumerates the current items once before ItemsSource is replaced, and lets
            // the same lines feed both Translate and the rebuilt list.
            var basis = ValueDescCollectionToBasis(userInput).ToList();

            _representedModule.Translate(basis);

            BasisItemsControl.ItemsSource = BasisToBindableValueDesc(basis);
        }

        private IEnumerable<GenericValueDescription<ushort>> BasisToBindableValueDesc(IEnumerable<byte[]> basis)
        {
            // Numbering runs across lines, so two lines give registers 1–8 and 9–16.
            int registryIndex = 1;
            foreach (var line in basis)
            {
                for (int byteIndex = 1; byteIndex < 16; byteIndex += 2)
                {
                    var value = new GenericValueDescription<ushort>
                    {
                        Value = Translator.ToUInt16(line, byteIndex),
                        Description = string.Format("Rejestr {0}", registryIndex++)
                    };

                    yield return value;
                }
            }
        }
        private IEnumerable<byte[]> ValueDescCollectionToBasis(IEnumerable<GenericValueDescription<ushort>> items)
        {
            const int MAX_VALUES_IN_LINE = 8;
            var splittedItems = items.Split(MAX_VALUES_IN_LINE);

            foreach (var divisionLine in splittedItems)
            {
                // Only bytes 1–15 are written, so bytes 0 and 16–21 of each rebuilt line stay zero
                // whatever the original line held.
                var line = new byte[22];
                divisionLine.Indexed((item, i) =>
                {
                    Translator.InsertUInt16(item.Value, line, i * 2 + 1);
                });

                yield return line;
            }
        }


        private void ResetBindingButton_Click(object sender, RoutedEventArgs e)
        {
            _representedModule.Translate(_basisBackup);
            SetItemsControl();
        }

        private void UpdateBindingButton_Click(object sender, RoutedEventArgs e)
        {
            SetBasis();
        }

        private void BasisSafetyModuleView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext keeps the previous module and its backup.
            if (e.NewValue == null)
            {
                return;
            }

            if (e.NewValue is SafetyModuleBase representetModule)
            {
                _representedModule = representetModule;
                _basisBackup = _representedModule.Basis.DeepClone();
                SetItemsControl();
            }
            else
            {
                throw new ArgumentException("Invalid input type in BasisSafetyModuleView");
            }
        }
    }
}
