/*
 * Wraps another DocumentPaginator to add page margins, a faded logo in the top right corner and a
 * footer with the page number and a timestamp. The inner paginator is given the page size minus
 * the margins on both sides. GetPage takes its page, shrinks it to 95 percent, stacks logo,
 * content and footer, and shifts the result by the margin. Page count, validity and source are
 * passed straight through.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Chartplanner.Manager
{
    public class DocumentPaginatorWrapper : DocumentPaginator
    {
        private Size m_PageSize;
        private Size m_Margin;
        private readonly DocumentPaginator m_Paginator;
        private Typeface? m_Typeface;

        /// <summary>
        /// Set once in the constructor, so every page printed through one wrapper shows the same
        /// time.
        /// </summary>
        private readonly DateTime date;
        private const string usedFont = "Arial";

        public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Size margin)
        {
            m_PageSize = pageSize;
            m_Margin = margin;

            m_Paginator = paginator;
            // Margins are taken off both sides: an 816 by 1056 page with a 48 by 48 margin gives
            // the inner paginator 720 by 960.
            m_Paginator.PageSize = new Size(m_PageSize.Width - margin.Width * 2, m_PageSize.Height - margin.Height * 2);
            date = DateTime.Now;
        }

        private Rect Move(Rect rect)
        {
            if (rect.IsEmpty)
                return rect;
            // The empty rect is returned unchanged because its infinite position and negative size
            // cannot be used to build a new Rect.
            return new Rect(rect.Left + m_Margin.Width, rect.Top + m_Margin.Height, rect.Width, rect.Height);
        }

        [Obsolete]
        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage page = m_Paginator.GetPage(pageNumber);

            ContainerVisual newpage = new ContainerVisual();
            DrawingVisual footer = new DrawingVisual();

            using (DrawingContext drawingContext = footer.RenderOpen())
            {
                // The typeface is created on the first GetPage call and reused for the following
                // pages.
                if (m_Typeface == null)
                    m_Typeface = new Typeface(usedFont);

                // pageNumber is zero-based, so the first page reads "Page 1" followed by the date
                // in the current culture's general short format.
                FormattedText formattedText = new FormattedText("Page " + (pageNumber + 1) + $"  {date:g}", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, m_Typeface, 14,
                    System.Windows.Media.Brushes.Black);

                // The text is centred across the inner page width, with a 5-unit adjustment, and
                // sits 5 units above its bottom edge.
                drawingContext.DrawText(formattedText,
                    new Point((page.Size.Width / 2) - ((formattedText.Width - 5) / 2), page.Size.Height - formattedText.Height - 5));
            }

            BitmapImage image = new BitmapImage(new Uri("pack://application:,,,/Chartplanner;component/Resources/Images/logo Dalmefen_FC.jpg", UriKind.Absolute));
            // The logo is drawn at 1/2.25 of its size, 10 units from the top and right edges: a
            // 450-wide image becomes 200 wide at x = page width − 210.
            Rect rect = new Rect(page.Size.Width - (image.Width / 2.25 + 10), 10, image.Width / 2.25, image.Height / 2.25);
            ImageDrawing imageDrawing = new ImageDrawing(image, rect);

            DrawingVisual bg = new DrawingVisual() { Opacity = 0.25 };
            using (DrawingContext dc = bg.RenderOpen())
            {
                dc.DrawImage(new DrawingImage(imageDrawing), rect);
            }
            newpage.Children.Add(bg);

            ContainerVisual pageContent = new ContainerVisual();
            pageContent.Children.Add(page.Visual);
            // Scaling by 0.95 and offsetting by 2.5 percent of the content box on each axis leaves
            // equal 2.5 percent gaps on both sides when the content box starts at the origin.
            pageContent.Transform = new MatrixTransform(0.95, 0, 0, 0.95, 0.025 * page.ContentBox.Width, 0.025 * page.ContentBox.Height);

            // Children draw in the order they are added, so the faded logo stays behind the
            // content and the footer is drawn on top.
            newpage.Children.Add(pageContent);
            newpage.Children.Add(footer);

            // The whole composed page is shifted by the margin. The returned bleed and content
            // boxes are moved by the same amount through Move, while the page size is the full
            // size.
            newpage.Transform = new TranslateTransform(m_Margin.Width, m_Margin.Height);

            return new DocumentPage(newpage, m_PageSize, Move(page.BleedBox), Move(page.ContentBox));


        }

        public override bool IsPageCountValid => m_Paginator.IsPageCountValid;

        public override int PageCount => m_Paginator.PageCount;

        /// <summary>
        /// The setter passes the value straight to the inner paginator, so unlike the constructor
        /// it does not subtract the margins.
        /// </summary>
        public override Size PageSize
        {
            get
            {
                return m_Paginator.PageSize;
            }
            set
            {
                m_Paginator.PageSize = value;
            }
        }
        public override IDocumentPaginatorSource Source => m_Paginator.Source;
    }
}
