/*
 * Builds the one environment that all Outlook tests share and gives them static helpers. The
 * helpers read the contact folders, rewrite the encrypted settings, wait for or start a sync, and
 * change the directory. The constructor runs once per collection, in this order: run the directory
 * server's start script, point the application data folder at a fresh temporary directory, save
 * settings, create the main folder under Contacts, then load the add-in and record the emails its
 * first sync brings. Parallel test runs are turned off, so tests use these shared files and
 * folders one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorroVio.Tests
{
    [CollectionDefinition("Outlook")]
    public class OutlookCollection : ICollectionFixture<OutlookFixture>
    {
    }

    /// <summary>
    /// Outlook as the tests see it: the slapd stand-in started afresh, settings saved (SHOWPAB on) and the
    /// TorlaNor6 folder there, as an earlier session of Outlook left them; then the add-in is loaded once.
    /// </summary>
    public class OutlookFixture
    {
        public const string People = "ou=people,ou=example.com,dc=torlanor";

        /// <summary>
        /// Read by reflection from the backend's private static field. WaitForSync takes this lock
        /// and releases it at once, so it returns only when no other thread holds it. If the field
        /// is renamed, this line throws when the fixture type initialises.
        /// </summary>
        private static readonly object SyncLock = typeof(LDAPBackend).GetField("OnTimedEventLock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public OutlookFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory until it finds the one holding the server's
            // start script. TrimEnd keeps GetDirectoryName from stopping at a trailing slash.
            while (!File.Exists(Path.Combine(root, "stubs", "slapd", "start.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            Run("bash", Path.Combine(root, "stubs", "slapd", "start.sh"), "");
            // On Unix, .NET resolves ApplicationData from XDG_CONFIG_HOME, so this sends
            // SettingsFile to a new empty directory on each run. It must come before the first
            // SaveSettings.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "torlanor-tests", Guid.NewGuid().ToString())).FullName);
            SaveSettings(false);
            // The folder is created before loading, so the add-in starts as if an earlier session
            // had left it there.
            Contacts.Folders.Add(LDAPBackend.MainFolder, OlDefaultFolders.olFolderContacts);

            // Load runs Initialize, the ribbon load, FinishInitialization and then Startup, in
            // that order.
            new ThisAddIn(new Factory()).Load(new Application());
            WaitForSync(() => Emails(LDAPBackend.MainFolder).Length > 0);
            this.StartupEmails = Emails(LDAPBackend.MainFolder);
        }

        public string[] StartupEmails { get; private set; }

        public static MAPIFolder Contacts
        {
            // Creates a new Application object on each read.
            get { return new Application().Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts); }
        }

        public static string SettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorlaNor6OutlookUserData"); }
        }

        /// <summary>
        /// Writes the settings as KEY=value lines joined by newlines and encrypted into one Base64
        /// line. Booleans are written as True or False, and the interval is always 60.
        /// </summary>
        public static void SaveSettings(bool showAllDomainData, string port = "3890", bool showPAB = true)
        {
            File.WriteAllText(SettingsFile, Crypto.EncryptStringAES(String.Join(Environment.NewLine, "IPADDRESS=127.0.0.1", "PORT=" + port,
                "USERNAME=alice", "PASSWORD=alice-secret", "DOMAIN=example.com", "DN=" + People, "SHOWPAB=" + showPAB,
                "SHOWADD=" + showAllDomainData, "TIMEINTERVAL=60"), "<DECRYPTION_KEY>"));
        }

        // The folder at this path under Contacts, or null.
        public static MAPIFolder Folder(params string[] path)
        {
            MAPIFolder folder = Contacts;
            foreach (string name in path)
            {
                // The null-conditional keeps a missing name from throwing: once a level is absent,
                // every later level stays null. An empty path returns Contacts itself.
                folder = folder?.Folders.Cast<MAPIFolder>().FirstOrDefault(p => p.Name == name);
            }
            return folder;
        }

        public static string[] Emails(params string[] path)
        {
            MAPIFolder folder = Folder(path);
            // Sorted, so tests can compare against a fixed array regardless of item order. A
            // missing folder gives an empty array.
            return folder == null ? new string[0] : folder.Items.OfType<ContactItem>().Select(p => p.Email1Address).OrderBy(p => p).ToArray();
        }

        public static string[] Members(MAPIFolder folder, string listName)
        {
            DistListItem list = folder.Items.OfType<DistListItem>().SingleOrDefault(p => p.DLName == listName);
            // Members are numbered from 1 to MemberCount. A missing list gives null, and two lists
            // with the same name throw.
            return list == null ? null : Enumerable.Range(1, list.MemberCount).Select(i => list.GetMember(i).Address).OrderBy(p => p).ToArray();
        }

        // Waits for a sync that the add-in started on its own thread: first for its first result, then for its end.
        public static void WaitForSync(Func<bool> started)
        {
            // Polls every 100 ms for at most 600 tries, about a minute, then waits on the lock for
            // the sync to end.
            for (int i = 0; i < 600 && !started(); i++)
            {
                Thread.Sleep(100);
            }
            lock (SyncLock)
            {
            }
        }

        public static void Sync()
        {
            LDAPBackend.SyncNowThread();
        }

        // Changes the slapd stand-in's directory, as its administrator would.
        public static void Ldap(string ldif)
        {
            // Uses a simple bind as the manager to the server on port 3890. The LDIF goes in on
            // standard input.
            Run("ldapmodify", "-x -H ldap://127.0.0.1:3890/ -D cn=manager -w <LDAP_MANAGER_PASSWORD>", ldif);
        }

        private static void Run(string program, string arguments, string input)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            // Shell execute must be off for standard input to be redirected.
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(input);
                // Closing standard input tells the program that no more input follows, so it can
                // exit.
                process.StandardInput.Close();
                process.WaitForExit();
                // A nonzero exit code fails the calling test or fixture with the program's name.
                Assert.True(process.ExitCode == 0, program + " failed");
            }
        }
    }
}
