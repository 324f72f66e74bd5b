/*
 * Decodes a byte buffer of little-endian records into one WPF Geometry. Each record starts with a
 * 16-bit count. A count of 2 gives a rectangle from two corner points, and any other count gives a
 * filled polyline figure with that many points. All polyline figures go into one shared
 * PathGeometry, while each rectangle is a separate child. Records are read until the stream
 * position reaches the end of the buffer.
 */
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Chartplanner.Mapping.Functions
{
    public static class ConvertBytesToGeometry
    {
        public static Geometry Convert(byte[] bytes)
        {
            // An empty buffer returns before anything is read, so the do-while below always has at
            // least one record to read.
            if (bytes.Count() == 0) return Geometry.Empty;

            BinaryReader binaryReader = new BinaryReader(new MemoryStream(bytes));
            var geometryCollection = new GeometryCollection();
            // Created lazily by the first polyline record, so a buffer that holds only rectangles
            // has no PathGeometry at all.
            PathGeometry currentCollection = null;
            int info;
            float x, y;
            double x2, y2;

            do
            {
                info = binaryReader.ReadUInt16();

                if (info == 2)
                {
                    // Coordinates are stored y first, then x, for both the rectangle corners and
                    // the polyline points.
                    y = binaryReader.ReadSingle();
                    x = binaryReader.ReadSingle();
                    y2 = binaryReader.ReadSingle();
                    x2 = binaryReader.ReadSingle();
                    geometryCollection.Add(new RectangleGeometry(new Rect(new Point(x, y), new Point(x2, y2))));
                }
                else
                {
                    y = binaryReader.ReadSingle();
                    x = binaryReader.ReadSingle();
                    var polyLineSegment = new PolyLineSegment() { IsSmoothJoin = true };
                    var pathFigure = new PathFigure() { IsFilled = true, Segments = new PathSegmentCollection() { polyLineSegment }, StartPoint = new Point(x, y) };

                    // Starts at 1 because the start point is the first of the info points. For
                    // info 4, the start point and then 3 segment points are read.
                    for (int i = 1; i < info; i++)
                    {
                        y = binaryReader.ReadSingle();
                        x = binaryReader.ReadSingle();

                        polyLineSegment.Points.Add(new Point(x, y));
                    }

                    if (currentCollection == null)
                    {
                        currentCollection = new PathGeometry();
                        geometryCollection.Add(currentCollection);
                    }

                    currentCollection.Figures.Add(pathFigure);
                }
            } while (binaryReader.BaseStream.Position < bytes.Length);

            // A single child is returned on its own rather than wrapped in a GeometryGroup.
            if (geometryCollection.Count == 1)
                return geometryCollection[0];

            return new GeometryGroup() { Children = geometryCollection };
        }
    }
}
