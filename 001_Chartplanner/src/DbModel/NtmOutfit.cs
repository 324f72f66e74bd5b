using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Input;
using Chartplanner.WpfUtils;

namespace Chartplanner.DbModel
{
    /// <summary>
    /// A named set of publications whose notices the user follows (table NtmOutfit, its
    /// publications in NtmOutfitItem).
    /// </summary>
    public class NtmOutfit : ObservableBase
    {
        public NtmOutfit()
        {
            Publication = new HashSet<Publication>();
        }

        public long Id { get; set; }

        public virtual string Name { get; set; }

        public bool IsActive { get; set; }

        public virtual ICollection<Publication> Publication { get; set; }

        #region logic

        /// <summary>
        /// Set by OutfitContext so that a row of an outfit list can switch it on or off.
        /// </summary>
        [NotMapped]
        public ICommand SetOutfitActive { get; set; }

        /// <summary>
        /// Set by OutfitContext so that a row of an outfit list can remove it.
        /// </summary>
        [NotMapped]
        public ICommand RemoveOutfit { get; set; }

        private PublicationProxyCollection _publicationProxy;

        /// <summary>
        /// A bindable copy of Publication: adding or removing here also adds to or removes from
        /// Publication.
        /// </summary>
        [NotMapped]
        public ObservableCollection<Publication> PublicationProxy
            => _publicationProxy ?? (_publicationProxy = new PublicationProxyCollection(this));

        public void PublicationProxyRaiseChanged()
        {
            RaisePropertyChanged(nameof(PublicationProxy));
            RaisePropertyChanged(nameof(Publication));
        }

        /// <summary>
        /// The proxy is rebuilt from Publication on its next read.
        /// </summary>
        public void ResetPublicationProxy()
        {
            _publicationProxy = null;
        }

        /// <summary>
        /// The proxy stops telling its listeners of each change (it still keeps Publication in
        /// step) until ResetPublicationProxy.
        /// </summary>
        public void RemovePublicationProxyEventListerners()
        {
            if (_publicationProxy != null)
                _publicationProxy.Silent = true;
        }

        private class PublicationProxyCollection : ObservableCollection<Publication>
        {
            private readonly NtmOutfit _outfit;

            public bool Silent { get; set; }

            public PublicationProxyCollection(NtmOutfit outfit) : base(outfit.Publication)
            {
                _outfit = outfit;
            }

            protected override void InsertItem(int index, Publication item)
            {
                _outfit.Publication.Add(item);
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                _outfit.Publication.Remove(this[index]);
                base.RemoveItem(index);
            }

            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                if (!Silent)
                    base.OnCollectionChanged(e);
            }
        }

        #endregion
    }
}
