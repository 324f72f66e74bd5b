/*
 * Code-behind for the viewer settings window: it builds a settings view model around the given
 * event manager and saves that model to XML whenever the window is closing.
 */
namespace Chartplanner.Windows.EncViewer
{
    using System.ComponentModel;
    using System.Windows;
    using Chartplanner.EncViewer.Settings;
    using Mapping.Data;

    public partial class SettingsWindow
    {
        internal SettingsWindow(MappingEventManager mappingEventManager)
        {
            Owner = Application.Current?.MainWindow;
            InitializeComponent();
            DataContext = new EncViewerSettingsViewModel(mappingEventManager);
        }

        /// <summary>
        /// Saving on Closing persists the settings however the window is closed; the cast expects
        /// DataContext to still be the model set in the constructor.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ((EncViewerSettingsViewModel)DataContext).SaveXml();
        }
    }
}
