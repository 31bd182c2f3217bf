using System;
using System.Drawing;
using System.Windows.Forms;
using PrideZa.Core;

namespace Galrador {
  /// <summary>
  /// Tells which menu entry of a <see cref="ContextButton"/> was chosen; exactly one flag is true.
  /// </summary>
  public class ContextItemEventArgs : EventArgs {
    public bool PhoneNumber { get; set; }
    public bool ObfuscateField { get; set; }
    public bool IsUrl { get; set; }
    public bool RenameField { get; set; }
    public bool DeleteField { get; set; }
  }

  /// <summary>
  /// A small button beside a field whose menu toggles the field's phone, hidden and URL flags and
  /// offers Rename and Delete.
  /// </summary>
  public class ContextButton : Button {
    public delegate void ContextItemDelegate(ContextItemEventArgs e);

    public event ContextItemDelegate ContextItemChecked;

    private ContextMenu menu = new ContextMenu();

    public ContextButton(FieldMetaData meta) {
      // The button shows the flag it was made for; plain fields show an ellipsis.
      Font = new Font(FontFamily.GenericSansSerif, 8F);
      Text = meta == FieldMetaData.Password ? "*" : meta == FieldMetaData.Phone ? "#" : meta == FieldMetaData.Url ? "@" : "...";

      MenuItem itmPhone = AddItem("Phone number", new ContextItemEventArgs { PhoneNumber = true });
      MenuItem itmHidden = AddItem("Hidden", new ContextItemEventArgs { ObfuscateField = true });
      MenuItem itmUrl = AddItem("URL", new ContextItemEventArgs { IsUrl = true });
      menu.MenuItems.Add("-");
      AddItem("Rename", new ContextItemEventArgs { RenameField = true });
      AddItem("Delete", new ContextItemEventArgs { DeleteField = true });

      // The toggles are checked from the field in Tag when there is one, else from the meta given.
      menu.Popup += (s, e) => {
        FieldMetaData current = Tag is IField ? ((IField)Tag).Meta : meta;
        itmPhone.Checked = FieldBase.GetMetaState(current, FieldMetaData.Phone);
        itmHidden.Checked = FieldBase.GetMetaState(current, FieldMetaData.Password);
        itmUrl.Checked = FieldBase.GetMetaState(current, FieldMetaData.Url);
      };

      Click += (s, e) => menu.Show(this, new Point(0, Height));
    }

    private MenuItem AddItem(string text, ContextItemEventArgs args) {
      MenuItem item = new MenuItem(text);
      item.Click += (s, e) => {
        if (ContextItemChecked != null)
          ContextItemChecked(args);
      };
      menu.MenuItems.Add(item);
      return item;
    }
  }
}
