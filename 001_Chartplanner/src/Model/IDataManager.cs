/*
 * Contract for fetching ports, publications, publication types, TSS geometries, and contextual and
 * WMS layers, plus a ClearCache call; the publication types come back as a read-only collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Chartplanner.Model
{
    public interface IDataManager
    {
        IList<Port> GetPorts();

        List<Publication> GetPublications();

        ReadOnlyCollection<PublicationType> GetPublicationTypes();

        IList<Geometry> GetTSS();

        List<ContextualLayerMapLayer> GetContextualLayers();

        List<WmsLayerMapLayer> GetWmsLayers();

        void ClearCache();
    }
}
