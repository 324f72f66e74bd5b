/*
 * Code-behind for a window that, when built, takes the application's main window as its owner, if
 * there is one, and opens centred over it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.NTM;

namespace Chartplanner.Windows;

public partial class PrintPreviewWindow
{
    public PrintPreviewWindow()
    {
        Owner = Application.Current?.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        InitializeComponent();
    }
}
