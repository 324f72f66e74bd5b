/*
 * Document viewer window, owned by and centred over the application's main window.
 */
using System.Windows;

namespace Chartplanner.Windows
{
  public partial class WindowDocumentViewer
  {

    public WindowDocumentViewer()
    {
      Owner = Application.Current?.MainWindow;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      InitializeComponent();
    }
  }
}
