/*
 * Asks a yes/no question in a dialog. Both buttons set DialogResult true and record the answer in
 * SendDirectlyToShip, so callers must read that property to tell the choice apart.
 */
using System.Windows;
using Chartplanner.Windows;

namespace Chartplanner.Services.OrderService
{
   public partial class SendReplyMailDirectlyQuestion : WindowBase
   {
      /// <summary>
      /// Stays false if the window is closed without a button.
      /// </summary>
      public bool SendDirectlyToShip { get; private set; }

      public SendReplyMailDirectlyQuestion()
      {
         InitializeComponent();
      }

      private void YesButton_Click(object sender, RoutedEventArgs e)
      {
         SendDirectlyToShip = true;

         DialogResult = true;
         Close();
      }

      private void NoButton_Click(object sender, RoutedEventArgs e)
      {
         SendDirectlyToShip = false;

         DialogResult = true;
         Close();
      }
   }
}
