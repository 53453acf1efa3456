/*
 * Drives the loaded add-in end to end: the first sync at startup, decoding of the settings file,
 * the ribbon button, and each path through the settings dialog. All tests share one
 * OutlookFixture. Any test that changes the settings file or the address book folder puts the
 * fixture's settings back before it ends, and often the folder and a sync as well. Later tests
 * rely on the saved address and port still being the fixture's.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static TorroVio.Tests.OutlookFixture;

namespace TorroVio.Tests
{
    [Collection("Outlook")]
    public class AddInTests
    {
        private readonly OutlookFixture outlook;

        public AddInTests(OutlookFixture outlook)
        {
            this.outlook = outlook;
        }

        [Fact]
        public void Startup_FillsTorlaNor6FromTheDirectory()
        {
            // The fixture read this list right after the first sync, so it reflects the settings
            // the fixture saved, whatever later tests change.
            Assert.Equal(new[] { "alice@example.com", "bob@example.com", "dave@friends.net" }, this.outlook.StartupEmails);
        }

        [Fact]
        public void LoadUserData_KeepsAnEqualsSignInThePasswordAndRefusesSettingsOfAnotherSecretOrDamaged()
        {
            string ip, port, username, password, domain, baseDN;
            bool showPAB, showAllDomainData;
            int ldapCheckingTime;
            try
            {
                // Only the first equals sign separates key from value, so the expected password
                // keeps the second one.
                File.WriteAllText(SettingsFile, Crypto.EncryptStringAES("PASSWORD=alice=secret", "<DECRYPTION_KEY>"));
                Assert.True(LDAPBackend.LoadUserData(out ip, out port, out username, out password, out domain, out baseDN, out showPAB, out showAllDomainData, out ldapCheckingTime));
                Assert.Equal("alice=secret", password);
                // A line encrypted under a different secret must be refused rather than read.
                File.WriteAllText(SettingsFile, Crypto.EncryptStringAES("IPADDRESS=127.0.0.1", "another secret"));
                Assert.False(LDAPBackend.LoadUserData(out ip, out port, out username, out password, out domain, out baseDN, out showPAB, out showAllDomainData, out ldapCheckingTime));
                SaveSettings(false);
                // Dropping four Base64 characters removes three bytes from the front. That shifts
                // the IV and leaves a length that is not a whole number of AES blocks. When the
                // file is refused, the test expects the address to come back empty.
                File.WriteAllText(SettingsFile, File.ReadAllText(SettingsFile).Substring(4));
                Assert.False(LDAPBackend.LoadUserData(out ip, out port, out username, out password, out domain, out baseDN, out showPAB, out showAllDomainData, out ldapCheckingTime));
                Assert.Equal("", ip);
            }
            finally
            {
                // Restores the fixture's settings even when an assertion fails, because the next
                // tests read the same file.
                SaveSettings(false);
            }
        }

        [Fact]
        public void RibbonButton_OpensTheDialogWithTheSavedSettings()
        {
            string shownAddress = null;
            // A Windows Forms timer ticks on this thread, inside the message loop of the modal
            // dialog the click is expected to open. Polling every 200 ms is how the test reaches
            // the open form, and pressing Cancel ends the dialog so PerformClick can return.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms.OfType<ConnfigureLDAPForm>().FirstOrDefault();
                    if (form != null)
                    {
                        shownAddress = Get(form, "ipAddressTextBox").Text;
                        ((Button)Get(form, "cancelButton")).PerformClick();
                    }
                };
                timer.Start();
                Globals.Ribbons.Ribbon1.button1.PerformClick();
            }
            // The dialog must show the address that the fixture's SaveSettings wrote. If no dialog
            // ever opened, the value stays null.
            Assert.Equal("127.0.0.1", shownAddress);
        }

        [Fact]
        public void Dialog_SaveWritesTheSettingsCreatesTheFolderAndSyncs()
        {
            // Starts with no folder and no settings file, so the Save path has to create both.
            LDAPBackend.RemveTorlanorAddressBook();
            File.Delete(SettingsFile);
            ConnfigureLDAPForm form = Drive(false, "127.0.0.1", "3890", "bob", "bob-secret");

            Assert.Equal(DialogResult.OK, form.DialogResult);
            // The sync runs on another thread, and the folder's first contact marks it as started.
            WaitForSync(() => Emails(LDAPBackend.MainFolder).Length > 0);
            Assert.Equal(new[] { "alice@example.com", "bob@example.com", "carol@partner.org" }, Emails(LDAPBackend.MainFolder));
            string ip, port, username, password, domain, baseDN;
            bool showPAB, showAllDomainData;
            int ldapCheckingTime;
            Assert.True(LDAPBackend.LoadUserData(out ip, out port, out username, out password, out domain, out baseDN, out showPAB, out showAllDomainData, out ldapCheckingTime));
            // The domain, DN, interval and both check boxes come from the fixed values that Drive
            // fills in when it is not removing.
            Assert.Equal(new object[] { "127.0.0.1", "3890", "bob", "bob-secret", "example.com", People, false, true, 15 },
                new object[] { ip, port, username, password, domain, baseDN, showPAB, showAllDomainData, ldapCheckingTime });
            // Puts the fixture's settings back and syncs, so the folder again holds what later
            // tests expect.
            SaveSettings(false);
            Sync();
        }

        [Fact]
        public void Dialog_RefusesAnEmptyFieldANumberThatIsNoneOrAWrongPassword()
        {
            // Kept to prove that none of the three refused saves writes to the settings file.
            string saved = File.ReadAllText(SettingsFile);
            Assert.Contains("fill in", Get(Drive(false, "127.0.0.1", "3890", "", "alice-secret"), "messageLabel").Text);
            Assert.Contains("numbers", Get(Drive(false, "127.0.0.1", "ldap", "alice", "alice-secret"), "messageLabel").Text);
            // A wrong password leaves the dialog open, so Drive closes it, and a modal form closed
            // that way reports Cancel.
            ConnfigureLDAPForm form = Drive(false, "127.0.0.1", "3890", "alice", "wrong");
            Assert.Equal("The user name or password is wrong.", Get(form, "messageLabel").Text);
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            Assert.Equal(saved, File.ReadAllText(SettingsFile));
        }

        [Fact]
        public void Dialog_RemoveShowsTheMessageAndTheFolderIsGone()
        {
            // The first removal deletes the folder. The second finds nothing and reports that
            // without failing.
            Assert.Equal("Torlanor Address Book removed Successfully.", Get(Drive(true), "messageLabel").Text);
            Assert.Null(LDAPBackend.GetTorlaNorFolder());
            Assert.Equal("Torlanor Address Book not found", Get(Drive(true), "messageLabel").Text);
            // Recreates the folder and fills it again, so the remaining tests find it as the
            // fixture left it.
            Contacts.Folders.Add(LDAPBackend.MainFolder, Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
            Sync();
        }

        private static Control Get(Form form, string name)
        {
            // Searches nested controls too. Single throws if the name matches no control or
            // several.
            return form.Controls.Find(name, true).Single();
        }

        // Shows the dialog, fills in the fields given, presses Save (or Remove) and closes it if it stays open.
        private static ConnfigureLDAPForm Drive(bool remove, params string[] fields)
        {
            ConnfigureLDAPForm form = new ConnfigureLDAPForm();
            // Shown fires inside ShowDialog once the form is visible, after its Load handler has
            // run, so the values typed here replace whatever Load put there.
            form.Shown += (sender, e) =>
            {
                string[] names = { "ipAddressTextBox", "portTextBox", "userNameTextBox", "passwordTextBox" };
                // Fields go to the four text boxes in order, so at most four may be given. Giving
                // fewer leaves the remaining boxes as the form set them.
                for (int i = 0; i < fields.Length; i++)
                {
                    Get(form, names[i]).Text = fields[i];
                }
                // Removal needs no other fields, so they are left untouched.
                if (!remove)
                {
                    Get(form, "domainTextBox").Text = "example.com";
                    Get(form, "dnTextBox").Text = People;
                    Get(form, "intervalTextBox").Text = "15";
                    ((CheckBox)Get(form, "showPABCheckBox")).Checked = false;
                    ((CheckBox)Get(form, "showADDCheckBox")).Checked = true;
                }
                ((Button)Get(form, remove ? "removeButton" : "saveButton")).PerformClick();
                // A successful Save has already set a result and closed the dialog. Otherwise
                // Close ends ShowDialog, which then reports Cancel.
                if (form.DialogResult == DialogResult.None)
                {
                    form.Close();
                }
            };
            form.ShowDialog();
            // ShowDialog hides the form rather than disposing it, so callers can still read its
            // controls.
            return form;
        }
    }
}
