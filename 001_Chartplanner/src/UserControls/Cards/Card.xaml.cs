/*
 * A card control whose only code adds a CardWidth integer dependency property, defaulting to 0,
 * that XAML can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Chartplanner.UserControls.Cards
{
    /// <summary>
    /// Interaction logic for Card.xaml
    /// </summary>
    public partial class Card : UserControl
    {
        public Card()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty CardWidthProperty =
            DependencyProperty.Register("CardWidth", typeof(int), typeof(Card));

        public int CardWidth
        {
            get => (int)GetValue(CardWidthProperty);
            set => SetValue(CardWidthProperty, value);
        }
    }
}
