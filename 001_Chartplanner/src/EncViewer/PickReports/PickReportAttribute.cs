/*
 * Copies an ENCX attribute's name and value into plain strings for pick report display.
 */
using ENCX;

namespace Chartplanner.EncViewer.PickReports
{
  internal class PickReportAttribute
  {
    public PickReportAttribute(S57AttributeValue s57Attribute)
    {
      Name = s57Attribute.Attribute.Name;
      Value = s57Attribute.Value;
    }

    public string Name { get; set; }
    public string Value { get; set; }
  }
}
