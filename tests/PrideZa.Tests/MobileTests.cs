/*
 * Exercises the phone app's start-up, unlock, browsing, groups, account types, options, about page
 * and icon map through its real forms. The forms' private fields and handlers are reached by
 * reflection through Get and Call. Drive runs an action while a WinForms timer hands each modal
 * dialog that appears, in order of appearance, to the next step. It also checks that exactly as
 * many dialogs appeared as steps were given. Tests share Settings.xml beside the program assembly
 * and the static DalConfigurationManager.Provider. The file is deleted before and after each test,
 * and Start, Restart and NewVault rebuild the configuration as program start does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrideZa.Core;
using PrideZa.DAL;
using PrideZa.Mobile;
using Xunit;

namespace PrideZa.Tests
{
    // The phone app's start, unlock, browsing, groups, account types, options and about, driven
    // through its own forms and handlers; the modal dialogs they open are answered in turn by Drive,
    // which MobileAccountTests shares.
    [Collection("DalConfigurationManager")]
    public class MobileTests : IDisposable
    {
        /// <summary>
        /// Used for every reflective lookup, so private and static members are found as well as
        /// public ones.
        /// </summary>
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// A unique folder per test instance keeps vault files from colliding.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "mob-" + Guid.NewGuid().ToString("N"));
        // Settings.xml sits beside the program's assembly.
        private readonly string _settings = Path.Combine(Path.GetDirectoryName(typeof(FrmMain).Assembly.Location), "Settings.xml");
        private FrmMain _main;

        public MobileTests()
        {
            Directory.CreateDirectory(_dir);
            // Deleting the file makes each test start as a first run. File.Delete does nothing
            // when the file is absent.
            File.Delete(_settings);
        }

        public void Dispose()
        {
            if (_main != null)
                _main.Dispose();
            File.Delete(_settings);
            DalConfigurationManager.Provider = null;
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Fact]
        public void FirstStartWizardCreatesVaultWithSamples()
        {
            // Only the path is set here. The vault file is made by the wizard.
            string vault = Path.Combine(_dir, "first.lce");
            Start(vault);
            // With settings present but no vault file yet, the configuration reports a first run.
            Assert.True(WinMobileConfigurationManager.LoadConfiguration(true).FirstRun);

            // Building FrmMain opens the wizard modally. Its two refusals are answered by the
            // message-box steps in order.
            Drive(() => _main = new FrmMain(),
                wizard =>
                {
                    Get<TextBox>(wizard, "txtPassword").Text = "pw";
                    Get<TextBox>(wizard, "txtConfirmPassword").Text = "px";
                    Click(wizard, "itmNext");
                    // Mismatched passwords keep the wizard on its first page, index 1.
                    Assert.Equal(1, Get<int>(wizard, "currentPage"));
                    Get<TextBox>(wizard, "txtConfirmPassword").Text = "pw";
                    Click(wizard, "itmNext");
                    // The location page is prefilled with the vault path from Settings.xml.
                    Assert.Equal(vault, Get<TextBox>(wizard, "txtDBLocation").Text);
                    Get<TextBox>(wizard, "txtDBLocation").Text = "";
                    Click(wizard, "itmNext");
                    // An empty location is refused, and nothing is written to the vault path
                    // meanwhile.
                    Assert.False(File.Exists(vault));
                    Get<TextBox>(wizard, "txtDBLocation").Text = vault;
                    Click(wizard, "itmNext");
                },
                Says("PasswordsDontMatch"), Says("FilenameRequired"));

            Assert.True(File.Exists(vault));
            // The sample data gives three top-level groups.
            Assert.Equal(new[] { "Accounts", "Contacts", "Misc" }, Rows(_main).OrderBy(r => r));
            Assert.Contains("<DBLocation>" + vault + "</DBLocation>", File.ReadAllText(_settings));
            // Reconfiguring from the saved file must point the provider at the new vault.
            Restart();
            Assert.Equal(vault, DalConfigurationManager.Provider.FileName);
        }

        [Fact]
        public void NextStartAsksForThePassword()
        {
            string vault = NewVault("pw");
            // After Restart the vault file exists, so the new main form asks for the password
            // instead of running the wizard.
            Restart();

            Drive(() => _main = new FrmMain(),
                prompt =>
                {
                    Get<TextBox>(prompt, "txtPassword").Text = "wrong";
                    Click(prompt, "itmOK");
                    // A wrong password keeps the prompt open after the IncorrectPassword box is
                    // answered.
                    Assert.True(prompt.Visible);
                    Get<TextBox>(prompt, "txtPassword").Text = "pw";
                    Click(prompt, "itmOK");
                },
                Says("IncorrectPassword"));

            Assert.Contains("Contacts", Rows(_main));
        }

        [Fact]
        public void BrowseOpensGroupsAndGoesBack()
        {
            FrmMain main = OpenMain();
            MenuItem back = Get<MenuItem>(main, "itmBack");
            // At the top level the back item reads Exit. Inside a group it reads Back.
            Assert.Equal(Core.I18nUtils.GetString("Strings", "Exit"), back.Text);

            Activate(main, "Accounts");
            Assert.Equal(new[] { "Bank Accounts", "Credit Cards", "First Direct Maestro" }, Rows(main).OrderBy(r => r));
            Assert.Equal(Core.I18nUtils.GetString("Strings", "Back"), back.Text);
            Activate(main, "Credit Cards");
            Assert.Equal(new[] { "MBNA MasterCard" }, Rows(main));

            back.PerformClick();
            Assert.Contains("Bank Accounts", Rows(main));
            back.PerformClick();
            Assert.Contains("Contacts", Rows(main));
            Assert.Equal(Core.I18nUtils.GetString("Strings", "Exit"), back.Text);
            // Back at the top level exits the app and disposes the main form. DrainQuit then
            // consumes the quit message this leaves queued.
            back.PerformClick();
            Assert.True(main.IsDisposed);
            DrainQuit();
        }

        [Fact]
        public void GroupsAreAddedRenamedAndDeleted()
        {
            FrmMain main = OpenMain();
            IDbProvider db = DalConfigurationManager.Provider;

            // The context menu nests under the selected row when it is a group, else under the
            // group being viewed.
            Activate(main, "Accounts");
            // First Direct Maestro is not a group, so the new group goes under Accounts. Selecting
            // Loans next makes Car its child.
            Select(main, "First Direct Maestro");
            Drive(() => Call(main, "itmCtxAddGroup_Click", null, EventArgs.Empty), Name("Loans"));
            Select(main, "Loans");
            Drive(() => Call(main, "itmCtxAddGroup_Click", null, EventArgs.Empty), Name("Car"));
            // Adding from the context menu leaves the view on Accounts.
            Assert.Contains("Loans", Rows(main));
            Assert.Equal(db.GetGroups().Single(g => g.Name == "Loans").ID, db.GetGroups().Single(g => g.Name == "Car").ParentID);
            // A null ID returns the view to the top level.
            Call(main, "ShowGroup", null, false);

            // Saving with an empty name raises GroupNameInvalid and keeps the form open.
            Drive(() => Call(main, "itmAddGroup_Click", null, EventArgs.Empty),
                f =>
                {
                    Click(f, "itmSave");
                    Assert.True(f.Visible);
                    Get<TextBox>(f, "txtName").Text = "Travel";
                    Click(f, "itmSave");
                },
                Says("GroupNameInvalid"));
            IGroup travel = db.GetGroups().Single(g => g.Name == "Travel");
            // Groups added at the top level have no parent.
            Assert.Null(travel.ParentID);
            Assert.Contains("Travel", Rows(main));

            Activate(main, "Travel");
            Drive(() => Call(main, "itmAddGroup_Click", null, EventArgs.Empty), Name("Hotels"));
            IGroup hotels = db.GetGroups().Single(g => g.Name == "Hotels");
            Assert.Equal(travel.ID, hotels.ParentID);

            Select(main, "Hotels");
            // itmEdit_Click on a group row opens the group form for a rename, and the parent is
            // kept.
            Drive(() => Call(main, "itmEdit_Click", null, EventArgs.Empty), Name("Flights"));
            IGroup renamed = db.GetGroupByID(hotels.ID);
            Assert.Equal("Flights", renamed.Name);
            Assert.Equal(travel.ID, renamed.ParentID);
            Assert.Equal(new[] { "Flights" }, Rows(main));

            Select(main, "Flights");
            // The confirmation is answered Yes directly, without checking its caption.
            Drive(() => Call(main, "itmDelete_Click", null, EventArgs.Empty), f => f.DialogResult = DialogResult.Yes);
            Assert.Null(db.GetGroupByID(hotels.ID));
            // Deleting a child leaves its parent in place.
            Assert.NotNull(db.GetGroupByID(travel.ID));
        }

        [Fact]
        public void ManageTypesAddsEditsAndDeletes()
        {
            OpenMain();
            IDbProvider db = DalConfigurationManager.Provider;
            // A type the user may not edit, used to trigger the TemplateProtected refusals.
            db.AddTemplates(new ITemplate[] { new TemplateBase { Name = "Fixed", CanUserEdit = false } }, null);

            // Dialogs in order: the type list, the new-type form, TemplateNameExists, the edit
            // form, two TemplateProtected boxes for editing and deleting Fixed, and the delete
            // confirmation.
            Drive(() => new FrmManageTypes().ShowDialog(),
                types =>
                {
                    ListBox list = Get<ListBox>(types, "lstTypes");
                    Click(types, "itmNewType");
                    ITemplate web = db.GetTemplates().Single(t => t.Name == "Web");
                    // Each line of txtFields becomes a field, in the order typed.
                    Assert.Equal(new[] { "URL", "User" }, web.Fields.Select(x => x.Name));

                    list.SelectedItem = list.Items.Cast<ITemplate>().Single(t => t.Name == "Web");
                    Click(types, "itmEditType");
                    web = db.GetTemplateByID(web.ID);
                    Assert.Equal("Web Login", web.Name);
                    Assert.Equal(new[] { "URL", "User", "PIN" }, web.Fields.Select(x => x.Name));

                    list.SelectedItem = list.Items.Cast<ITemplate>().Single(t => t.Name == "Fixed");
                    Click(types, "itmEditType");
                    Click(types, "itmDeleteType");
                    // The protected type survives the delete attempt.
                    Assert.Contains(db.GetTemplates(), t => t.Name == "Fixed");

                    list.SelectedItem = list.Items.Cast<ITemplate>().Single(t => t.Name == "Web Login");
                    Click(types, "itmDeleteType");
                    // The deletion shows in the list at once. The store is checked only after
                    // Save.
                    Assert.DoesNotContain(list.Items.Cast<ITemplate>(), t => t.Name == "Web Login");
                    Click(types, "itmSave");
                },
                type =>
                {
                    Get<TextBox>(type, "txtName").Text = "Contact";
                    // Contact is refused with TemplateNameExists, and the form stays open.
                    Click(type, "itmSave");
                    Assert.True(type.Visible);
                    Get<TextBox>(type, "txtName").Text = "Web";
                    Get<TextBox>(type, "txtFields").Text = "URL" + Environment.NewLine + "User";
                    Click(type, "itmSave");
                },
                Says("TemplateNameExists"),
                type =>
                {
                    Get<TextBox>(type, "txtName").Text = "Web Login";
                    // The appended PIN becomes the third field, after URL and User.
                    Get<TextBox>(type, "txtFields").AppendText("PIN");
                    Click(type, "itmSave");
                },
                Says("TemplateProtected"), Says("TemplateProtected"),
                box => box.DialogResult = DialogResult.Yes);

            Assert.DoesNotContain(db.GetTemplates(), t => t.Name.StartsWith("Web"));
        }

        [Fact]
        public void OptionsChangeFileLanguageAndPassword()
        {
            // The vault is keyed with "old", so the re-keying to "new" can be checked afterwards.
            FrmMain main = OpenMain("old");
            string other = Path.Combine(_dir, "other.lce");
            // A copy of the current vault, so that the new location names a file that exists.
            File.Copy(DalConfigurationManager.Provider.FileName, other);

            // Dialogs in order: the options form, PasswordsDontMatch, Yes to the question on
            // closing, PasswordsDontMatch again from the save that Yes starts, and ErrorSaving for
            // the missing file.
            Drive(() => Call(main, "ShowOptions"),
                f =>
                {
                    // Settings.xml names en-GB, and the combo shows it as English.
                    Assert.Equal("English", Get<ComboBox>(f, "ddLanguage").SelectedItem);
                    Get<TextBox>(f, "txtDBLocation").Text = other;
                    // Languages is keyed by culture name, and its values are the items the combo
                    // lists.
                    Get<ComboBox>(f, "ddLanguage").SelectedItem = Core.Constants.Languages["de-DE"];
                    Get<TextBox>(f, "txtPassword").Text = "new";
                    Get<TextBox>(f, "txtConfirmPassword").Text = "nex";
                    Click(f, "itmSave");
                    Assert.True(f.Visible);
                    // After a refused save, closing still asks, and a refused Yes keeps the form.
                    f.Close();
                    Assert.True(f.Visible);
                    Get<TextBox>(f, "txtConfirmPassword").Text = "new";
                    // A file that is not there yet cannot be re-keyed: the error is shown.
                    Get<TextBox>(f, "txtDBLocation").Text = Path.Combine(_dir, "missing.lce");
                    Click(f, "itmSave");
                    Assert.True(f.Visible);
                    Get<TextBox>(f, "txtDBLocation").Text = other;
                    Click(f, "itmSave");
                },
                Says("PasswordsDontMatch"), Reply(DialogResult.Yes, null), Says("PasswordsDontMatch"), Reply(DialogResult.OK, "ErrorSaving"));

            // Restart rereads Settings.xml, so the checks below see the file, language and
            // password that were saved.
            Restart();
            IDbProvider db = DalConfigurationManager.Provider;
            Assert.Equal(other, db.FileName);
            Assert.Equal("de-DE", CoreConfigurationManager.Language);
            // The copied file must no longer open with the old password, only with the new one.
            db.Encryption.EncryptionKey = "old";
            Assert.False(db.CheckPassword());
            db.Encryption.EncryptionKey = "new";
            Assert.True(db.CheckPassword());
        }

        [Fact]
        public void AboutShowsVersionAndHelpOpensPage()
        {
            using (var about = new FrmAbout())
                Assert.EndsWith(" " + typeof(FrmMain).Assembly.GetName().Version.ToString(3), Get<Label>(about, "lblVersion").Text);

            // The build puts the page beside the program (xunit.runner.json turns shadow copies off).
            FrmMain main = OpenMain();
            try
            {
                // Opening help starts the shell on the page file, and this may throw on machines
                // without a handler.
                Get<MenuItem>(main, "itmHelp").PerformClick();
            }
            catch (Win32Exception ex)
            {
                // Without a program for .htm files the start fails, but not for want of the file.
                Assert.NotEqual(2, ex.NativeErrorCode);
            }
        }

        [Fact]
        public void IconListKeepsItsImages()
        {
            // Looked up before anything has built the map, as at a fresh start.
            typeof(WinMobileUtils).GetField("_iconMap", Any).SetValue(null, null);
            // Asked before the map exists, the lookup must still return the index that "default"
            // gets once the map is built.
            int position = WinMobileUtils.GetImagePosition("none");
            WinMobileUtils.BuildIconMap();
            using (var bmp = new Bitmap(32, 32))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                Assert.True(WinMobileUtils.IconMap["default"] > 1);
                Assert.Equal(WinMobileUtils.IconMap["default"], position);
                // Each mapped index is drawn from TemplateImages, so an index outside the image
                // list fails the test.
                foreach (int index in WinMobileUtils.IconMap.Values)
                    WinMobileUtils.TemplateImages.Draw(g, 0, 0, index);
            }
        }

        [Fact]
        public void OptionsStartOnFirstLanguageWhenCurrentIsUnknown()
        {
            NewVault("pw");
            // A culture missing from the language list must select the first entry.
            CoreConfigurationManager.Language = "xx-XX";
            using (var f = new FrmOptions())
                Assert.Equal(0, Get<ComboBox>(f, "ddLanguage").SelectedIndex);
        }

        [Fact]
        public void CancelledWizardGoesNoFurther()
        {
            // The file is never created. The provider only counts password checks.
            var db = new Watched(Path.Combine(_dir, "never.lce"));
            DalConfigurationManager.Provider = db;
            // Exiting from the wizard must neither check a password nor create the vault. Exit
            // leaves a quit message, which DrainQuit takes.
            Drive(() => _main = new FrmMain(), wizard => Click(wizard, "itmExit"));
            DrainQuit();
            Assert.Equal(0, db.Checks);
            Assert.False(File.Exists(db.FileName));
        }

        // Counts the password checks made through IDbProvider.
        private class Watched : XmlProvider, IDbProvider
        {
            public int Checks;

            public Watched(string file) : base(file, new NullEncryptionService()) { }

            public new bool CheckPassword()
            {
                Checks++;
                return base.CheckPassword();
            }
        }

        // Writes Settings.xml for the vault and configures the program from it, as Main does.
        private void Start(string vault)
        {
            // A minimal settings file: vault location, Aes256 encryption and en-GB, with an empty
            // settings element.
            File.WriteAllText(_settings, "<configuration><DBLocation>" + vault + "</DBLocation><Encryption>Aes256</Encryption><Language>en-GB</Language><settings /></configuration>");
            Restart();
        }

        private static void Restart()
        {
            // The private static Configure(bool) is chosen by its parameter types and called with
            // true.
            typeof(WinMobileConfigurationManager).GetMethod("Configure", Any, null, new[] { typeof(bool) }, null).Invoke(null, new object[] { true });
        }

        // A vault holding the sample data, keyed with the password, as the wizard makes it.
        private string NewVault(string password)
        {
            string vault = Path.Combine(_dir, "vault.lce");
            Start(vault);
            // The key is set before CreateDatabase so the new vault is written with this password.
            DalConfigurationManager.Provider.Encryption.EncryptionKey = password;
            DalConfigurationManager.Provider.CreateDatabase();
            DataCreator.AddDummyData(true);
            return vault;
        }

        private FrmMain OpenMain(string password = "pw")
        {
            NewVault(password);
            // Drive with no steps fails if any dialog appears, such as a password prompt or the
            // wizard, and cancels it.
            Drive(() => { _main = new FrmMain(); _main.Show(); });
            return _main;
        }

        // Application.Exit leaves a quit message queued; it is taken here so that the next modal
        // dialog of the run does not end at once.
        private static void DrainQuit()
        {
            Application.DoEvents();
        }

        internal static List<string> Rows(FrmMain main)
        {
            // Texts of lstAccounts' rows in list order, taken from the form's private list view.
            return Get<ListView>(main, "lstAccounts").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
        }

        internal static void Select(FrmMain main, string name)
        {
            // Single fails unless exactly one row has that text.
            Get<ListView>(main, "lstAccounts").Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
        }

        private static void Activate(FrmMain main, string name)
        {
            Select(main, name);
            // Calls the list's ItemActivate handler, which opens the selected row.
            Call(main, "lstAccounts_ItemActivate", null, EventArgs.Empty);
        }

        private static void Click(Form f, string item)
        {
            Get<MenuItem>(f, item).PerformClick();
        }

        private static Action<Form> Name(string name)
        {
            return f =>
            {
                Get<TextBox>(f, "txtName").Text = name;
                Click(f, "itmSave");
            };
        }

        // Answers a dialog, checking its error caption when one is given.
        internal static Action<Form> Reply(DialogResult answer, string caption)
        {
            return box =>
            {
                // A null caption skips the check, as for confirmations whose text is not a
                // localized error.
                if (caption != null)
                    Assert.Equal(Core.I18nUtils.GetString("Errors", caption), box.Text);
                box.DialogResult = answer;
            };
        }

        // A message box showing the given error.
        private static Action<Form> Says(string key)
        {
            return box =>
            {
                // Message boxes keep their text in private fields, so the localized error is
                // looked for among the values of those fields.
                Assert.Contains(box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance), fi => fi.GetValue(box) as string == Core.I18nUtils.GetString("Errors", key));
                box.DialogResult = DialogResult.OK;
            };
        }

        /// <summary>
        /// Runs act; each modal dialog that opens meanwhile is handed to the next step. After a
        /// failed step, or past the last step, every dialog is cancelled, so a broken test cannot
        /// hang the run.
        /// </summary>
        internal static void Drive(Action act, params Action<Form>[] steps)
        {
            // Dialogs in order of first sighting. The count of seen dialogs picks the step, so the
            // n-th dialog gets steps[n-1].
            var seen = new List<Form>();
            Exception failure = null;
            // A WinForms timer ticks on the UI thread, so it keeps firing inside every modal loop
            // that act opens.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied before the loop, because closing dialogs changes
                    // OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                    {
                        // While all goes well, a dialog already handed to a step is left alone.
                        // After a failure, every dialog falls through to be cancelled.
                        if (failure == null && seen.Contains(f))
                            continue;
                        if (!seen.Contains(f))
                            seen.Add(f);
                        // Example: with two steps, the third dialog seen makes seen.Count 3, which
                        // is past steps.Length, so that dialog is cancelled and the final
                        // assertion fails 2 against 3.
                        if (failure == null && seen.Count <= steps.Length)
                        {
                            Action<Form> step = steps[seen.Count - 1];
                            // BeginInvoke lets the tick return, so the step runs inside the
                            // dialog's own loop, and any dialog the step opens is found on a later
                            // tick.
                            f.BeginInvoke((Action)(() =>
                            {
                                try { step(f); }
                                catch (Exception ex) { failure = failure ?? ex; }
                            }));
                            continue;
                        }
                        // These private flags, where a form has them, let its close guards allow
                        // the cancel.
                        foreach (string flag in new[] { "cancelDialog", "closeAllowed" })
                        {
                            FieldInfo fi = f.GetType().GetField(flag, Any);
                            if (fi != null)
                                fi.SetValue(f, true);
                        }
                        f.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                act();
            }
            // A step's failure is rethrown on the test thread with the original as its inner
            // exception.
            if (failure != null)
                throw new Exception("Dialog step failed", failure);
            // Fewer dialogs than steps also fails, so a dialog that never opened is caught.
            Assert.Equal(steps.Length, seen.Count);
        }

        internal static T Get<T>(object o, string name)
        {
            // GetField returns null for a wrong name, and reading it then throws
            // NullReferenceException.
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        internal static object Call(object o, string name, params object[] args)
        {
            // Looked up by name alone, so the method name must not be overloaded.
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }
    }
}
