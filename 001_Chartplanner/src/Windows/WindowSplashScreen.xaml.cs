/*
 * Code-behind for a window that only loads its markup-defined components.
 */
using System.Diagnostics.CodeAnalysis;

namespace Chartplanner.Windows;

public partial class WindowSplashScreen
{
    public WindowSplashScreen()
    {
        InitializeComponent();
    }
}
