/*
 * Code-behind for the critical-error reporter window. It keeps the CriticalErrorReporterViewModel
 * from its DataContext and closes on send, on the close button, or when a send operation finishes.
 * The send button only sets ShouldSend on the view-model and closes the window.
 */
using IxvoNix.ViewModels.Concrete;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views
{
  /// <summary>
  /// Класс представления для окна репортера критических ошибок
  /// </summary>
  public partial class CriticalErrorReporterView : Window
  {
    CriticalErrorReporterViewModel _vm;

    #region Конструктор

    public CriticalErrorReporterView()
    {
      InitializeComponent();
      DataContextChanged += CriticalErrorReporterView_DataContextChanged;
    }

    private void CriticalErrorReporterView_DataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
      var model = e.NewValue as CriticalErrorReporterViewModel;

      if (model != null)
      {
        _vm = model;
      }
    }

    #endregion

    #region Обработчики событий от элементов управления

    // Обработчик нажатия кнопки "Отправить"
    private void OnSendReportButtonClick(Object sender, RoutedEventArgs e)
    {
      // Without a view-model the window still closes, leaving ShouldSend untouched.
      if (_vm != null)
      {
        _vm.ShouldSend = true;
      }

      Close();
    }

    // Обработчик закрывает окно представления после отправки отчета.
    private void SendErrorReportCommand_OnFinished(Object sender, EventArgs e)
    {
      // Dispatcher.Invoke runs Close on the thread that owns the window and blocks the caller
      // until it returns, so this handler can be raised from any thread.
      this.Dispatcher.Invoke(new Action(() => { Close(); }));
    }

    // Обработчик нажатия кнопки "Закрыть"  (крестик)
    private void OnCloseButtonClick(Object sender, RoutedEventArgs e)
    {
      Close();
    }

    #endregion
  }
}
