/*
 * Static helpers for the WPF layer. They move a master password between SecureString and plain
 * string form, write a connection descriptor for the active database to a UTF-8 text file, and
 * load icon images with a size-specific lookup and fallbacks. They also build printable
 * FlowDocument content for an account or a group. The two document builders share the same
 * three-column heading layout, followed by a rule, and then append either a field table with notes
 * or a templated group view. None of the methods keep state between calls.
 */
namespace PrideZa {
    using PrideZa.Core;
    using PrideZa.DAL;
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// BLL class containing static methods for use throughout The WPF application.
    /// </summary>
    public class PrideZaWPFBLL {
        /// <summary>
        /// Decodes the specified SecureString, decrypting it from unmanaged memory space to a managed string.
        /// </summary>
        /// <param name="pass">A SecureString (probably a user's master password).</param>
        /// <returns>The plain text version of the SecureString.</returns>
        public static string SecureStringToString(SecureString pass) {
            if (pass == null) {
                throw new ArgumentNullException("pass");
            }

            // Starting at IntPtr.Zero means the finally block always has a defined value to pass,
            // even if the marshalling call throws before assigning a pointer.
            IntPtr rawPass = IntPtr.Zero;
            try {
                // The SecureString is copied into unmanaged memory as UTF-16, and PtrToStringUni
                // then copies that buffer into a new managed string, which is what the caller
                // receives.
                rawPass = Marshal.SecureStringToGlobalAllocUnicode(pass);
                return Marshal.PtrToStringUni(rawPass);
            } finally {
                // The unmanaged copy is zeroed before it is freed, so the plaintext does not stay
                // in native memory. The returned managed string is not affected by this.
                Marshal.ZeroFreeGlobalAllocUnicode(rawPass);
            }
        }

        /// <summary>
        /// Encodes an unencrypted string as a SecureString.
        /// </summary>
        /// <param name="password">A plain text string (a user's master password).</param>
        /// <returns>A SecureString containing the specified data.</returns>
        public static SecureString StringToSecureString(String password) {
            if (password == null) {
                throw new ArgumentNullException("password");
            }

            // Needs the project to be compiled with unsafe code enabled, because the pointer-based
            // SecureString constructor is used here.
            unsafe {
                // The fixed statement pins the string so the garbage collector cannot move it
                // while its characters are copied through the pointer. An empty string gives a
                // SecureString of length 0.
                fixed(char* passwordChars = password) {
                    return new SecureString(passwordChars, password.Length);
                }
            }
        }

        /// <summary>
        /// Outputs a key file containing information about the active database (including credentials)
        /// to the specified file path.
        /// </summary>
        /// <param name="provider">An IDbProvider containing the necessary information.</param>
        /// <param name="path">The target file to output to.</param>
        public static void SaveDescriptor(IDbProvider provider, String path) {
            // The descriptor lines are built separately, so the same content can be produced
            // without touching the file system.
            String[] arguments = GenerateDescriptor(provider);
            // Any existing file at the path is overwritten.
            File.WriteAllLines(path, arguments, Encoding.UTF8);
        }

        /// <summary>
        /// Generates the lines of a key file containing information about the active database (including credentials).
        /// </summary>
        /// <param name="provider">An IDbProvider containing the necessary information.</param>
        /// <returns>The lines of the key file.</returns>
        public static String[] GenerateDescriptor(IDbProvider provider) {
            // Only the enum names of the database type and encryption type are written; they are
            // converted with ToString.
            String dbMode = provider.DatabaseType.ToString();
            String encString = provider.Encryption.EncryptionType.ToString();
            String encKey = provider.Encryption.EncryptionKey;

            String[] dbArguments = null;
            // The provider's runtime type decides which connection arguments appear. A file-based
            // database contributes one -db= line holding its file name.
            if (provider is FileBasedDatabase) {
                dbArguments = new String[] {
                    String.Format("-db={0}", ((FileBasedDatabase)provider).FileName)
                };
            } else if (provider is NetworkDatabase) {
                // A network database contributes six arguments: host, port, user, password,
                // database name and table prefix. Each is written as given in its credentials.
                dbArguments = new String[] {
                    String.Format("-dbhost={0}", ((NetworkDatabase)provider).Credentials.Hostname),
                    String.Format("-dbport={0}", ((NetworkDatabase)provider).Credentials.Port),
                    String.Format("-dbuser={0}", ((NetworkDatabase)provider).Credentials.Username),
                    String.Format("-dbpass={0}", ((NetworkDatabase)provider).Credentials.Password),
                    String.Format("-dbdatabase={0}", ((NetworkDatabase)provider).Credentials.DatabaseName),
                    String.Format("-dbprefix={0}", ((NetworkDatabase)provider).Credentials.TablePrefix)
                };
            } else {
                // Any other provider type gets no database arguments. Joining an empty array gives
                // an empty string, so the descriptor then contains a blank second line.
                dbArguments = new String[0];
            }

            // The result always has four entries. The second entry holds all database arguments
            // joined by "\n", so for a network database it becomes six physical lines once written
            // to disk. The header line comes first and the mode and encryption lines come last.
            return new String[] {
                "prideza db",
                String.Join("\n", dbArguments),
                String.Format("-mode={0}", dbMode),
                String.Format("-encryption={0}", encString)
            };
        }

