/*
 * Defines the tile source contract and a shared bounded cache. GetTile turns a zoom level and tile
 * indices into a numeric ID through GetID, returns the cached frame for that ID if present, and
 * otherwise calls the subclass's GetTileInternal and stores the result. UriProvider fills the
 * contract by formatting a URI template with the indices and decoding the first frame found at
 * that address.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ChartplannerMapping.TileProviders
{
    internal class UriProvider : ProviderBase
    {
        /// <summary>
        /// Composite format string: {0} receives i, {1} receives j and {2} the zoom level.
        /// </summary>
        private readonly string _uri;

        public override Size TileSize => throw new NotSupportedException();

        public UriProvider(string uri)
        {
            _uri = uri;
        }

        public override Action<Tile> GetTileAsyncComplete { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void GetTileAsync(Tile tile)
        {
            throw new NotSupportedException();
        }

        public override void GetTileAsyncCancel(byte zoomLevel)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The ID is not used; the address is built from the indices alone.
        /// </summary>
        protected override BitmapFrame GetTileInternal(long ID, byte zoomLevel, int i, int j)
        {
            return BitmapDecoder.Create(new Uri(string.Format(_uri, i, j, zoomLevel)), BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0];
        }
    }

    internal abstract class ProviderBase
    {
        private const int MaxCacheCapacity = 1024;
        /// <summary>
        /// Kept in use order, least recently used first, so eviction removes index 0 and hits move
        /// to the end.
        /// </summary>
        private List<KeyValuePair<long, BitmapFrame>> _cache = new List<KeyValuePair<long, BitmapFrame>>(MaxCacheCapacity);

        public void ClearBitmapCache()
        {
            // Replaces the list instead of clearing it, so every frame is fetched again through
            // GetTileInternal on the next request.
            _cache = new List<KeyValuePair<long, BitmapFrame>>(MaxCacheCapacity);
        }
        protected abstract BitmapFrame GetTileInternal(long id, byte zoomLevel, int i, int j);
        public abstract void GetTileAsync(Tile tile);
        public abstract Action<Tile> GetTileAsyncComplete { get; set; }
        public abstract void GetTileAsyncCancel(byte zoomLevel);
        public abstract Size TileSize { get; }
        protected virtual long GetID(byte zoomLevel, int i, int j)
        {
            // The mask is the number of tiles on all lower levels, 1 + 4 + ... + 4^(zoom-1), so
            // IDs from different levels never collide. For zoom 2, i = 3, j = 1: mask 5, increment
            // 4, ID 5 + 4 + 3 = 12.
            var mask = unchecked((long)0x1555_5555_5555_5555) >> ((31 - zoomLevel) << 1);
            var increment = 1L << zoomLevel;
            return mask + increment * j + i;
        }
        public virtual byte MaxZoomLevel => 20;

        /// <summary>
        /// Method to get a tile from this provider, using the cache where possible
        /// </summary>
        /// <param name="zoomLevel">The zoom level of the tile.</param>
        /// <param name="i">The horizontal tile index.</param>
        /// <param name="j">The vertical tile index.</param>
        /// <returns>The image of the tile.</returns>
        public BitmapFrame GetTile(byte zoomLevel, int i, int j)
        {
            var ID = GetID(zoomLevel, i, j);
            // Linear search over at most 1024 entries.
            for (var index = 0; index < _cache.Count; index++)
            {
                var pair = _cache[index];
                if (pair.Key == ID)
                {
                    //Remove and add as we want to keep the recently added ones
                    _cache.RemoveAt(index);
                    _cache.Add(pair);
                    return pair.Value;
                }
            }
            var image = GetTileInternal(ID, zoomLevel, i, j);
            //Limit cache size
            if (_cache.Count >= _cache.Capacity)
                _cache.RemoveAt(0);
            _cache.Add(new KeyValuePair<long, System.Windows.Media.Imaging.BitmapFrame>(ID, image));
            return image;
        }
    }
}
