using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Galrador.UI
{
    /// <summary>
    /// A button showing an image beside its content. Without content it shows the text of its
    /// command (e.g. "Refresh"), so an image-less button still has something to show.
    /// </summary>
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public ImageButton()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(System.Windows.Controls.Image.StretchProperty, Stretch.None);
            image.SetBinding(System.Windows.Controls.Image.SourceProperty,
                new Binding("Image") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ImageButton), 1) });
            panel.AppendChild(image);

            var text = new FrameworkElementFactory(typeof(ContentPresenter));
            text.SetValue(ContentPresenter.MarginProperty, new Thickness(2, 0, 2, 0));
            text.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetBinding(ContentPresenter.ContentProperty, new Binding());
            panel.AppendChild(text);

            ContentTemplate = new DataTemplate { VisualTree = panel };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            var command = Command as RoutedUICommand;
            if ((e.Property == CommandProperty || e.Property == ContentProperty) && Content == null && command != null)
            {
                Content = command.Text;
            }
        }
    }
}
