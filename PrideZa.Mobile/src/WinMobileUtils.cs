/*
 * Builds and caches an image list and a map from icon name to image position, looks up positions
 * by name, and loads icon files at a requested size. The two properties rebuild both caches
 * together when either is null. Positions 0 and 1 hold the folder images, and loaded icons follow
 * from 2. GetSizedImage stands apart and tries a size-suffixed file, then a plain file, then a
 * default resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrideZa.Mobile.Properties;
using PrideZa.Core;
using System.Drawing;
using System.Windows.Forms;

namespace PrideZa.Mobile {
  public class WinMobileUtils {

    /// <summary>
    /// Both caches are null until BuildIconMap fills them as a pair.
    /// </summary>
    private static Dictionary<string, int> _iconMap = null;
    private static ImageList _templateImages = null;
            
    public static Dictionary<string, int> IconMap {
      get {
        if (_iconMap == null || _templateImages == null) {
          BuildIconMap();
        }

        return _iconMap;
      }
    }

    public static ImageList TemplateImages {
      get {
        if (_iconMap == null || _templateImages == null) {
          BuildIconMap();
        }

        return _templateImages;
      }
    }

    public static void BuildIconMap() {
      _iconMap = new Dictionary<string, int>();
      _templateImages = new ImageList();

      _templateImages.Images.Add((Image)Resources.ResourceManager.GetObject("folder_open_16"));
      _iconMap.Add("folder_open_16", 0);

      _templateImages.Images.Add((Image)Resources.ResourceManager.GetObject("folder_closed_16"));
      _iconMap.Add("folder_closed_16", 1);

      Dictionary<string, string> icons = PrideZaBLL.GetIconNames(16);
      int index = 0;
      foreach (KeyValuePair<string, string> kvp in icons) {
        try {
          Bitmap bmp = new Bitmap(kvp.Value);
          _templateImages.Images.Add(bmp);
          // Offset by 2 past the folder images. index rises only after a successful add, so a file
          // that fails to load leaves no gap.
          _iconMap.Add(kvp.Key, index + 2);
          index++;
        } catch (Exception ex) {
          Console.WriteLine("Error loading icon: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Falls back to the default icon's position, or -1 if that is missing too.
    /// </summary>
    public static int GetImagePosition(string imageName) {
      int index = 0;
      if (!IconMap.TryGetValue(imageName, out index))
        if (!IconMap.TryGetValue(Constants.DefaultIcon, out index))
          index = -1;

      return index;
    }

    public static Image GetSizedImage(string filename, int requiredSize) {
      string appPath = Utils.GetApplicationPath();
      // Example: filename "note" and size 32 give Icons/note_32.png under the application path.
      string path = Path.Combine(appPath, string.Format("Icons{0}{1}_{2}.png", Path.DirectorySeparatorChar, filename, requiredSize));

      if (!File.Exists(path)) {
        path = Path.Combine(appPath, string.Format("Icons{0}{1}.png", Path.DirectorySeparatorChar, filename));
      }

      Image image = null;
      if (File.Exists(path)) {
        image = new Bitmap(path);
      } else {
        // ResourceManager returns null when no resource has this name.
        image = (Image)Resources.ResourceManager.GetObject("default_" + requiredSize);
      }

      return image;
    }

  }
}
