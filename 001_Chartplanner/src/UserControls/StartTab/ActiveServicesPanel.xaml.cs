/*
 * Code-behind for a panel of cards whose content, title and card width arrive through dependency
 * properties that XAML can bind. A separate data-context class follows the main window's width: it
 * subscribes to the main model's size-changed event on construction and republishes each new width
 * as WindowActualWidth for bindings.
 */
using Chartplanner.UserControls.Cards;
using Chartplanner.WpfUtils;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.StartTab
{
    /// <summary>
    /// Interaction logic for ActiveServicesPanel.xaml
    /// </summary>
    /// 
    internal partial class ActiveServicesPanel : UserControl
    {
        internal IEnumerable<CardViewModel> Cards
        {
            // The stored value is cast on read, so a bound collection must implement
            // IEnumerable<CardViewModel>, not only IEnumerable.
            get { return (IEnumerable<CardViewModel>)GetValue(CardsProperty); }
            set { SetValue(CardsProperty, value); }
        }

        internal static readonly DependencyProperty CardsProperty = DependencyProperty.Register(
            nameof(Cards), typeof(IEnumerable), typeof(UserControl));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(ActiveServicesPanel));

        public int CardsWidth
        {
            get { return (int)GetValue(CardsWidthProperty); }
            set { SetValue(CardsWidthProperty, value); }
        }

        public static readonly DependencyProperty CardsWidthProperty =
            DependencyProperty.Register(nameof(CardsWidth), typeof(int), typeof(UserControl));

        public ActiveServicesPanel()
        {
            InitializeComponent();
        }
    }

    internal class ActiveServicesPanelDataContext : ObservableBase
    {
        private double _windowActualWidth;

        public double WindowActualWidth
        {
            get { return _windowActualWidth; }
            set
            {
                // There is no equality check, so every size change raises a notification even when
                // the width is unchanged.
                _windowActualWidth = value;
                RaisePropertyChanged(nameof(WindowActualWidth));
            }
        }

        public ActiveServicesPanelDataContext(Model.IMainModel mainModel)
        {
            // The main model's event now references this object, so it stays reachable for as long
            // as the main model does.
            mainModel.MainWindowSizeChanged += OnMainWindowSizeChanged;
        }

        private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowActualWidth = e.NewSize.Width;
        }
    }
}
