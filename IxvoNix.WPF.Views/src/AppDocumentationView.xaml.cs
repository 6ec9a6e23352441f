/*
 * Code-behind for a help window that shows documentation groups in expanders and paragraphs under
 * clickable headers. The view-model is taken from DataContext when the window loads. Expanding a
 * group or clicking a paragraph header then passes the chosen HelpGroup or HelpParagraph to it, so
 * Loaded must have stored an AppDocumentationViewModel before those handlers run. Expanders add
 * themselves to a list as they load, which lets expanding one collapse the others. The remaining
 * handlers drive custom title-bar buttons, Escape to close, and three collapsible menu sections
 * whose arrow images come from window resources.
 */
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Misc;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common.Library;

namespace IxvoNix.WPF.Views
{
  public partial class AppDocumentationView : Window
  {
    // Видо-модель этого представления
    private AppDocumentationViewModel _viewModel;

    // Коллекция экспандеров окна
    private List<Expander> _expanders = new List<Expander>(8);


    public AppDocumentationView ()
    {
      InitializeComponent();

      Loaded += AppDocumentationView_Loaded;
    }



    #region Обработчики событий

    private void AppDocumentationView_Loaded(object sender, RoutedEventArgs e)
    {
      // A DataContext of another type, or null, leaves _viewModel unchanged.
      var viewModel = DataContext as AppDocumentationViewModel;

      if (viewModel != null)
      {
        _viewModel = viewModel;
      }
    }

    private void GroupExpander_Loaded(object sender, RoutedEventArgs e)
    {
      var expander = sender as Expander;

      if (expander != null)
      {
        _expanders.Add(expander);
      }
    }

    private void GroupExpander_Expanded(object sender, RoutedEventArgs e)
    {
      var expander = sender as Expander;

      if (expander != null)
      {
        // The expander's DataContext is the group it displays; an expander bound to anything else
        // neither changes the group nor collapses the others.
        var group = expander.DataContext as HelpGroup;

        if (group != null)
        {
          _viewModel.ChangeGroup(group);

          // The other registered expanders, obtained through ExceptItem, are collapsed so that
          // only the group just sent to the view-model stays open.
          foreach (var item in _expanders.ExceptItem(expander))
          {
            item.IsExpanded = false;
          }
        }
      }
    }

    private void ParagraphHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var header = sender as FrameworkElement;

      if (header != null)
      {
        // The clicked header's DataContext identifies the paragraph; headers bound to anything
        // else are ignored.
        var paragraph = header.DataContext as HelpParagraph;

        if (paragraph != null)
        {
          _viewModel.ChangeParagraph(paragraph);
        }
      }
    }

    #endregion

    #region Обработчики событий от кнопок панели инструментов окна

    private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
    {
      WindowState = WindowState.Minimized;
    }

    private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
    {
      if (WindowState == WindowState.Maximized)
      {
        WindowState = WindowState.Normal;
      }
      else
      {
        WindowState = WindowState.Maximized;
      }
    }

    private void OnCloseButtonClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// StateChanged fires for changes made by these buttons and by the system alike, so the button
    /// swap keeps pace with either source.
    /// </summary>
    private void Window_StateChanged(object sender, EventArgs e)
    {
      RefreshMaximizeRestoreButton();
    }

    /// <summary>
    /// Shows exactly one of the two buttons: restore while maximized, and maximize in the Normal or
    /// Minimized state.
    /// </summary>
    private void RefreshMaximizeRestoreButton()
    {
      if (WindowState == WindowState.Maximized)
      {
        maximizeButton.Visibility = Visibility.Collapsed;
        restoreButton.Visibility = Visibility.Visible;
      }
      else
      {
        maximizeButton.Visibility = Visibility.Visible;
        restoreButton.Visibility = Visibility.Collapsed;
      }
    }

    private void UserDocsWindow_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        Close();
      }
    }

    #endregion

    #region Обработчики событий от элементов управления диалогового окна

    private void FirstStepsMenuHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Each menu header toggles its paragraph panel; the arrow image points down while the panel
      // is collapsed and up while it is open.
      if (FirstStepsMenuParagraphs.Visibility == Visibility.Visible)
      {
        FirstStepsMenuParagraphs.Visibility = Visibility.Collapsed;
        FirstStepsMenuHeaderArrow.Source = this.Resources["DownArrow"] as ImageSource;
      }
      else
      {
        FirstStepsMenuParagraphs.Visibility = Visibility.Visible;
        FirstStepsMenuHeaderArrow.Source = this.Resources["UpArrow"] as ImageSource;
      }
    }

    /// <summary>
    /// The same toggle as the first-steps header, applied to the devices section.
    /// </summary>
    private void DevicesMenuHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (DevicesMenuParagraphs.Visibility == Visibility.Visible)
      {
        DevicesMenuParagraphs.Visibility = Visibility.Collapsed;
        DevicesMenuArrow.Source = this.Resources["DownArrow"] as ImageSource;
      }
      else
      {
        DevicesMenuParagraphs.Visibility = Visibility.Visible;
        DevicesMenuArrow.Source = this.Resources["UpArrow"] as ImageSource;
      }
    }

    /// <summary>
    /// The same toggle, applied to the modules section.
    /// </summary>
    private void ModulesMenuHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (ModulesMenuParagraphs.Visibility == Visibility.Visible)
      {
        ModulesMenuParagraphs.Visibility = Visibility.Collapsed;
        ModulesMenuHeaderArrow.Source = this.Resources["DownArrow"] as ImageSource;
      }
      else
      {
        ModulesMenuParagraphs.Visibility = Visibility.Visible;
        ModulesMenuHeaderArrow.Source = this.Resources["UpArrow"] as ImageSource;
      }
    }

    #endregion
  }
}
