/*
 * Collects the geometries that one publication has on one layer. The constructor that takes a
 * geometry chains to the two-argument one, which creates the list before the geometry is added.
 * Geometries is a read-only wrapper over that same list, so geometries added later through
 * AddGeometry appear in it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Chartplanner.Model
{
    public class Coverage
    {
        readonly List<Geometry> _geometries;

        public Coverage(Publication publication, PublicationLayer layer, Geometry geometry)
            : this(publication, layer)
        {
            _geometries.Add(geometry);
        }

        public Coverage(Publication publication, PublicationLayer layer)
        {
            Publication = publication;
            Layer = layer;
            _geometries = new List<System.Windows.Media.Geometry>(1);
            Geometries = new ReadOnlyCollection<Geometry>(_geometries);
        }

        public Publication Publication { get; private set; }
        public PublicationLayer Layer { get; private set; }
        public ReadOnlyCollection<Geometry> Geometries { get; private set; }

        public void AddGeometry(Geometry geometry)
        {
            _geometries.Add(geometry);
        }
    }
}
