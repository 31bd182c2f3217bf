using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PrideZa
{
    /// <summary>
    /// Paginates a document onto pages of a given size, its content inset by the margin on every
    /// side.
    /// </summary>
    public class DocumentPaginatorWrapper : DocumentPaginator
    {
        private readonly DocumentPaginator _paginator;
        private Size _pageSize;
        private readonly Size _margin;

        public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Size margin)
        {
            _paginator = paginator;
            _margin = margin;
            PageSize = pageSize;
        }

        private Rect Move(Rect rect)
        {
            return rect.IsEmpty ? rect : new Rect(rect.Left + _margin.Width, rect.Top + _margin.Height, rect.Width, rect.Height);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage page = _paginator.GetPage(pageNumber);

            var newPage = new ContainerVisual();
            newPage.Children.Add(page.Visual);
            newPage.Transform = new TranslateTransform(_margin.Width, _margin.Height);

            return new DocumentPage(newPage, _pageSize, Move(page.BleedBox), Move(page.ContentBox));
        }

        public override bool IsPageCountValid
        {
            get { return _paginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return _paginator.PageCount; }
        }

        /// <summary>
        /// The full page size; the wrapped paginator lays out on it less the margins.
        /// </summary>
        public override Size PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                _paginator.PageSize = new Size(value.Width - _margin.Width * 2, value.Height - _margin.Height * 2);
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return _paginator.Source; }
        }
    }
}
