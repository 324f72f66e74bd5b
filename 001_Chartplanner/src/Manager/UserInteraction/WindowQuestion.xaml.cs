/*
 * Code-behind of a question dialog that offers Show, Yes, No and, optionally, Cancel. Each button
 * stores its choice in Result and closes the window. A window closed any other way keeps the
 * default answer set in the constructor. The dialog centres over the main window when that window
 * is the app's MainWindow.
 */
using System.Windows;
using System.Windows.Input;

namespace Chartplanner.Manager.UserInteraction
{
    public partial class WindowQuestion
    {
        /// <summary>
        /// These commands are static, so every dialog shares one command of each kind, and each
        /// constructor adds its Alt key gestures to them.
        /// </summary>
        public static RoutedCommand ShowCommand = new RoutedCommand();
        public static RoutedCommand YesCommand = new RoutedCommand();
        public static RoutedCommand NoCommand = new RoutedCommand();
        public static RoutedCommand CancelCommand = new RoutedCommand();

        public WindowQuestion(string title, string question, bool showCancel, bool displayShow)
        {
            if (Application.Current?.MainWindow is MainWindow)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            InitializeComponent();

            Title = title;
            textBlockQuestion.Text = question;
            buttonShow.Visibility = displayShow ? Visibility.Visible : Visibility.Collapsed;
            buttonCancel.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;

            // The default answer is Cancel when a Cancel button is shown, otherwise No.
            Result = showCancel ? DialogResultEnum.Cancel : DialogResultEnum.No;

            ShowCommand.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Alt));
            YesCommand.InputGestures.Add(new KeyGesture(Key.Y, ModifierKeys.Alt));
            NoCommand.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Alt));

            // Alt+C is bound only when the Cancel button is visible.
            if (showCancel) CancelCommand.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Alt));
        }

        public DialogResultEnum Result { get; set; }

        private void ButtonShowClick(object sender, RoutedEventArgs e)
        {
            Result = DialogResultEnum.Show;
            Close();
        }

        private void ButtonYesClick(object sender, RoutedEventArgs e)
        {
            Result = DialogResultEnum.Yes;
            Close();
        }

        private void ButtonNoClick(object sender, RoutedEventArgs e)
        {
            Result = DialogResultEnum.No;
            Close();
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Result = DialogResultEnum.Cancel;
            Close();
        }

        public string ButtonYesText { get; set; }

        public string ButtonNoText { get; set; }
    }
}
