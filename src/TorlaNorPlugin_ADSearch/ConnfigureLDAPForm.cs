/*
 * Lets the user edit the add-in's LDAP settings. On load it fills the fields from
 * LDAPBackend.LoadUserData. Save checks the required fields, then checks that the port and
 * interval parse as numbers and that the credentials bind against the directory. Only then does it
 * write the settings, encrypted, to a file in the roaming application-data folder, make sure the
 * main contacts folder exists, sync and close with OK. A failed check shows a message on the form
 * and leaves the saved file as it was.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace TorroVio
{
    public partial class ConnfigureLDAPForm : Form
    {
        public ConnfigureLDAPForm()
        {
            InitializeComponent();
        }

        private void ConnfigureLDAPForm_Load(object sender, EventArgs e)
        {
            string ip, port, username, password, domain, baseDN;
            bool showPAB, showAllDomainData;
            int ldapCheckingTime;
            LDAPBackend.LoadUserData(out ip, out port, out username, out password, out domain, out baseDN, out showPAB, out showAllDomainData, out ldapCheckingTime);
            this.ipAddressTextBox.Text = ip;
            this.portTextBox.Text = port;
            this.userNameTextBox.Text = username;
            this.passwordTextBox.Text = password;
            this.domainTextBox.Text = domain;
            this.dnTextBox.Text = baseDN;
            this.showPABCheckBox.Checked = showPAB;
            this.showADDCheckBox.Checked = showAllDomainData;
            this.intervalTextBox.Text = ldapCheckingTime.ToString();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            int port;
            int ldapCheckingTime;
            // The base DN and the interval are not required here, but a blank interval still fails
            // the number check below. The password is only tested for emptiness, so one made of
            // spaces passes. The password is never trimmed.
            if (String.IsNullOrWhiteSpace(this.ipAddressTextBox.Text) || String.IsNullOrWhiteSpace(this.portTextBox.Text)
                || String.IsNullOrWhiteSpace(this.userNameTextBox.Text) || String.IsNullOrEmpty(this.passwordTextBox.Text)
                || String.IsNullOrWhiteSpace(this.domainTextBox.Text))
            {
                this.messageLabel.Text = "Please fill in the IP address, port, user name, password and mail domain.";
                return;
            }
            if (!int.TryParse(this.portTextBox.Text.Trim(), out port) || !int.TryParse(this.intervalTextBox.Text.Trim(), out ldapCheckingTime))
            {
                this.messageLabel.Text = "The port and the interval must be numbers.";
                return;
            }
            if (!LDAPBackend.IsUserAuthenticatedAgaintsLDAP(this.ipAddressTextBox.Text.Trim(), port, this.dnTextBox.Text.Trim(), this.userNameTextBox.Text.Trim(), this.passwordTextBox.Text))
            {
                this.messageLabel.Text = "The user name or password is wrong.";
                return;
            }

            // Writes one KEY=VALUE per line. The port and interval are written as parsed, so a
            // port typed as 0389 is saved as 389. The check boxes are written as True or False.
            string userData = String.Join(Environment.NewLine,
                "IPADDRESS=" + this.ipAddressTextBox.Text.Trim(),
                "PORT=" + port,
                "USERNAME=" + this.userNameTextBox.Text.Trim(),
                "PASSWORD=" + this.passwordTextBox.Text,
                "DOMAIN=" + this.domainTextBox.Text.Trim(),
                "DN=" + this.dnTextBox.Text.Trim(),
                "SHOWPAB=" + this.showPABCheckBox.Checked,
                "SHOWADD=" + this.showADDCheckBox.Checked,
                "TIMEINTERVAL=" + ldapCheckingTime);
            string applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Directory.CreateDirectory(applicationFolder);
            File.WriteAllText(Path.Combine(applicationFolder, "TorlaNor6OutlookUserData"), Crypto.EncryptStringAES(userData, "<DECRYPTION_KEY>"));

            // The folder is made only when none is found, so saving twice does not add a second
            // one.
            if (LDAPBackend.GetTorlaNorFolder() == null)
            {
                MAPIFolder contactsFolder = Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
                contactsFolder.Folders.Add(LDAPBackend.MainFolder, OlDefaultFolders.olFolderContacts);
            }
            LDAPBackend.SyncNow();
            // Setting DialogResult closes the form when it is shown as a dialog.
            this.DialogResult = DialogResult.OK;
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            this.messageLabel.Text = LDAPBackend.RemveTorlanorAddressBook();
        }
    }
}
