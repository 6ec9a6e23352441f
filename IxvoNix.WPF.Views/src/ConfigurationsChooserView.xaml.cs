/*
 * Code-behind for a user control that marks every mouse-button press inside it as handled, so the
 * bubbling MouseDown event stops at this control and does not reach its parents.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views
{
  public partial class ConfigurationsChooserView : UserControl
  {
    #region Конструктор

    public ConfigurationsChooserView()
    {
      InitializeComponent();

      MouseDown += ConfigurationsChooserView_MouseDown;
    }

    #endregion

    #region Обработчики событий

    private void ConfigurationsChooserView_MouseDown(Object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;
    }

    #endregion
  }
}
