using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Galrador {
  /// <summary>
  /// A file chooser sized for the phone screen. It lists the folders and the files matching Filter
  /// in one folder; a tap on a folder opens it and a tap on a file copies its name into the name
  /// box. The name may be one that does not exist yet, so the dialog also picks where a new file
  /// goes.
  /// </summary>
  public class OpenFileDialog : Form {

    private ListBox lstFiles = new ListBox();
    private TextBox txtFileName = new TextBox();
    private MenuItem itmCancel = new MenuItem();
    private MenuItem itmOK = new MenuItem();
    // Full path of each list entry, in list order; folders first, then files.
    private List<string> entries = new List<string>();
    private int folderCount;
    private string currentDirectory;

    /// <summary>
    /// A glob such as "*.lce" for the files listed. Folders are always listed.
    /// </summary>
    public string Filter { get; set; }

    /// <summary>
    /// The full path of the chosen file, set when the dialog closes with OK.
    /// </summary>
    public string SelectedFile { get; private set; }

    public OpenFileDialog(string initialDirectory, string fileName) {
      Filter = "*.*";
      ClientSize = new Size(240, 268);
      MinimizeBox = false;

      itmCancel.Text = "Cancel";
      itmOK.Text = "OK";
      Menu = new MainMenu();
      Menu.MenuItems.Add(itmCancel);
      Menu.MenuItems.Add(itmOK);

      lstFiles.Dock = DockStyle.Fill;
      txtFileName.Dock = DockStyle.Bottom;
      txtFileName.Text = fileName;
      Controls.Add(lstFiles);
      Controls.Add(txtFileName);

      lstFiles.Click += (s, e) => {
        int index = lstFiles.SelectedIndex;
        if (index < 0) {
          return;
        }

        if (index < folderCount) {
          ShowDirectory(entries[index]);
        } else {
          txtFileName.Text = Path.GetFileName(entries[index]);
        }
      };

      itmCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; };

      itmOK.Click += (s, e) => {
        // An empty name keeps the dialog open.
        if (txtFileName.Text.Trim().Length == 0) {
          txtFileName.Focus();
          return;
        }

        SelectedFile = Path.Combine(currentDirectory, txtFileName.Text.Trim());
        DialogResult = DialogResult.OK;
      };

      ShowDirectory(initialDirectory);
    }

    /// <summary>
    /// Lists the given folder: its parent (".."), its subfolders in brackets, then its files that
    /// match Filter.
    /// </summary>
    public void ShowDirectory(string directory) {
      currentDirectory = Path.GetFullPath(directory);
      Text = currentDirectory;
      entries.Clear();
      lstFiles.Items.Clear();

      DirectoryInfo parent = Directory.GetParent(currentDirectory);
      if (parent != null) {
        entries.Add(parent.FullName);
        lstFiles.Items.Add("..");
      }

      try {
        string[] folders = Directory.GetDirectories(currentDirectory);
        Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
        foreach (string folder in folders) {
          entries.Add(folder);
          lstFiles.Items.Add("[" + Path.GetFileName(folder) + "]");
        }
        folderCount = entries.Count;

        string[] files = Directory.GetFiles(currentDirectory, Filter);
        Array.Sort(files, StringComparer.OrdinalIgnoreCase);
        foreach (string file in files) {
          entries.Add(file);
          lstFiles.Items.Add(Path.GetFileName(file));
        }
      } catch (Exception) {
        // A folder that cannot be read is shown empty; ".." still leads out of it.
        folderCount = entries.Count;
      }
    }
  }
}
