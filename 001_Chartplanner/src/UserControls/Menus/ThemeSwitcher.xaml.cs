/*
 * Loads the XAML and gives each instance its own ThemeSwitcherViewModel, which applies the saved
 * theme when created.
 */
using System.Windows.Controls;

namespace Chartplanner.UserControls.Menus
{
    public partial class ThemeSwitcher : UserControl
    {
        public ThemeSwitcher()
        {
            InitializeComponent();
            DataContext = new ThemeSwitcherViewModel();
        }
    }
}
