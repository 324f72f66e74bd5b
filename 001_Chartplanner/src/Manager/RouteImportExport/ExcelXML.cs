/*
 * Exports a route as an Excel 2003 XML (SpreadsheetML) workbook with one worksheet: a bold header
 * row followed by one row per leg. The worksheet shows start and end positions, leg distance,
 * cumulative distance, initial course and leg type. The XML is written as fixed text fragments
 * with computed values placed between them, so the order of the Write calls is the document
 * structure. Positions are formatted by the private Convert helper as degrees and decimal minutes
 * with a hemisphere letter. The class cannot recognise or import files, so it serves export only.
 */
using Chartplanner.Model;
using System;
using System.Globalization;
using System.Security;
using System.IO;

namespace Chartplanner.Manager.RouteImportExport
{
    class ExcelXML : IRouteProvider
    {
        /// <summary>
        /// Always returns false, so this provider never claims a file, and Import below only throws
        /// NotSupportedException.
        /// </summary>
        public bool CheckFile(string fileName)
        {
            return false;
        }

        public IRoute Import(string fileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each Write continues the text left open by the previous one, such as an unclosed
        /// attribute quote, so fragments cannot be reordered or dropped without producing invalid
        /// XML.
        /// </summary>
        public void Export(IRoute route, string fileName)
        {
            using (StreamWriter sw = new StreamWriter(fileName, false))
            {
                sw.Write(
@"<?xml version=""1.0""?>
<?mso-application progid=""Excel.Sheet""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
 xmlns:x=""urn:schemas-microsoft-com:office:excel""
 xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"">
 <DocumentProperties xmlns=""urn:schemas-microsoft-com:office:office"">
  <Created>");
                // Written in UTC with a literal trailing Z, independent of the machine's time
                // zone.
                sw.Write(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                sw.Write(
@"</Created>
 </DocumentProperties>
 <Styles>
  <Style ss:ID=""Default"" ss:Name=""Normal"">
   <Alignment ss:Vertical=""Bottom""/>
  </Style>
  <Style ss:ID=""s21"">
   <Alignment ss:Horizontal=""Right"" ss:Vertical=""Bottom""/>
  </Style>
  <Style ss:ID=""s22"">
   <Font x:Family=""Swiss"" ss:Bold=""1""/>
  </Style>
  <Style ss:ID=""s23"">
   <Alignment ss:Horizontal=""Right"" ss:Vertical=""Bottom""/>
   <Font x:Family=""Swiss"" ss:Bold=""1""/>
  </Style>
 </Styles>
 <Worksheet ss:Name=""");
                // The sheet name sits inside an attribute value, so characters such as & or < in
                // the file name are escaped to keep the XML well formed.
                sw.Write(SecurityElement.Escape(Path.GetFileNameWithoutExtension(fileName)));
                sw.Write(@""">
  <Table ss:ExpandedColumnCount=""6"" ss:ExpandedRowCount=""");
                // One header row plus one row per leg, so a route with 4 legs declares 5 rows.
                sw.Write((route.Legs.Count + 1).ToString());
                sw.Write(
@""" x:FullColumns=""1""
   x:FullRows=""1"">
   <Column ss:AutoFitWidth=""0"" ss:Width=""135"" ss:Span=""1""/>
   <Column ss:Index=""3"" ss:StyleID=""s21"" ss:AutoFitWidth=""0"" ss:Width=""56.25""
    ss:Span=""1""/>
   <Column ss:Index=""5"" ss:StyleID=""s21"" ss:AutoFitWidth=""0"" ss:Width=""45.75""/>
   <Column ss:StyleID=""s21"" ss:AutoFitWidth=""0"" ss:Width=""51""/>
   <Row ss:StyleID=""s22"">
    <Cell><Data ss:Type=""String"">From</Data></Cell>
    <Cell><Data ss:Type=""String"">To</Data></Cell>
    <Cell ss:StyleID=""s23""><Data ss:Type=""String"">Distance</Data></Cell>
    <Cell ss:StyleID=""s23""><Data ss:Type=""String"">DTG</Data></Cell>
    <Cell ss:StyleID=""s23""><Data ss:Type=""String"">Course</Data></Cell>
    <Cell ss:StyleID=""s23""><Data ss:Type=""String"">Leg type</Data></Cell>
   </Row>
");
                // Running total of leg distances fills the DTG column: legs of 3.2 and 4.5 NM give
                // 3.2 NM and then 7.7 NM.
                var sum = 0.0;
                foreach (var leg in route.Legs)
                {
                    sum += leg.Distance;
                    sw.Write("   <Row>\r\n    <Cell><Data ss:Type=\"String\">");
                    // Y is formatted as latitude with two-digit degrees and S/N, and X as
                    // longitude with three-digit degrees and W/E.
                    sw.Write(Convert(leg.From.Position.Y, "00", 'S', 'N', CultureInfo.InvariantCulture) + "  " + Convert(leg.From.Position.X, "000", 'W', 'E', CultureInfo.InvariantCulture));
                    sw.Write("</Data></Cell>\r\n    <Cell><Data ss:Type=\"String\">");
                    sw.Write(Convert(leg.To.Position.Y, "00", 'S', 'N', CultureInfo.InvariantCulture) + "  " + Convert(leg.To.Position.X, "000", 'W', 'E', CultureInfo.InvariantCulture));
                    sw.Write("</Data></Cell>\r\n    <Cell><Data ss:Type=\"String\">");
                    sw.Write(leg.Distance.ToString("0.0") + " NM");
                    sw.Write("</Data></Cell>\r\n    <Cell><Data ss:Type=\"String\">");
                    sw.Write(sum.ToString("0.0") + " NM");
                    sw.Write("</Data></Cell>\r\n    <Cell><Data ss:Type=\"String\">");
                    sw.Write(leg.InitialCourse.ToString("0.0") + " °");
                    sw.Write("</Data></Cell>\r\n    <Cell><Data ss:Type=\"String\">");
                    // The leg type comes from the leg's starting waypoint: an underlying enum
                    // value of 0 prints RL, and any other value prints GC.
                    sw.Write((byte)leg.From.LegType == 0 ? "RL" : "GC");
                    sw.Write("</Data></Cell>\r\n   </Row>\r\n");
                }
                // The frozen horizontal split after row 1 keeps the header row visible while the
                // leg rows scroll.
                sw.Write(
@"  </Table>
  <WorksheetOptions xmlns=""urn:schemas-microsoft-com:office:excel"">
   <FreezePanes/>
   <SplitHorizontal>1</SplitHorizontal>
   <TopRowBottomPane>1</TopRowBottomPane>
   <ActivePane>2</ActivePane>
   <Panes>
    <Pane>
     <Number>3</Number>
    </Pane>
    <Pane>
     <Number>2</Number>
     <ActiveRow>0</ActiveRow>
    </Pane>
   </Panes>
   <ProtectObjects>False</ProtectObjects>
   <ProtectScenarios>False</ProtectScenarios>
  </WorksheetOptions>
 </Worksheet>
</Workbook>
");
            }
        }

        /// <summary>
        /// Works in whole thousandths of a minute so rounding carries correctly into minutes and
        /// degrees; 12.5 becomes 750000, DivRem by 1000 gives 750 remainder 0, then by 60 gives 12
        /// remainder 30, producing "12 30.000 N". Negative values are mirrored and take the neg
        /// letter.
        /// </summary>
        private string Convert(double value, string degreesFormat, char neg, char pos, CultureInfo info)
        {
            char res = pos;
            if (value < 0)
            {
                value = -value;
                res = neg;
            }
            int min = (int)Math.Round(value * 60 * 1000, MidpointRounding.AwayFromZero);
            int deg = Math.DivRem(Math.DivRem(min, 1000, out int mil), 60, out min);
            return $"{deg.ToString(degreesFormat)} {min.ToString("00")}{info.NumberFormat.NumberDecimalSeparator}{mil.ToString("000")} {res.ToString()}";
        }
    }
}
