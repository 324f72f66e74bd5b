/*
 * Code-behind for a panel that shows a titled collection of cards; both the cards and the title
 * are dependency properties so XAML can bind them, and the constructor only loads the layout.
 */
using Chartplanner.Utils;
using Chartplanner.UserControls.Cards;
using Chartplanner.WpfUtils;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.StartTab
{
    /// <summary>
    /// Interaction logic for InActiveServicesPanel.xaml
    /// </summary>
    /// 
    public partial class InActiveServicesPanel : UserControl
    {
        internal IEnumerable<CardViewModel> Cards
        {
            // The value is cast on read, so a bound collection must implement
            // IEnumerable<CardViewModel>.
            get { return (IEnumerable<CardViewModel>)GetValue(CardsProperty); }
            set { SetValue(CardsProperty, value); }
        }

        internal static readonly DependencyProperty CardsProperty = DependencyProperty.Register(
            nameof(Cards), typeof(IEnumerable), typeof(InActiveServicesPanel));
        #region Properties

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(InActiveServicesPanel));
        #endregion


        public InActiveServicesPanel()
        {
            InitializeComponent();
        }
    }
}
