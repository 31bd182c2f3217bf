/*
 * Exercises adding, showing, editing and deleting accounts in the phone app against a fresh
 * unencrypted XML vault. Each test instance builds its own temp folder holding one group and two
 * account types: "Web" with Login, Password and Site, and "Book" with Name and Number. The main
 * form is opened on that group, and its private handlers are invoked by reflection. Results are
 * checked both in DalConfigurationManager.Provider, which is static and shared by the whole
 * collection, and in the main form's list rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Galrador;
using PrideZa.Core;
using PrideZa.DAL;
using PrideZa.Mobile;
using Xunit;
using static PrideZa.Tests.MobileTests;

namespace PrideZa.Tests
{
    // The phone app's account handling, driven through FrmMain's own handlers; the modal dialogs they
    // open are answered in turn by MobileTests.Drive.
    [Collection("DalConfigurationManager")]
    public class MobileAccountTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and vault
        /// file.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "macc-" + Guid.NewGuid().ToString("N"));
        private readonly IGroup _group = new GroupBase { Name = "Mail" };
        private readonly TemplateBase _web = new TemplateBase { Name = "Web", ShowNotes = true };
        private readonly TemplateBase _book = new TemplateBase { Name = "Book" };
        /// <summary>
        /// Set by MainInGroup so that Dispose can close the form even when a test fails part way.
        /// </summary>
        private FrmMain _main;

        public MobileAccountTests()
        {
            Directory.CreateDirectory(_dir);
            // The provider is made global before CreateDatabase because the forms and the helpers
            // below all read it through DalConfigurationManager.Provider.
            IDbProvider db = DalConfigurationManager.GetProvider(Path.Combine(_dir, "vault.xml"), Constants.DatabaseType.XML, EncryptionProviders.None, null);
            DalConfigurationManager.Provider = db;
            db.CreateDatabase();
            // The fields are added before AddTemplates so that they are stored with the types, and
            // SortIndex fixes their order in the editor.
            _web.Fields.Add(new FieldBase { Name = "Login", SortIndex = 0 });
            _web.Fields.Add(new FieldBase { Name = "Password", SortIndex = 1, Meta = FieldMetaData.Password });
            _web.Fields.Add(new FieldBase { Name = "Site", SortIndex = 2 });
            _book.Fields.Add(new FieldBase { Name = "Name", SortIndex = 0 });
            _book.Fields.Add(new FieldBase { Name = "Number", SortIndex = 1 });
            // The group's ID becomes the ParentID of every stored account and the group that
            // MainInGroup shows.
            db.AddGroups(new[] { _group }, null);
            db.AddTemplates(new ITemplate[] { _web, _book }, null);
        }

        public void Dispose()
        {
            if (_main != null)
                _main.Dispose();
            // Clearing the static provider keeps the next test in the collection from seeing this
            // vault.
            DalConfigurationManager.Provider = null;
            // Only an IOException is ignored, so a folder still in use does not fail an otherwise
            // passing test.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Fact]
        public void AddAccountInGroup()
        {
            FrmMain main = MainInGroup();
            // Takes the first icon whose image index is above 1, so the row check at the end
            // compares against that index.
            string icon = WinMobileUtils.IconMap.First(kv => kv.Value > 1).Key;

            // Dialogs in order: the account form first, then the error box raised by saving it
            // without a name.
            Drive(() => Call(main, "itmAddAccount_Click", null, EventArgs.Empty),
                f =>
                {
                    // Choosing Web rebuilds textBoxMap with one box for each of the type's fields.
                    Get<ComboBox>(f, "ddType").SelectedValue = _web.ID;
                    var boxes = Get<Dictionary<string, TextBox>>(f, "textBoxMap");
                    // The keys are sorted so that the check does not depend on dictionary order.
                    Assert.Equal(new[] { "Login", "Password", "Site" }, boxes.Keys.OrderBy(k => k));
                    boxes["Login"].Text = "me";
                    Get<TextBox>(f, "txtNotes").Text = "note";
                    // The icon list is on the second tab.
                    Get<TabControl>(f, "tbcAccount").SelectedIndex = 1;
                    Get<ListView>(f, "lstIcons").Items.Cast<ListViewItem>().First(i => (string)i.Tag == icon).Selected = true;
                    // With no name yet, Save is refused: the error box is answered by the second
                    // step and the form stays open.
                    Get<MenuItem>(f, "itmSave").PerformClick();
                    Assert.True(f.Visible);
                    Get<TextBox>(f, "txtName").Text = "Webmail";
                    // Closed from the title bar, it stores what it shows, as Save does.
                    f.Close();
                },
                Reply(DialogResult.OK, "Error"));

            // Single also proves that the refused Save stored nothing, so only the close stored
            // the account.
            IAccount saved = DalConfigurationManager.Provider.GetItemsByParent(_group.ID).Value.Single();
            Assert.Equal("Webmail", saved.Name);
            Assert.Equal("me", saved.Fields.Single(x => x.Name == "Login").Value);
            Assert.Equal("note", saved.Notes);
            Assert.Equal(icon, saved.Icon);
            ListViewItem row = Get<ListView>(main, "lstAccounts").Items.Cast<ListViewItem>().Single(i => i.Text == "Webmail");
            // The new row takes its image index from IconMap for the chosen icon.
            Assert.Equal(WinMobileUtils.IconMap[icon], row.ImageIndex);
        }

        [Fact]
        public void ShowAccountMasksPeeksAndDials()
        {
            // Three kinds of row: a plain value, a hidden password and a phone number.
            IAccount account = Store("Bank", new FieldBase { Name = "Login", Value = "me" },
                new FieldBase { Name = "Password", Value = "s3cret", Meta = FieldMetaData.Password },
                new FieldBase { Name = "Hotline", Value = "0123456", Meta = FieldMetaData.Phone });
            string dialled = null;

            // Dialogs in order: the account view, the box opened by peek, and the editor opened by
            // Edit. Dialling opens no dialog.
            Drive(() => Call(MainInGroup(), "ShowAccount", account),
                f =>
                {
                    // Values are shown in labels, and the password appears only as six asterisks.
                    List<Label> labels = f.Controls.OfType<Label>().ToList();
                    Assert.Contains(labels, l => l.Text == "me");
                    Assert.Contains(labels, l => l.Text == "******");
                    Assert.DoesNotContain(labels, l => l.Text == "s3cret");
                    // One button a row: peek beside the hidden value, call beside the phone number.
                    List<ImageButton> buttons = f.Controls.OfType<ImageButton>().OrderBy(b => b.Top).ToList();
                    // The buttons are sorted by Top, so the first sits on the password row and the
                    // second on the phone row.
                    Assert.Equal(labels.Single(l => l.Text == "******").Top, buttons[0].Top);
                    Assert.Equal(labels.Single(l => l.Text == "0123456").Top, buttons[1].Top);
                    buttons[0].PerformClick();
                    // The dial writes to descriptor 1 rather than to Console, so it is captured at
                    // the descriptor level.
                    dialled = CaptureStdout(() => buttons[1].PerformClick());
                    Get<MenuItem>(f, "itmEdit").PerformClick();
                    f.Close();
                },
                box =>
                {
                    Assert.Equal("Password", box.Text);
                    // The box keeps its text in a private field, so every private field is scanned
                    // for the plain password.
                    Assert.Contains(box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance), fi => fi.GetValue(box) as string == "s3cret");
                    box.DialogResult = DialogResult.OK;
                },
                editor =>
                {
                    Get<TextBox>(editor, "txtName").Text = "Savings";
                    Get<MenuItem>(editor, "itmSave").PerformClick();
                });

            // Trim drops the line end written after the number.
            Assert.Equal("0123456", dialled.Trim());
            // The list shows the edit however the view was closed.
            Assert.Equal(new[] { "Savings" }, Rows(_main));
        }

        [Fact]
        public void EditAccountFields()
        {
            string icon = WinMobileUtils.IconMap.First(kv => kv.Value > 1).Key;
            IAccount account = Store("Webmail", new FieldBase { Name = "Login", Value = "me" });
            // The icon is written back with EditAccount so that the editor has a stored icon to
            // preselect.
            account.Icon = icon;
            DalConfigurationManager.Provider.EditAccount(account);
            FrmMain main = MainInGroup();
            // itmEdit_Click edits the selected row.
            Select(main, "Webmail");

            // Dialogs in order: the editor, the name prompt for the new field, the rename prompt,
            // and the error box from a duplicate name.
            Drive(() => Call(main, "itmEdit_Click", null, EventArgs.Empty),
                f =>
                {
                    Get<TabControl>(f, "tbcAccount").SelectedIndex = 1;
                    Assert.Equal(icon, Get<ListView>(f, "lstIcons").SelectedItems[0].Tag);
                    // Switching to Book drops the Web boxes, so Login is gone from textBoxMap.
                    Get<ComboBox>(f, "ddType").SelectedValue = _book.ID;
                    Assert.Equal(new[] { "Name", "Number" }, Get<Dictionary<string, TextBox>>(f, "textBoxMap").Keys.OrderBy(k => k));
                    // The new field's name prompt is answered with "Extra" by the second step.
                    Get<MenuItem>(f, "itmAddField").PerformClick();
                    // Renaming Number opens the third step's prompt. "Extra" is refused there with
                    // the error box, and "Mobile" is then accepted.
                    Choose(f, "Number", 4);
                    Choose(f, "Name", 5);
                    // The renamed field is now found as "Mobile". Deleting Name (item 5) opened no
                    // dialog.
                    Choose(f, "Mobile", 0);
                    // A phone field's label shows its whole name.
                    Assert.Contains(Get<TabControl>(f, "tbcAccount").TabPages[0].Controls.OfType<Label>(), l => l.Text == "Mobile");
                    Choose(f, "Extra", 1);
                    // Hidden and URL are set one after the other and are both kept, as the Meta
                    // check below shows.
                    Choose(f, "Extra", 2);
                    Get<Dictionary<string, TextBox>>(f, "textBoxMap")["Mobile"].Text = "555";
                    Get<MenuItem>(f, "itmSave").PerformClick();
                },
                NameField("Extra"),
                rename =>
                {
                    NameField("Extra")(rename);
                    Assert.True(rename.Visible);
                    NameField("Mobile")(rename);
                },
                Reply(DialogResult.OK, "Error"));

            IAccount saved = DalConfigurationManager.Provider.GetAccountByID(account.ID);
            Assert.Equal(_book.ID, saved.Template.ID);
            // Only the added field and the renamed one remain: Name was deleted, and Login left
            // with the switch to Book.
            Assert.Equal(new[] { "Extra", "Mobile" }, saved.Fields.Select(x => x.Name).OrderBy(n => n));
            Assert.Equal(FieldMetaData.Password | FieldMetaData.Url, saved.Fields.Single(x => x.Name == "Extra").Meta);
            IField mobile = saved.Fields.Single(x => x.Name == "Mobile");
            Assert.Equal(FieldMetaData.Phone, mobile.Meta);
            Assert.Equal("555", mobile.Value);
        }

        [Fact]
        public void DeleteAccountAfterConfirmation()
        {
            IAccount account = Store("Old");
            FrmMain main = MainInGroup();

            Select(main, "Old");
            // Answering No to the confirmation must leave the account stored.
            Drive(() => Call(main, "itmDelete_Click", null, EventArgs.Empty), Reply(DialogResult.No, null));
            Assert.NotNull(DalConfigurationManager.Provider.GetAccountByID(account.ID));

            // A failed write is shown, as for add and edit, and the account stays.
            IDbProvider db = DalConfigurationManager.Provider;
            // Unwritable opens the same file, so the account is there but deleting it throws.
            DalConfigurationManager.Provider = new Unwritable(db.FileName);
            Select(main, "Old");
            // Yes confirms, then the ErrorSaving box reports the thrown IOException.
            Drive(() => Call(main, "itmDelete_Click", null, EventArgs.Empty), Reply(DialogResult.Yes, null), Reply(DialogResult.OK, "ErrorSaving"));
            Assert.Contains("Old", Rows(main));
            // The working provider is put back so that the last delete can succeed.
            DalConfigurationManager.Provider = db;

            // The row is selected again before the next delete.
            Select(main, "Old");
            Drive(() => Call(main, "itmDelete_Click", null, EventArgs.Empty), Reply(DialogResult.Yes, null));
            Assert.Null(DalConfigurationManager.Provider.GetAccountByID(account.ID));
            Assert.DoesNotContain("Old", Rows(main));
        }

        [Fact]
        public void EditAccountOfUnstoredTypeKeepsItsType()
        {
            IAccount account = Store("Saved", new FieldBase { Name = "Login", Value = "me" });
            // This type was never stored, so the only place it exists is the account itself.
            account.Template = new TemplateBase { Name = "Gone" };
            DalConfigurationManager.Provider.EditAccount(account);
            FrmMain main = MainInGroup();
            Select(main, "Saved");

            Drive(() => Call(main, "itmEdit_Click", null, EventArgs.Empty),
                f =>
                {
                    // Away to a stored type and back to the one derived from the account.
                    Get<ComboBox>(f, "ddType").SelectedValue = _book.ID;
                    // Selecting by the account's own type ID works only if the combo also lists
                    // that unstored type.
                    Get<ComboBox>(f, "ddType").SelectedValue = account.Template.ID;
                    Get<MenuItem>(f, "itmSave").PerformClick();
                });

            IAccount saved = DalConfigurationManager.Provider.GetAccountByID(account.ID);
            Assert.Equal(account.Template.ID, saved.Template.ID);
            // The Login value survives the switch away and back.
            Assert.Equal("me", saved.Fields.Single().Value);
        }

        // Deleting fails to write, as on a full disk.
        private class Unwritable : XmlProvider, IDbProvider
        {
            public Unwritable(string file) : base(file, new NullEncryptionService()) { }

            public new void DeleteAccount(string accountId)
            {
                throw new IOException("Disk full");
            }
        }

        /// <summary>
        /// Stores an account in the test group with the Web type, empty notes and the given fields.
        /// It returns that same instance, whose ID the tests then look up.
        /// </summary>
        private IAccount Store(string name, params IField[] fields)
        {
            var account = new AccountBase { Name = name, ParentID = _group.ID, Template = _web, Notes = "", Fields = fields.ToList() };
            DalConfigurationManager.Provider.AddAccounts(new[] { account }, null);
            return account;
        }

        /// <summary>
        /// The form is kept in _main for Dispose. ShowGroup then fills lstAccounts with the group's
        /// contents.
        /// </summary>
        private FrmMain MainInGroup()
        {
            _main = new FrmMain();
            _main.Show();
            Call(_main, "ShowGroup", _group.ID, false);
            return _main;
        }

        // Picks entry `item` of the context button beside field `field` (0 phone, 1 hidden, 2 URL,
        // 4 rename, 5 delete).
        private static void Choose(Form editor, string field, int item)
        {
            // Single requires exactly one context button on the first tab whose Tag is the field
            // with that name.
            ContextButton button = Get<TabControl>(editor, "tbcAccount").TabPages[0].Controls.OfType<ContextButton>().Single(b => ((IField)b.Tag).Name == field);
            // The button's menu is private, so it is read by reflection and its item is clicked
            // directly.
            Get<ContextMenu>(button, "menu").MenuItems[item].PerformClick();
        }

        /// <summary>
        /// Answers a name prompt by filling its only TextBox and clicking its second menu item.
        /// </summary>
        private static Action<Form> NameField(string name)
        {
            return f =>
            {
                f.Controls.OfType<TextBox>().Single().Text = name;
                f.Menu.MenuItems[1].PerformClick();
            };
        }

        /// <summary>
        /// POSIX dup and dup2 from libc, so this capture works only where libc can be loaded.
        /// </summary>
        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        // The phone stand-in, beside the assembly, writes the dialled number to the process's
        // standard output.
        private string CaptureStdout(Action act)
        {
            string file = Path.Combine(_dir, "stdout.txt");
            // A copy of descriptor 1 is kept so that the real standard output can be restored
            // afterwards.
            int saved = dup(1);
            using (var fs = new FileStream(file, FileMode.Create))
            {
                // On Unix the handle of a SafeFileHandle is the file descriptor, so dup2 points
                // descriptor 1 at the capture file.
                dup2((int)fs.SafeFileHandle.DangerousGetHandle(), 1);
                try { act(); }
                finally { dup2(saved, 1); }
            }
            // The file is read only after the stream is disposed and standard output is restored.
            return File.ReadAllText(file);
        }
    }
}