        /// <summary>
        /// Produces a correctly-sized <c>BitmapImage</c> from the filename; returns the default icon if the request
        /// <c>filename</c> does not exist.
        /// </summary>
        /// <param name="filename">The (case sensitive) filename of the image to find.</param>
        /// <param name="requiredSize">The requested file size of the <c>BitmapImage</c>.</param>
        /// <returns>A <c>BitmapImage</c> satisfying the specified constraints.</returns>
        public static BitmapImage GetSizedImage(String filename, String requiredSize) {
            String appPath = Utils.GetApplicationPath();

            // Lookup order for filename "bank" and requiredSize "32": first Icons/bank_32.png
            // under the application path, then Icons/bank.png, and finally the packed resource
            // default_32.png.
            String iconPath = Path.Combine(appPath, String.Format(
                "Icons{0}{1}_{2}.png", Path.DirectorySeparatorChar, filename, requiredSize));
            if (!File.Exists(iconPath)) {
                iconPath = Path.Combine(appPath,
                    String.Format("Icons{0}{1}.png", Path.DirectorySeparatorChar, filename));
                if (!File.Exists(iconPath)) {
                    // The fallback is a pack URI into the application's embedded resources, so it
                    // does not depend on any file being present on disk.
                    iconPath = String.Format("pack://application:,,,/Resources/Images/default_{0}.png", requiredSize);
                }
            }

            BitmapImage img = new BitmapImage();
            // UriSource and CacheOption only take effect when set between BeginInit and EndInit.
            img.BeginInit();
            // OnLoad reads the whole image when EndInit runs and releases the source, so icon
            // files on disk are not held open by the returned image.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.UriSource = new Uri(iconPath);
            img.EndInit();
            return img;
        }

