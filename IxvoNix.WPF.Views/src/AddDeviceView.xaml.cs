/*
 * Code-behind for a dialog window that closes in four ways: Cancel, the title-bar close button,
 * the Escape key, or its view-model. When the DataContext becomes an object implementing
 * IHandlesOnClose, the window gives it a callback that closes this window, so the view-model can
 * dismiss the dialog without holding the window type.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IxvoNix.ViewModels;

namespace IxvoNix.WPF.Views
{
  /// <summary>
  /// Диалоговое окно добавления нового устройства.
  /// </summary>
  public partial class AddDeviceView : Window
  {
    /// <summary>
    /// Конструктор.
    /// </summary>
    public AddDeviceView ()
    {
      InitializeComponent ();

      // Subscribing to DataContextChanged lets a DataContext assigned after construction still
      // receive the close callback.
      DataContextChanged += OnDataContextLoad;
      KeyDown += AddDeviceWindow_KeyDown;
      Loaded += AddDeviceView_Loaded;
    }

    #region Обработчик загрузки окна

    private void AddDeviceView_Loaded (Object sender, RoutedEventArgs e)
    {
      e.Handled = true;
    }

    #endregion

    #region Методы обработки событий

    // Обработчик загрузки контекста данных.
    private void OnDataContextLoad (Object sender, DependencyPropertyChangedEventArgs e)
    {
      var handler = DataContext as IHandlesOnClose;

      // A DataContext of any other type, or null, is ignored.
      if (handler != null)
      {
        handler.OnClose = () => Close ();
      }
    }

    // Обработчик нажатия кнопки "Отмена".
    private void CancelButtonClick (Object sender, RoutedEventArgs e)
    {
      Close ();
      e.Handled = true;
    }

    // Обработчик нажатия клавиши Escape.
    private void AddDeviceWindow_KeyDown (Object sender, KeyEventArgs e)
    {
      if (e.Key == System.Windows.Input.Key.Escape)
      {
        Close ();
        // Handled is set only for Escape, so other keys keep routing normally.
        e.Handled = true;
      }
    }

    #endregion

    #region Обработчики событий от элементов управления

    // Обработчик нажатия кнопки "Закрыть" (крестик).
    private void OnCloseButtonClick (Object sender, RoutedEventArgs e)
    {
      Close ();
      e.Handled = true;
    }

    #endregion
  }
}
