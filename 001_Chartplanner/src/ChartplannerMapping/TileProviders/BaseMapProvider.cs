/*
 * Serves base-map tiles synchronously from two read-only memory-mapped files in the working
 * directory: map.idx holds a tree of five-int nodes and map.idt holds the tile image data. GetID
 * walks that tree from the root node read at startup to reach a data offset. GetTileInternal reads
 * one length-prefixed chunk at that offset, places it between a fixed byte prefix chosen by the
 * current display mode and a fixed trailer, and decodes the result as a PNG. Results pass through
 * the ProviderBase cache, and the asynchronous members all throw NotSupportedException.
 */
using Chartplanner.Resources.Themes;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ChartplannerMapping.TileProviders
{
    internal class BaseMapProvider : ProviderBase
    {
        #region Private Fields
        /// <summary>
        /// Maps the whole of map.idx; GetID reads tree nodes from it at the byte offsets stored in
        /// other nodes.
        /// </summary>
        private static readonly MemoryMappedViewAccessor _indexAccessor;
        private static readonly MemoryMappedViewAccessor _dataAccessor;
        /// <summary>
        /// Root node of the tree, read from offset 0 of map.idx: element 0 is a data offset and
        /// elements 1 to 4 are the four child links.
        /// </summary>
        private static readonly int[] _root = new int[5];
        /// <summary>
        /// Bytes written before each chunk read from map.idt while the Light display mode is
        /// active; the Dusk and Dark arrays below fill the same role for their modes and have the
        /// same length.
        /// </summary>
        private static readonly byte[] _pngChunksLight =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x00, 0x01, 0x03, 0x00, 0x00, 0x00, 0x66, 0xBC, 0x3A,
            0x25, 0x00, 0x00, 0x00, 0x06, 0x50, 0x4C, 0x54, 0x45, 0xAD, 0xD8, 0xE6, 0xFF, 0xFF, 0xFF, 0x4A,
            0xCA, 0xB7, 0x91
        };
        private static readonly byte[] _pngChunksDusk =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x00, 0x01, 0x03, 0x00, 0x00, 0x00, 0x66, 0xBC, 0x3A,
            0x25, 0x00, 0x00, 0x00, 0x06, 0x50, 0x4C, 0x54, 0x45, 0x37, 0x56, 0x79, 0xA8, 0xB8, 0xC8, 0x73,
            0xB4, 0x39, 0x4D
        };
        private static readonly byte[] _pngChunksDark =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x00, 0x01, 0x03, 0x00, 0x00, 0x00, 0x66, 0xBC, 0x3A,
            0x25, 0x00, 0x00, 0x00, 0x06, 0x50, 0x4C, 0x54, 0x45, 0x07, 0x26, 0x39, 0x18, 0x18, 0x18, 0xF8,
            0x82, 0x16, 0x3F
        };
        /// <summary>
        /// Bytes appended after the chunk so the buffer ends as a complete PNG stream.
        /// </summary>
        private static readonly byte[] _pngIENDChunk =
        {
            0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
        };
        #endregion

        /// <summary>
        /// Instance is created before the files are opened; if either file is missing,
        /// FileMode.Open throws and the type fails to initialise, so no member of this class can
        /// then be used.
        /// </summary>
        static BaseMapProvider()
        {
            Instance = new BaseMapProvider();
            var indexFile = MemoryMappedFile.CreateFromFile(".\\map.idx", FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
            _indexAccessor = indexFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read);
            var dataFile = MemoryMappedFile.CreateFromFile(".\\map.idt", FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
            _dataAccessor = dataFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read);
            _indexAccessor.ReadArray(0, _root, 0, _root.Length);
        }

        public override Size TileSize => new Size(256, 256);

        public static BaseMapProvider Instance { get; }


        public override byte MaxZoomLevel => 10;

        /// <summary>
        /// Descends one tree level per zoom step, each step picking a child from one bit of i and
        /// one bit of j, and stops early at a non-positive link. For zoom 2, i = 3, j = 1: the
        /// first step uses bit 1, giving child 1 + 0 * 2 = 1 (nodes[2]); the second uses bit 0,
        /// giving 1 + 1 * 2 = 3 (nodes[4]). Zoom 0 returns the root's own offset.
        /// </summary>
        protected override long GetID(byte zoomLevel, int i, int j)
        {
            var nodes = new int[5];
            // Works on a copy because ReadArray below overwrites the array, and the static root
            // must survive for later calls.
            _root.CopyTo(nodes, 0);
            var ret = nodes[0];
            while (zoomLevel > 0)
            {
                zoomLevel -= 1;
                var index = (i >> zoomLevel) & 1;
                index += ((j >> zoomLevel) & 1) << 1;
                var node = nodes[1 + index];
                // A positive link is the map.idx offset of the next node, whose element 0 becomes
                // the current answer; a zero or negative link ends the walk with its negation as
                // the data offset.
                if (node > 0)
                {
                    _indexAccessor.ReadArray(node, nodes, 0, nodes.Length);
                    ret = nodes[0];
                }
                else
                {
                    ret = -node;
                    break;
                }
            }
            return ret;
        }

        protected override BitmapFrame GetTileInternal(long id, byte zoomLevel, int i, int j)
        {
            // Any display mode other than Light or Dusk falls through to the Dark prefix.
            var pngChunks = Chartplanner.Resources.Themes.AppTheme.CurrentDisplayMode == DisplayMode.Light ? _pngChunksLight
                : Chartplanner.Resources.Themes.AppTheme.CurrentDisplayMode == DisplayMode.Dusk ? _pngChunksDusk
                : _pngChunksDark;
            var sizeBuffer = new byte[4];
            _dataAccessor.ReadArray(id, sizeBuffer, 0, sizeBuffer.Length);
            // The first four bytes at id are a big-endian data length; the chunk read adds the
            // length field, a four-byte type and a four-byte trailer. A length of 00 00 01 00
            // (256) gives size 4 + 4 + 256 + 4 = 268.
            var size = 4 + 4 + ((sizeBuffer[0] << 24) | (sizeBuffer[1] << 16) | (sizeBuffer[2] << 8) | sizeBuffer[3]) + 4;
            var buffer = new byte[pngChunks.Length + size + _pngIENDChunk.Length];
            pngChunks.CopyTo(buffer, 0);
            // Copies the whole chunk, starting again at id so the length bytes are included,
            // straight after the prefix.
            _dataAccessor.ReadArray(id, buffer, pngChunks.Length, size);
            _pngIENDChunk.CopyTo(buffer, pngChunks.Length + size);
            // With BitmapCacheOption.None the frame may still read from the MemoryStream when
            // drawn, so the stream is left open here.
            var decoder = BitmapDecoder.Create(new MemoryStream(buffer), BitmapCreateOptions.None, BitmapCacheOption.None);
            return decoder.Frames[0];
        }

        /// <summary>
        /// Only the synchronous GetTile path is available for this provider; each asynchronous
        /// member below throws.
        /// </summary>
        public override Action<Tile> GetTileAsyncComplete { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void GetTileAsync(Tile tile)
        {
            throw new NotSupportedException();
        }

        public override void GetTileAsyncCancel(byte zoomLevel)
        {
            throw new NotSupportedException();
        }
    }
}
