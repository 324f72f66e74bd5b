/*
 * Code-behind for a card with no logic beyond loading its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.Cards
{
    /// <summary>
    /// Interaction logic for AvailableServiceCard.xaml
    /// </summary>
    public partial class AvailableServiceCard : UserControl
    {
        public AvailableServiceCard()
        {
            InitializeComponent();
        }
    }
}
