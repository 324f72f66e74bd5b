/*
 * Code-behind for the order dialog, which is owned by and centred on the main window. The data
 * context's OrderOptionsSelected event ends the dialog with DialogResult true, and Escape closes
 * it without a result. Every close path, including these, makes the data context sync its
 * publications in Closing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Chartplanner.Windows;

namespace Chartplanner.Services.OrderService
{
    public partial class OrderWindow : WindowBase
    {
        public OrderWindow(OrderWindowDataContext datacontext)
        {
            Owner = System.Windows.Application.Current?.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            InitializeComponent();
            DataContext = datacontext;

            datacontext.OrderOptionsSelected += OrderOptionsSelected;
        }

        void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row is labelled "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

      private void OrderOptionsSelected(object sender, OrderOptionsSelectedEventArgs e)
      {
         DialogResult = true;
         Close();
      }

      private void Window_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Escape) Close();
      }

      private void Window_Closing(object sender, CancelEventArgs e)
      {
         ((OrderWindowDataContext)DataContext).SyncPublications();
      }
   }
}
