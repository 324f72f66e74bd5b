/*
 * Message dialog showing a title, a message and optional details. It is bound to a
 * WindowMessageDataContext, which the constructor creates after InitializeComponent because the
 * context touches named controls. The context logs each message when it is built, shows the
 * details button only when details exist, and exposes commands that close the window or reveal the
 * details area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Chartplanner.Manager.Logmanager;
using Chartplanner.WpfUtils;
using WinForms = System.Windows.Forms;

namespace Chartplanner.Windows
{
  public partial class WindowMessage
  {
    public WindowMessage(string title, string message, string details, Window owner)
    {
      // Without an explicit owner, the main window is used only if it is a MainWindow; otherwise
      // the dialog gets no owner and no centring.
      if (owner == null)
      {
        if (Application.Current?.MainWindow != null)
        {
          if (Application.Current?.MainWindow is MainWindow)
            owner = Application.Current.MainWindow;
        }
      }

      if (owner != null)
      {
        Owner = owner;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }

      InitializeComponent();

      DataContext = new WindowMessageDataContext(this, title, message, details);
    }
  }

  public class WindowMessageDataContext : ObservableBase
  {
    private readonly Window _window;
    private string _title;
    private string _message;
    private string _details;

    /// <summary>
    /// Caps the height at the primary screen's working-area height minus 200, so a working area of
    /// 1040 gives 840.
    /// </summary>
    public double MaxHeight => WinForms.Screen.PrimaryScreen.WorkingArea.Height - 200;


    public WindowMessageDataContext(Window window, string title, string message, string details)
    {
      _window = window;
      // The title goes straight onto the window rather than through the Title property below,
      // which stays null.
      _window.Title = title;
      Message = message;
      Details = details;

      if (!string.IsNullOrEmpty(details))
      {
        ((WindowMessage)window).ButtonDetails.Visibility = Visibility.Visible;
      }

      new LoggingFactory().Controller.CpLogger.Log("WindowMessage: " + title + "::" + message + " (" + details + ")");
    }

    public string Title
    {
      get { return _title; }
      set
      {
        if (_title == value)
          return;
        _title = value;
        RaisePropertyChanged("Title");
      }
    }

    public string Message
    {
      get { return _message; }
      set
      {
        if (_message == value)
          return;
        _message = value;
        RaisePropertyChanged("Message");
      }
    }

    public string Details
    {
      get { return _details; }
      set
      {
        if (_details == value)
          return;
        _details = value;
        RaisePropertyChanged("Details");
      }
    }
    public ICommand CloseWindowCommand
    {
      get
      {
        return new RelayCommand(_ =>
              {
                _window.Close();
              });
      }
    }

    public ICommand ButtonDetailsCommand
    {
      get
      {
        return new RelayCommand(_ =>
              {
                ToggleDetailsVisibility();
              });
      }
    }

    void ToggleDetailsVisibility()
    {
      // Hides the details button and shows the details border; the cast assumes the window is a
      // WindowMessage.
      var parentWindow = _window as WindowMessage;
      parentWindow.ButtonDetails.Visibility = Visibility.Hidden;
      parentWindow.BorderDetails.Visibility = Visibility.Visible;
    }

  }
}
