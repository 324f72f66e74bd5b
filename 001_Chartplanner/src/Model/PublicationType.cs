/*
 * Groups publication layers under a named type that has its own enabled flag with change
 * notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Chartplanner.WpfUtils;

namespace Chartplanner.Model
{
    public class PublicationType : ObservableBase
    {
        public PublicationType(string name, IList<PublicationLayer> layers)
        {
            Name = name;
            // ReadOnlyCollection wraps the given list without copying it, so later changes to that
            // list show through Layers.
            Layers = new ReadOnlyCollection<PublicationLayer>(layers);
        }

        public string Name { get; private set; }
        public ReadOnlyCollection<PublicationLayer> Layers { get; private set; }
        
        private bool _isEnabled;

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                if (_isEnabled != value) {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }
    }
}
