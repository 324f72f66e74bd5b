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
            get { return (IEnumerable<CardViewModel>)GetValue(CardsProperty); }
            set { SetValue(CardsProperty, value); }
        }

        /// <summary>
        /// The owner type given here is UserControlStartTab rather than this panel.
        /// </summary>
        internal static readonly DependencyProperty CardsProperty = DependencyProperty.Register(
            nameof(Cards), typeof(IEnumerable), typeof(UserControlStartTab));
        #region Properties

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Title is registered under the name "ItemsSource" and owned by UserControlStartTab.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("ItemsSource", typeof(string), typeof(UserControlStartTab));
        #endregion


        public InActiveServicesPanel()
        {
            InitializeComponent();
        }
    }
}