        /// <summary>
        /// Compiles a set of display blocks describing the account into a FlowDocument.
        /// </summary>
        /// <param name="document">The FlowDocument in question.</param>
        /// <param name="account">The Account to be added.</param>
        public static void AddAccountToDocument(FlowDocument document, Account account) {
            // Same heading layout as in AddGroupToDocument. The grid has three auto-height rows
            // and three columns: auto, star, auto. The star column lets the title take all the
            // width the icon and the right-hand text do not use.
            var converter = new Converters.IconConverter();
            Grid heading = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch };
            heading.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            heading.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            heading.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            heading.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            heading.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            heading.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });

            // The converter receives 64 as its parameter, but the image is displayed at 32 by 32.
            // If the converter's result is not an ImageSource, the Source is left null.
            Image icon = new Image() {
                Source = converter.Convert(account.Icon, typeof(ImageSource), 64, null) as ImageSource,
                Margin = new Thickness(1, 1, 6, 1),
                Width = 32,
                Height = 32,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            // The icon and the title both span all three rows, so they stay vertically centred
            // beside the two small right-aligned lines in column 2. Row 2 has no content of its
            // own.
            Grid.SetRowSpan(icon, 3);
            heading.Children.Add(icon);

            TextBlock title = new TextBlock() {
                FontSize = 24,
                Text = account.Name,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 1);
            Grid.SetRowSpan(title, 3);
            heading.Children.Add(title);

            TextBlock signature = new TextBlock(new Run("PrideZa by Alex Sample")) {
                FontSize = 6,
                TextAlignment = TextAlignment.Right
            };
            Grid.SetRow(signature, 0);
            Grid.SetColumn(signature, 2);
            heading.Children.Add(signature);

            TextBlock url = new TextBlock(new Run("http://www.vault-maker.example")) {
                FontSize = 6,
                TextAlignment = TextAlignment.Right
            };
            Grid.SetRow(url, 1);
            Grid.SetColumn(url, 2);
            heading.Children.Add(url);
            document.Blocks.Add(new BlockUIContainer(heading));

            // A Line with X1 = 1 and Stretch.Fill is scaled to the width it is given, which draws
            // a horizontal rule under the heading.
            BlockUIContainer line = new BlockUIContainer(
                new System.Windows.Shapes.Line() {
                    X1 = 1,
                    Stroke = Brushes.DarkBlue,
                    Stretch = Stretch.Fill
                }
            );
            document.Blocks.Add(line);

            Table accountTable = new Table();
            document.Blocks.Add(accountTable);

            // Star widths of 2 and 3 split the table width 40:60; for example, 500 units of width
            // give 200 for names and 300 for values.
            accountTable.Columns.Add(new TableColumn() { Width = new GridLength(2, GridUnitType.Star) });
            accountTable.Columns.Add(new TableColumn() { Width = new GridLength(3, GridUnitType.Star) });
            TableRowGroup trg = new TableRowGroup();
            accountTable.RowGroups.Add(trg);

            TableRow row;
            TableCell cell;
            // Each field becomes one row, with its bold right-aligned name beside its value. An
            // account with no fields gives a table with no rows.
            foreach (IField field in account.Fields) {
                row = new TableRow();
                cell = new TableCell(
                    new Paragraph(new Run(field.Name)) {
                        FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Right
                    }
                );
                row.Cells.Add(cell);
                cell = new TableCell(new Paragraph(new Run(field.Value)));
                row.Cells.Add(cell);
                trg.Rows.Add(row);
            }

            // The blocks are appended in this order: heading, rule, table, then notes. The notes
            // paragraph always comes last.
            document.Blocks.Add(new Paragraph(new Run(account.Notes)));
        }

        /// <summary>
        /// Compiles a set of display blocks describing the supplied <c>IGroup</c> and adds them to the <c>FlowDocument
        /// </c> specified.
        /// </summary>
        /// <param name="document">The document to add the group to.</param>
        /// <param name="group">The group to add.</param>
        public static void AddGroupToDocument(FlowDocument document, IGroup group) {
            var converter = new Converters.IconConverter();
            Grid heading = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch };
            heading.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            heading.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            heading.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            heading.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            heading.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            heading.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });

            Image icon = new Image() {
                Source = converter.Convert(group.Icon, typeof(ImageSource), 64, null) as ImageSource,
                Margin = new Thickness(1, 1, 6, 1),
                Width = 32,
                Height = 32,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            Grid.SetRowSpan(icon, 3);
            heading.Children.Add(icon);

            TextBlock title = new TextBlock() {
                FontSize = 24,
                Text = group.Name,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 1);
            Grid.SetRowSpan(title, 3);
            heading.Children.Add(title);

            TextBlock signature = new TextBlock(new Run("PrideZa by Alex Sample")) {
                FontSize = 6,
                TextAlignment = TextAlignment.Right
            };
            Grid.SetRow(signature, 0);
            Grid.SetColumn(signature, 2);
            heading.Children.Add(signature);

            TextBlock url = new TextBlock(new Run("http://www.vault-maker.example")) {
                FontSize = 6,
                TextAlignment = TextAlignment.Right
            };
            Grid.SetRow(url, 1);
            Grid.SetColumn(url, 2);
            heading.Children.Add(url);
            document.Blocks.Add(new BlockUIContainer(heading));

            BlockUIContainer line = new BlockUIContainer(
                new System.Windows.Shapes.Line() { X1 = 1,
                    Stroke = Brushes.DarkBlue,
                    Stretch = Stretch.Fill
                }
            );
            document.Blocks.Add(line);

            // The ContentControl wraps the group so the shared resource template decides how its
            // tiles are laid out inside the document.
            ContentControl container = new ContentControl() { HorizontalAlignment = HorizontalAlignment.Stretch };
            // Requires a running WPF Application whose resources contain the key
            // "GroupTilesTemplate". If the entry is missing or is not a DataTemplate, the "as"
            // cast sets ContentTemplate to null.
            container.ContentTemplate = Application.Current.Resources["GroupTilesTemplate"] as DataTemplate;
            container.Content = group;

            document.Blocks.Add(new BlockUIContainer(container));
        }
    }
}
