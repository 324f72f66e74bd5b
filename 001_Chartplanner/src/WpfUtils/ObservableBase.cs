/*
 * Base for view models. It raises PropertyChanged, defaulting the name to the calling member, and
 * finds the open window whose DataContext is this instance in order to hide or close it.
 * SingleOrDefault throws if two windows share the instance and does nothing when none does.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Chartplanner.WpfUtils
{
    public abstract class ObservableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void HideAssociatedWindow()
        {
            var window = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.DataContext == this);
            window?.Hide();
        }
        public void CloseAssociatedWindow()
        {
            var window = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.DataContext == this);
            window?.Close();
        }
    }
}
