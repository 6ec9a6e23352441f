/*
 * Code-behind for the view of one ladder element, which keeps the LadderElement it displays and
 * the editor view model above it. Rename commands and a remove menu item wrap that element into
 * requests and run them on the editor's commands. The view model is reached through the templated
 * ContentPresenter's parent Border, as in the cells LadderDiagramEditorView builds. The template
 * must therefore sit in such a presenter before its data context is set.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Interfaces;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using IxvoNix.Logic.Base;

namespace IxvoNix.WPF.Views.Logic
{
    /// <summary>
    /// Interaction logic for LadderElementTemplate.xaml
    /// </summary>
    public partial class LadderElementTemplate : UserControl
    {
        private LadderElement _dataContextElement;
        private LadderDiagramEditorViewModel _topViewModel;

        /// <summary>
        /// Passes straight through to the Source of the image element defined in XAML.
        /// </summary>
        public ImageSource Image
        {
            get => LadderElementImage.Source;
            set => LadderElementImage.Source = value;
        }

        /// <summary>
        /// Both commands take a tuple whose first item is the new text; the second item is not
        /// read.
        /// </summary>
        public ICommand RenameHeaderCommand { get; }
        public ICommand RenameSignalCommand { get; }

        #region Constructors

        public LadderElementTemplate()
        {
            // Created before InitializeComponent so XAML bindings to these get-only properties
            // find them already set.
            RenameHeaderCommand = new ParameterizedRelayCommand<Tuple<string, object>>(RenameHeader, null);
            RenameSignalCommand = new ParameterizedRelayCommand<Tuple<string, object>>(RenameSignal, null);
            InitializeComponent();
            DataContextChanged += LadderElementTemplate_DataContextChanged;
        }

        #endregion

        #region Methods

        private void LadderElementTemplate_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A cleared or disconnected data context is ignored; any other data context that is not a LadderElement throws.
            if (e.NewValue == null || e.NewValue == BindingOperations.DisconnectedSource)
                return;
            _dataContextElement = e.NewValue as LadderElement ??
                throw new ArgumentException("Invalid view model type.");

            // The direct casts throw InvalidCastException if the template is hosted anywhere other
            // than a ContentPresenter inside a Border whose DataContext is the editor view model.
            _topViewModel = (LadderDiagramEditorViewModel)((Border)((ContentPresenter)TemplatedParent)
                                .Parent)
                                .DataContext;
        }

        /// <summary>
        /// Header and signal renames differ only in the DescriptionType sent to
        /// ChangeElementDescritpionCommand.
        /// </summary>
        private void RenameHeader(Tuple<string, object> tuple)
        {
            ChangeDescriptionRequest request = new ChangeDescriptionRequest()
            {
                Target = _dataContextElement,
                Type = DescriptionType.Header,
                Value = tuple.Item1
            };
            _topViewModel.ChangeElementDescritpionCommand.Execute(request);
        }

        private void RenameSignal(Tuple<string, object> tuple)
        {
            ChangeDescriptionRequest request = new ChangeDescriptionRequest()
            {
                Target = _dataContextElement,
                Type = DescriptionType.Signal,
                Value = tuple.Item1
            };
            _topViewModel.ChangeElementDescritpionCommand.Execute(request);
        }

        private void RemoveElementMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RemoveItemRequest request = new RemoveItemRequest()
            {
                Item = _dataContextElement
            };
            // Removal goes through the same RemoveElementCommand the editor grid uses, and only
            // when it reports it can execute.
            if (_topViewModel.RemoveElementCommand.CanExecute(request))
                _topViewModel.RemoveElementCommand.Execute(request);
        }

        #endregion
    }
}
