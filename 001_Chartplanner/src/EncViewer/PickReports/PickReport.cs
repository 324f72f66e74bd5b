using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Chartplanner.Manager.Logmanager;
using Chartplanner.WpfConverters;
using ENCX;

namespace Chartplanner.EncViewer.PickReports
{
  /// <summary>
  /// Lists the chart features drawn at a point, with their coordinates as display text.
  /// </summary>
  internal class PickReport
  {
    public PickReport(Point worldPosition, Point pixelPosition)
    {
      var point2PosConverter = new PointToPositionConverter();
      PositionCoordinates = point2PosConverter.Convert(worldPosition, typeof(string), null, CultureInfo.CurrentCulture).ToString();
      var s57Draw = EncViewerLibrary.GetS57Draw();
      // ENCX finds features at a pixel of the drawn chart, which fills the map, and takes
      // single-precision coordinates, so the double values are narrowed.
      var pixelPoint = new PixelPoint
      {
        X = (float) pixelPosition.X,
        Y = (float) pixelPosition.Y
      };
      var featuresAtPoint = s57Draw.FeaturesAtPoint(pixelPoint);

      var s57Manager = EncViewerLibrary.GetS57Manager();
      foreach (S57DrawnFeature s57Feature in featuresAtPoint)
      {
        Features.Add(new PickReportFeature(s57Feature, s57Manager));
      }
    }

    public string                       PositionCoordinates { get; }
    public ICollection<PickReportFeature> Features { get; }  = new List<PickReportFeature>();
  } 
}
