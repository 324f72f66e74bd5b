/*
 * Hides instead of closing unless Close(true) is called, so the same instance can be shown again;
 * the public Url field is never read by this code.
 */
using System.ComponentModel;
using System.Windows;

namespace Chartplanner.Windows
{
  public partial class BrowserWindow
  {
    bool _forceClose;

    public string Url;

    public BrowserWindow()
    {
      Owner = Application.Current?.MainWindow;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;

      InitializeComponent();
    }

    public void Close(bool force)
    {
      this._forceClose = force;
      this.Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      if (!this._forceClose)
      {
        e.Cancel = true;
        this.Hide();
      }
    }

  }
}
