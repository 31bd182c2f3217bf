using System.Drawing;
using System.Windows.Forms;

namespace Galrador {
  /// <summary>
  /// A flat button that shows only an image.
  /// </summary>
  public class ImageButton : Button {
    public ImageButton(Image image) {
      Image = image;
      FlatStyle = FlatStyle.Flat;
      FlatAppearance.BorderSize = 0;
    }
  }
}
