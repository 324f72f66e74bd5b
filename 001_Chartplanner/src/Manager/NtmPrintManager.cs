/*
 * Builds printable reports as a WPF FlowDocument and shows them in a print preview. The
 * FlowDocument property creates the document lazily. It is sized from the default printer's page
 * media or an A4 fallback, and every constructor of one instance writes into it. Each constructor
 * adds a bold headline and one table: the publications of an outfit, a list of NTM corrections
 * with a status column, or open corrections grouped by week. Print is meant to be called after
 * construction; it paginates that same document at its page size and hands it to the preview
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Chartplanner.DbModel;
using Chartplanner.NTM;
using Chartplanner.WpfUtils;
using Chartplanner.Windows;

namespace Chartplanner.Manager
{

    /// <summary>
    /// NtM print manager.
    /// </summary>
    public class NtMPrintManager
    {
        /// <summary>
        /// The flow document.
        /// </summary>
        private FlowDocument _flowDocument;

        /// <summary>
        /// Gets the flow document.
        /// </summary>
        /// <value>The flow document.</value>
        private FlowDocument FlowDocument
        {
            get {
                // The first access, which is always inside a constructor, queries the print
                // server; later accesses reuse the same document.
                if (_flowDocument == null)
                {
                    PageMediaSize pageMediaSize;
                    LocalPrintServer localPrintServer = new LocalPrintServer();
                    try
                    {
                        // If there is no default print queue, or the print server throws, the page
                        // falls back to ISO A4.
                        PrintQueue printQueue = localPrintServer.DefaultPrintQueue;
                        // The fallback sizes are in 1/96-inch device-independent units: 210 / 25.4
                        // * 96 = 793.70 and 297 / 25.4 * 96 = 1122.52.
                        pageMediaSize = printQueue != null ? printQueue.DefaultPrintTicket.PageMediaSize : new PageMediaSize(PageMediaSizeName.ISOA4, 793.700787401575, 1122.51968503937); // Width 210mm, Height 297mm
                    }
                    catch (Exception)
                    {
                        pageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4, 793.700787401575, 1122.51968503937);
                    }

                    // A padding of 48 units is half an inch (48 / 96) on every side of the page.
                    _flowDocument = new FlowDocument
                    {
                        PageHeight = pageMediaSize.Height.Value,
                        PageWidth = pageMediaSize.Width.Value,
                        PagePadding = new Thickness(48d, 48d, 48d, 48d)
                    };
                }
                return _flowDocument; 
            } 
        }

        /// <summary>
        /// Used font.
        /// </summary>
        const string usedFont = "Arial";

        /// <summary>
        /// The publications.
        /// </summary>
        private readonly IOrderedEnumerable<Publication> _publications;

        /// <summary>
        /// The ntm corrections.
        /// </summary>
        private readonly List<NtmCorrection> _ntmCorrections;

        /// <summary>
        /// Initializes a new instance of the <see cref="NtMPrintManager"/> class.
        /// </summary>
        /// <param name="publications">Publications.</param>
        /// <param name="outfitName">Outfit name.</param>
        public NtMPrintManager(List<Publication> publications, string outfitName)
        {
            // The ordering is deferred and is first enumerated by the row loop below, which sorts
            // the rows by SortValue.
            _publications = publications.OrderBy(p => p.SortValue);
                         
            Paragraph headline = new Paragraph { FontFamily = new FontFamily(usedFont) };
            headline.Inlines.Add(new Bold(new Run("Publications in outfit " + outfitName)));
            FlowDocument.Blocks.Add(headline);


            // Setting ColumnWidth to the full page width keeps FlowDocument from splitting wide
            // pages into several text columns.
            FlowDocument.ColumnWidth = FlowDocument.PageWidth; 
            Table table = new Table { Padding = new Thickness(0d), CellSpacing = 0d };
            // The publication and edition columns are fixed at 100 units; the description column
            // in between sizes to its content.
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn { Width = GridLength.Auto });
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });


            TableRowGroup groupTitle = new TableRowGroup();                               
            TableRow rowTitle = new TableRow { FontWeight = FontWeights.Bold, FontSize = 12, FontFamily = new FontFamily(usedFont)  };

            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Publication"))) { Padding = new Thickness(2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Description"))) { Padding = new Thickness(2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Edition"))) { Padding = new Thickness(2), LineHeight = 20 });

            groupTitle.Rows.Add(rowTitle);

            foreach (Publication publication in _publications)
            {
                TableRow dataRow = new TableRow { FontSize = 12, FontFamily = new FontFamily(usedFont)  };
                dataRow.Cells.Add(new TableCell(new Paragraph(new Run(publication.PublicationName))));
                // For a cancelled publication, the cancellation notice (plus its replacement, if
                // any) takes the place of the description.
                if (!publication.Cancelled)
                {
                   dataRow.Cells.Add(new TableCell(new Paragraph(new Run(publication.Description))));
                }
                else
                {
                    string canceledText = "[CANCELLED]";
                    if (!string.IsNullOrEmpty(publication.ReplacedByString))
                    {
                        canceledText += " and replaced by " + publication.ReplacedByString;
                    }
                    dataRow.Cells.Add(new TableCell(new Paragraph(new Run(canceledText))));
                }

                // When Edition is null the row gets only two cells, so the edition column stays
                // blank.
                if (publication.Edition != null)
                {
                    // Editions of eight or more characters are split 4-2-2 with hyphens, so
                    // "12345678" prints as "1234-56-78" and any characters after the eighth are
                    // dropped. Shorter editions print unchanged.
                    dataRow.Cells.Add(new TableCell(new Paragraph(new Run(publication.Edition.Length < 8 ? publication.Edition : publication.Edition.Substring(0, 4) + "-" + publication.Edition.Substring(4, 2) + "-" + publication.Edition.Substring(6, 2)))));
                }
                groupTitle.Rows.Add(dataRow);
            }

            table.RowGroups.Add(groupTitle);
                       
            FlowDocument.Blocks.Add(table);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NtMPrintManager"/> class.
        /// </summary>
        /// <param name="ntmCorrections">Ntm corrections.</param>
        /// <param name="title">Title.</param>
        public NtMPrintManager(List<NtmCorrection> ntmCorrections, string title)
         : this(ntmCorrections, title, "")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NtMPrintManager"/> class.
        /// </summary>
        /// <param name="ntmCorrections">Ntm corrections.</param>
        /// <param name="title">Title.</param>
        /// <param name="subtitle">Subtitle.</param>
        public NtMPrintManager(List<NtmCorrection> ntmCorrections, string title, string subtitle)
        {
            // ToList builds a new list, so the field holds its own list rather than the caller's.
            _ntmCorrections = ntmCorrections.ToList();

            Paragraph headline = new Paragraph { FontFamily = new FontFamily(usedFont) };
            headline.Inlines.Add(new Bold(new Run(title)));
            FlowDocument.Blocks.Add(headline);

            // The two-argument constructor passes an empty subtitle, so no subtitle paragraph is
            // added.
            if (!string.IsNullOrEmpty(subtitle))
            {
                var paragraph = new Paragraph { FontSize = 12, FontFamily = new FontFamily(usedFont)  };
                paragraph.Inlines.Add(new Run(subtitle));
                FlowDocument.Blocks.Add(paragraph);
            }

            FlowDocument.ColumnWidth = FlowDocument.PageWidth;
            Table table = new Table { Padding = new Thickness(0d), CellSpacing = 0d };
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn());
  
            TableRowGroup groupTitle = new TableRowGroup();
            TableRow rowTitle = new TableRow { FontWeight = FontWeights.Bold, FontSize = 12, FontFamily = new FontFamily(usedFont)  };

            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Publication"))) { Padding = new Thickness(2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Week"))) { Padding = new Thickness(2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Notice"))) { Padding = new Thickness(2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Corrected"))) { Padding = new Thickness(2), LineHeight = 20 });
            // The untitled fifth column holds the status text built for each row below.
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run(""))) { Padding = new Thickness(2), LineHeight = 20 });

            groupTitle.Rows.Add(rowTitle);

            foreach (NtmCorrection ntmCorrection in _ntmCorrections)
            {
                TableRow dataRow = new TableRow { FontSize = 12, FontFamily = new FontFamily(usedFont) };
                dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrection.Publication.PublicationName))));
                dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrection.WeekYearText))));
                dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrection.Notice))));
                // The status is chosen in priority order: a cancelled publication first, then a
                // summary of graphics for an in-force notice, then the notice's own cancellation.
                if (ntmCorrection.Publication.Cancelled)
                {
                    string canceledText = "Pub. is cancelled";
                    if (!string.IsNullOrEmpty(ntmCorrection.Publication.ReplacedByString))
                    {
                        canceledText += " and replaced by " + ntmCorrection.Publication.ReplacedByString;
                    }
                    dataRow.Cells.Add(new TableCell(new Paragraph(new Run(canceledText))));
                }
                else if (ntmCorrection.Inforce)
                {
                    int tracingCount =
                        ntmCorrection.NtmCorrectionGraphic.Count(p => p.GraphicType == GraphicType.Tracing);
                    int blockCount = ntmCorrection.NtmCorrectionGraphic.Count(p => p.GraphicType == GraphicType.Block);
                    int noteCount = ntmCorrection.NtmCorrectionGraphic.Count(p => p.GraphicType == GraphicType.Note);
                    int depthTableCount =
                        ntmCorrection.NtmCorrectionGraphic.Count(p => p.GraphicType == GraphicType.DepthTable);
                    // Each non-zero count appends its text followed by a comma.
                    string graphicInfo = "";

                    if (tracingCount > 0)
                    {
                        graphicInfo += $"{tracingCount} Tracings,";
                    }

                    if (blockCount > 0)
                    {
                        graphicInfo += $"{blockCount} blocks,";
                    }

                    if (noteCount > 0)
                    {
                        graphicInfo += $"{noteCount} notes,";
                    }

                    if (depthTableCount > 0)
                    {
                        graphicInfo += $"{depthTableCount} depthtables,";
                    }

                    if (!string.IsNullOrEmpty(graphicInfo))
                    {
                        // This drops the trailing comma. For example, 2 tracings and 1 note give
                        // "2 Tracings,1 notes,", which becomes "2 Tracings,1 notes". With no
                        // graphics, the cell is left empty.
                        graphicInfo = graphicInfo.Remove(graphicInfo.Length - 1);
                    }
                    dataRow.Cells.Add(new TableCell(new Paragraph(new Run(graphicInfo))));
                }
                else if (!ntmCorrection.CancelledYear.HasValue)
                {
                    // Only notices that are not in force reach this branch and the next, so they
                    // show the cancellation text. The week is appended only when CancelledYear has
                    // a value.
                    dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrection.Inforce ? "" : "Notice is canceled"))));
                }
                else
                {
                    dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrection.Inforce ? "" :"Notice is canceled week " + ntmCorrection.CancelledWeekYear))));
                }
                groupTitle.Rows.Add(dataRow);
            }

            table.RowGroups.Add(groupTitle);

            FlowDocument.Blocks.Add(table);           
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NtMPrintManager"/> class.
        /// </summary>
        /// <param name="ntmWeeks">Ntm weeks.</param>
        /// <param name="outfitName">Outfit name.</param>
        public NtMPrintManager(List<NtmWeekDataContext> ntmWeeks, string outfitName)
        {

            Paragraph headline = new Paragraph { FontFamily = new FontFamily(usedFont) };
            // Angle brackets are stripped and the name is wrapped in parentheses with a leading
            // space. For example, "<Main>" becomes " (Main)", so the headline reads "Open
            // corrections  (Main)" with two spaces.
            outfitName = " (" + outfitName.Replace("<", "").Replace(">", "") + ")";
            headline.Inlines.Add(new Bold(new Run("Open corrections " + outfitName)));
            FlowDocument.Blocks.Add(headline);


            // The column width is set 50 units narrower than the page, which still keeps a single
            // column.
            FlowDocument.ColumnWidth = FlowDocument.PageWidth - 50d;
            Table table = new Table { Padding = new Thickness(0d), CellSpacing = 0d };
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });
            table.Columns.Add(new TableColumn());

            TableRowGroup groupTitle = new TableRowGroup();
            TableRow rowTitle = new TableRow { FontWeight = FontWeights.Bold, FontSize = 12, FontFamily = new FontFamily(usedFont)  };

            // The header cells of this report have only a 2-unit bottom padding, unlike the 2-unit
            // padding on every side used by the other two tables.
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Week"))) { Padding = new Thickness(0, 0, 0, 2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Notice"))) { Padding = new Thickness(0, 0, 0, 2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run("Publication"))) { Padding = new Thickness(0, 0, 0, 2), LineHeight = 20 });
            rowTitle.Cells.Add(new TableCell(new Paragraph(new Run(""))) { Padding = new Thickness(0, 0, 0, 2), LineHeight = 20 });

            groupTitle.Rows.Add(rowTitle);

            foreach (NtmWeekDataContext ntmWeek in ntmWeeks)
            {
                // Only uncorrected notices whose text does not contain "PL" are listed, sorted by
                // notice text. A week with none adds no rows.
                List<NtmCorrection> ntmCorrections = ntmWeek.NtmCorrections.Where(p => !p.Corrected && !p.Notice.Contains("PL")).OrderBy(p => p.Notice).ToList();
                if (ntmCorrections.Any())
                {
                    for (int i = 0; i < ntmCorrections.Count(); i++)
                    {
                        TableRow dataRow = new TableRow { FontSize = 12, FontFamily = new FontFamily(usedFont)  };
                        // The week label is printed only on the first row of each week's group,
                        // with 5 units of top padding to set the groups apart. Later rows of the
                        // week get an empty cell.
                        if (i == 0)
                        {
                            dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrections[i].WeekYearText))) { Padding = new Thickness(0, 5, 0, 0) });
                        }
                        else
                        {
                            dataRow.Cells.Add(new TableCell(new Paragraph(new Run(""))));
                        }
                        dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrections[i].Notice))));
                        dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrections[i].Publication.PublicationName))));
                        // Notices that are no longer in force are marked "Canceled"; in-force ones
                        // leave the last column empty.
                        dataRow.Cells.Add(new TableCell(new Paragraph(new Run(ntmCorrections[i].Inforce ? "" : "Canceled"))));
                        groupTitle.Rows.Add(dataRow);
                    }
                }

            }


            table.RowGroups.Add(groupTitle);

            FlowDocument.Blocks.Add(table);
        }


        /// <summary>
        /// Print this instance.
        /// </summary>
        public void Print()
        {

            // The document's own paginator is wrapped with the page size taken from the document
            // and a zero Size as the third argument, then shown in the XPS preview dialog.
            XpsPrintPreview.ShowDialog(new DocumentPaginatorWrapper(((IDocumentPaginatorSource)FlowDocument).DocumentPaginator, new Size(FlowDocument.PageWidth, FlowDocument.PageHeight), new Size(0, 0)), document =>
            {
                // The callback receives the prepared document and returns the viewer window that
                // displays it through its DataContext.
                return new WindowDocumentViewer { DataContext = document };
            });

        }

    }
}
