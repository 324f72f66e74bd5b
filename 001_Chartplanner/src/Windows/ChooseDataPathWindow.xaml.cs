/*
 * Lets the user pick one entry from a list of paths: the list is wrapped in AlternatePaths as the
 * data context for the grid, the first entry is preselected, and double-clicking a row stores it
 * in SelectedPath and closes with DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Chartplanner.Windows
{
    /// <summary>
    /// Interaction logic for ChooseDataPathWindow.xaml
    /// </summary>
    public partial class ChooseDataPathWindow : WindowBase
    {
        public string SelectedPath
        {
            get;
            private set;
        }

        public ChooseDataPathWindow(List<string> dataPaths)
        {
            DataContext = new AlternatePaths() { Paths = dataPaths };
            InitializeComponent();
            // First() throws on an empty list, so callers must pass at least one path; a dialog
            // closed by the button keeps this first entry.
            SelectedPath = dataPaths.First();
            pathGrid.SelectedItem = dataPaths.First();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectedPath = pathGrid.CurrentCell.Item.ToString();
            DialogResult = true;
            Close();
        }

        private void Topbar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(sender as DockPanel).DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    public class AlternatePaths
    {
        public List<string> Paths { get; set; }
    }

}
