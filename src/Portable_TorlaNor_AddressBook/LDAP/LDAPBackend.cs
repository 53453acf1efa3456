/*
 * Copies directory data from an LDAP server into Outlook contact folders kept under the MainFolder
 * folder, which sits inside the default Contacts folder. A timer tick or a SyncNow call starts
 * SyncNowThread on a new thread. That thread skips the run while another is marked as working, and
 * otherwise calls SyncNowMethod, which reads connection settings with LoadUserData and pulls
 * people, optional personal address book entries and groups through DirectorySearcher queries. It
 * then deletes, adds or updates ContactItem objects so the folder follows the directory, and
 * GetDomainLevelOUs gives each organizational unit its own subfolder. Directory results travel
 * between methods as lists of string dictionaries keyed by attribute name, and contacts are
 * matched on their first e-mail address.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.DirectoryServices.Protocols;
using Microsoft.Win32;
using System.Net;
using System.Globalization;
using System.Timers;
using System.Security.Cryptography.X509Certificates;
using System.DirectoryServices;
using Microsoft.Office.Interop.Outlook;

using System.Threading;
using System.Linq;
using TorroVio.Models;
using TorroVio.Service;


namespace TorroVio
{
    /// <summary>
    /// For Domain level user LDAP calling
    /// </summary>
    public class LDAPBackend
    {
        /// <summary>
        /// Shared by every caller; each StartSyncTimer call assigns a freshly created timer to this
        /// field.
        /// </summary>
        private static System.Timers.Timer timer1; // Timer
        // Method to start sync timer
        public static void StartSyncTimer(int ldapCheckingTime)
        {
            // Intervals are in minutes and never shorter than 10: 15 gives 15 * 60 * 1000 = 900000
            // ms, while 3 is raised to 10 and gives 600000 ms.
            if (ldapCheckingTime < 10)
            {
                ldapCheckingTime = 10;
            }
            // System.Timers.Timer has AutoReset on by default, so OnTimedEvent fires again every
            // interval on a thread-pool thread until the timer is stopped.
            timer1 = new System.Timers.Timer();
            timer1.Interval = (ldapCheckingTime * 60 * 1000);
            timer1.Elapsed += OnTimedEvent;
            timer1.Start();
        }

        /// <summary>
        /// Name of the top-level contacts folder holding all synced data. GetTorlaNorFolder and
        /// RemveTorlanorAddressBook compare it case-insensitively, while GetParentFolder and
        /// GetAllSubFolders, through FindMapiFolder, match it exactly.
        /// </summary>
        public static string MainFolder = "TorlaNor6";
        /// <summary>
        /// GetLocalFolderExtentionName appends this suffix after a space. CheckDeletedFolder treats
        /// a subfolder named that way as matching its unit, so such a folder is kept.
        /// </summary>
        public static string LocalFolderExtentionName = "(This computer only)";

        // The directory manager's account, from the add-in's settings file (TorlaNorAddressBook.dll.config)
        private static string ManagerSetting(string key)
        {
            // Opens the config file belonging to this assembly's location rather than the host
            // process's config, and does so on every call. A missing key makes the Settings
            // indexer return null, and reading Value then throws.
            return ConfigurationManager.OpenExeConfiguration(typeof(LDAPBackend).Assembly.Location).AppSettings.Settings[key].Value;
        }

        /// <summary>
        /// Splits an LDAP path into (parent unit, unit) using the first two ou= parts found before
        /// ",dc=torlanor". A unit whose parent is the domain itself gets a null parent. Callers
        /// treat an empty or null first item as a top-level unit.
        /// </summary>
        private static Tuple<string, string> GetDomainLevelOuName(string path, string domain)
        {
            // Both items stay empty when the path yields fewer than two parts.
            Tuple<string, string> result = new Tuple<string, string>(string.Empty, string.Empty);
            var index = path.IndexOf("ou=");
            var lastIndex = path.IndexOf(",dc=torlanor");

            var str = path.Substring(index, (lastIndex - index));

            // Only the first two entries are used: the unit itself and its direct parent.
            var arr = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            string parentOU = null;
            string ouName = null;

            if (arr.Count >= 2)
            {
                // A parent equal to the domain, ignoring case, marks a top-level unit. For
                // example, "ou=sales,ou=example" with domain "example" gives (null, "sales").
                if (arr[1].Replace("ou=", "").ToLower() == domain.ToLower())
                {
                    parentOU = null;
                    ouName = arr[0].Replace("ou=", "");
                }
                else
                {
                    // Otherwise the parent name is kept: "ou=east,ou=sales,ou=example" gives
                    // ("sales", "east").
                    parentOU = arr[1].Replace("ou=", "");
                    ouName = arr[0].Replace("ou=", "");
                }
                result = new Tuple<string, string>(parentOU, ouName);
            }

            return result;
        }
       
        /// <summary>
        /// Syncs every organizational unit one level below childPath into its own Outlook contacts
        /// folder, then recurses into each unit that got a folder. A nested unit's folder goes
        /// under the first folder, found depth-first from Contacts, whose name equals its parent
        /// unit. Returns false when any exception reaches the outer catch, which also skips folder
        /// pruning. isMain is true only for the top-level call.
        /// </summary>
        public static bool GetDomainLevelOUs(string childPath, string admin, string password, string domain, bool isMain)
        {
            // Bound with the given account. The retry below reuses this same entry and changes
            // only its authentication type.
            DirectoryEntry rootObject = new DirectoryEntry(childPath, admin, password);

            DirectorySearcher ouSearch = new DirectorySearcher(rootObject);
            ouSearch.Filter = "(objectClass=organizationalUnit)";
            // OneLevel limits each call to direct child units; deeper units are reached through
            // the recursive call inside the loop.
            ouSearch.SearchScope = System.DirectoryServices.SearchScope.OneLevel;

            ouSearch.PropertiesToLoad.Add("ou");

            try
            {
                SearchResultCollection groupSearchResultCollection;
                try
                {
                    // The first attempt uses the entry's default authentication. On failure the
                    // search is repeated with AuthenticationTypes.None, and a second failure is
                    // rethrown and caught by the outer handler, which makes the method return
                    // false.
                    groupSearchResultCollection = ouSearch.FindAll();
                }
                catch (System.Exception ex)
                {
                    try
                    {
                        rootObject.AuthenticationType = AuthenticationTypes.None;
                        groupSearchResultCollection = ouSearch.FindAll();
                    }
                    catch (System.Exception ex1)
                    {
                        throw new System.Exception(ex1.ToString());
                    }
                }

                // Records (domain, parent folder name, unit name, folder) for each unit handled at
                // this level. CheckDeletedFolder reads it only when isMain is set.
                List<Tuple<string, string, string, MAPIFolder>> listOfFolders = new List<Tuple<string, string, string, MAPIFolder>>();
                foreach (SearchResult searchResult in groupSearchResultCollection)
                {
                    var ouNames = GetDomainLevelOuName(searchResult.Path, domain);
                    // Skips only a top-level unit named "people" in any case, whose users
                    // SyncNowMethod syncs straight into the main folder. Units with a non-domain
                    // parent are always taken.
                    if (!string.IsNullOrEmpty(ouNames.Item1) || ouNames.Item2.ToLower() != "people")
                    {
                        // The first "ou" value is passed to GetADUsers as the address-book name
                        // for the unit's group lists.
                        string folderOwner = searchResult.Properties["ou"][0].ToString();
                        MAPIFolder theFolder = null;
                        // Units directly under the domain get a folder under MainFolder; nested
                        // units get one under the folder named after their parent unit.
                        if (string.IsNullOrEmpty(ouNames.Item1) || ouNames.Item1.ToLower() == domain.ToLower())
                        {
                            theFolder = GetReferenceToFolder(MainFolder, ouNames.Item2);
                            listOfFolders.Add(new Tuple<string, string, string, MAPIFolder>(domain, MainFolder, ouNames.Item2, theFolder));
                        }
                        else
                        {
                            theFolder = GetReferenceToFolder(ouNames.Item1, ouNames.Item2);
                            listOfFolders.Add(new Tuple<string, string, string, MAPIFolder>(domain, ouNames.Item1, ouNames.Item2, theFolder));
                        }

                        // isDomainLevelOU is true, so users are kept whatever the domain part of
                        // their mail is. GetADUsers also saves the unit's groupOfNames entries
                        // into theFolder first. An exception from it ends this call with false.
                        var result = GetADUsers(searchResult.Path, admin, password, domain, folderOwner, theFolder, true, false);

                        // Without a folder nothing is written, and the unit's child units are not
                        // visited.
                        if (theFolder != null)
                        {
                            // Deletion runs before add and update, so contacts missing from the
                            // unit's result are removed first. An empty result removes every
                            // contact in the folder.
                            CheckDeletedContacts(result, theFolder);
                            foreach (var contact in result)
                            {
                                // The indexer is safe for "mail" because GetADUsers returns only
                                // users that have it. The other attributes may be absent and stay
                                // null, which SaveContact and IsContactChanged read as "leave this
                                // field alone".
                                string emailAddress = contact["mail"];
                                string givenname = null;
                                contact.TryGetValue("givenName", out givenname);
                                string title = null;
                                contact.TryGetValue("title", out title);
                                string postalCode = null;
                                contact.TryGetValue("postalCode", out postalCode);
                                string company = null;
                                contact.TryGetValue("company", out company);
                                string department = null;
                                contact.TryGetValue("department", out department);
                                string telephoneNumber = null;
                                contact.TryGetValue("telephoneNumber", out telephoneNumber);
                                string mobile = null;
                                contact.TryGetValue("mobile", out mobile);
                                string co = null;
                                contact.TryGetValue("co", out co);
                                string l = null;
                                contact.TryGetValue("l", out l);
                                string st = null;
                                contact.TryGetValue("st", out st);

                                // Item1 tells whether a contact with this e-mail exists, and Item2
                                // whether any non-null field differs. (false, any) adds a new
                                // contact, (true, true) updates, and (true, false) leaves the
                                // contact untouched.
                                var availableOrChanged = IsContactAvailableOrChanged(theFolder.Items, emailAddress, givenname, title, postalCode, company,
                                department, telephoneNumber, mobile, co, l, st);
                                if (!availableOrChanged.Item1 || availableOrChanged.Item2)
                                {
                                    if (availableOrChanged.Item1 && availableOrChanged.Item2)//updates contect
                                    {
                                        UpdateContact(theFolder.Items, emailAddress, givenname, title, postalCode, company,
                                department, telephoneNumber, mobile, co, l, st);
                                    }
                                    else
                                    {
                                        //add into outlook
                                        ContactItem contactItem = theFolder.Items.Add(Type.Missing);
                                        SaveContact(emailAddress, givenname, title, postalCode, company,
                                department, telephoneNumber, mobile, co, l, st, contactItem);
                                    }
                                }

                            }
                            // Descends into this unit with isMain false, so nested levels never
                            // prune folders. A failure deeper down returns false there and does
                            // not stop this loop.
                            GetDomainLevelOUs(searchResult.Path, admin, password, domain, false);
                        }
                    }
                }
                // Pruning happens only in the top-level call, and only after the whole loop
                // finished without an exception.
                if (isMain)
                {
                    //Check for deleted folders when local force run
                    CheckDeletedFolder(listOfFolders);
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes each direct subfolder of the MainFolder folder whose name matches no unit listed
        /// at the top level, either as the bare name or with the local-folder suffix. With units
        /// "sales" and "hr", folders "sales" and "hr (This computer only)" stay while "legal" is
        /// deleted. Names are compared exactly, case included, and folders nested deeper are not
        /// examined.
        /// </summary>
        private static void CheckDeletedFolder(List<Tuple<string, string, string, MAPIFolder>> listOfFolders)
        {
            var allContactFolders = GetAllSubFolders(MainFolder);
            allContactFolders.ForEach(p =>
            {
                if (!listOfFolders.Any(q => q.Item3 == p.Item1 || GetLocalFolderExtentionName(q.Item3) == p.Item1))
                {
                    p.Item3.Delete();
                }
            });
        }

        /// <summary>
        /// Looks the contact up again by first e-mail address, with quotes doubled for the Outlook
        /// filter, and rewrites it through SaveContact. If Find returns nothing, SaveContact
        /// ignores the null and no change is made.
        /// </summary>
        private static void UpdateContact(Items items, string email, string givenName, string title, string postalCode, string company, string department, string telephoneNumber, string mobile, string co, string l, string st)
        {
            ContactItem contactItem = items.Find(string.Format("[Email1Address]='{0}'", CorrectString(email))) as ContactItem;
            SaveContact(email, givenName, title, postalCode, company, department, telephoneNumber, mobile, co, l, st, contactItem);
        }

        /// <summary>
        /// Copies LDAP values onto an Outlook contact and saves it. A null argument leaves the
        /// matching Outlook field as it is, while an empty string clears it. The last three strings
        /// receive the LDAP co, l and st values. Any exception while setting fields or saving is
        /// swallowed, leaving the item unsaved without telling the caller.
        /// </summary>
        private static void SaveContact(string email, string givenName, string title, string postalCode, string company, string department, string telephoneNumber, string mobile, string businessAddressCountry,
                        string businessAddressCity, string businessAddressState,
            ContactItem contact)
        {
            if (contact != null)
            {
                try
                {
                    // A null given name becomes empty so that Trim and the assignments below work.
                    givenName = (givenName ?? "").Trim();
                    // Full name and e-mail are written on every save. This is why IsContactChanged
                    // compares FullName against the LDAP given name.
                    contact.FullName = givenName;
                    contact.Email1Address = email;
                    // An empty FirstName marks a contact without name parts, such as an item just
                    // created by Items.Add. The name parts are then reset and the given name goes
                    // into FirstName alone, while contacts that already have a first name keep
                    // their parts.
                    if (string.IsNullOrEmpty(contact.FirstName))
                    {
                        contact.Title = "";
                        contact.FullName = "";
                        contact.MiddleName = "";
                        contact.LastName = "";
                        contact.FirstName = givenName;
                    }

                    if (telephoneNumber != null)
                    {
                        contact.BusinessTelephoneNumber = telephoneNumber;
                    }
                    if (mobile != null)
                    {
                        contact.MobileTelephoneNumber = mobile;
                    }
                    if (businessAddressCountry != null)
                    {
                        contact.BusinessAddressCountry = businessAddressCountry;
                    }
                    if (company != null)
                    {
                        contact.CompanyName = company;
                    }
                    if (department != null)
                    {
                        contact.Department = department;
                    }
                    if (title != null)
                    {
                        contact.JobTitle = title;
                    }
                    if (businessAddressCity != null)
                    {
                        contact.BusinessAddressCity = businessAddressCity;
                    }
                    if (businessAddressState != null)
                    {
                        contact.BusinessAddressState = businessAddressState;
                    }
                    if (postalCode != null)
                    {
                        contact.BusinessAddressPostalCode = postalCode;
                    }

                    // A new item from Items.Add is only stored in the folder once saved, and edits
                    // to an existing one are only kept after this call.
                    contact.Save();

                }
                catch (System.Exception exp)
                {

                }
            }
        }

        /// <summary>
        /// Starts a new Outlook Application COM object, takes the default Contacts folder of its
        /// session and searches below it depth-first for a folder with exactly this name. On a
        /// miss, GetParentFolder hands back the Contacts folder itself, so a miss is not signalled
        /// with null.
        /// </summary>
        private static MAPIFolder FindMapiFolder(string folderName)
        {
            Application outlookObj = new Application();


            NameSpace mapiNamespace = outlookObj.Session;
            MAPIFolder groupFolder = mapiNamespace.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

            return GetParentFolder(groupFolder, folderName);
        }

        /// <summary>
        /// Depth-first search for an exact, case-sensitive name. For Contacts &gt; TorlaNor6 &gt;
        /// sales, searching "sales" from Contacts skips TorlaNor6, recurses into it, and returns
        /// sales.
        /// </summary>
        private static MAPIFolder GetParentFolder(MAPIFolder folder, string parent)
        {
            foreach (MAPIFolder folders in folder.Folders)
            {
                string name = folders.Name;

                if (name == parent)
                {
                    return folders;
                }

                // The recursive call returns its own starting folder when nothing matched below
                // it. Comparing against that folder separates "found deeper" from "not found", so
                // the search moves on to the next sibling.
                MAPIFolder found = GetParentFolder(folders, parent);
                if (found != folders)
                {
                    return found;
                }
            }

            // Reaching this line means nothing matched anywhere below, and the starting folder is
            // returned as the miss marker.
            return folder;
        }

        /// <summary>
        /// Returns the direct child named child of the folder found for parent, creating it as a
        /// contacts folder if absent, and makes sure it is listed as an Outlook address book. Child
        /// names match exactly. Because FindMapiFolder returns the Contacts folder on a miss, an
        /// unknown parent makes the child be looked up or created directly under Contacts.
        /// </summary>
        private static MAPIFolder GetReferenceToFolder(string parent, string child)
        {
            MAPIFolder foundUnderChild = null;
            MAPIFolder group = FindMapiFolder(parent);

            if (group == null)
            {
                return null;
            }

            bool folderFound = false;
            foreach (MAPIFolder folders in group.Folders)
            {
                string name = folders.Name;
                if (name == child)
                {
                    folderFound = true;
                    foundUnderChild = folders;
                    break;
                }
            }

            if (!folderFound)
            {
                // olFolderContacts makes the new folder contacts-typed, so it can hold ContactItem
                // objects and be shown as an address book.
                foundUnderChild = group.Folders.Add(child, OlDefaultFolders.olFolderContacts);
            }

            if (foundUnderChild != null)
            {
                // The property is only written when it is off, which avoids a write on every sync.
                if (!foundUnderChild.ShowAsOutlookAB)
                {
                    foundUnderChild.ShowAsOutlookAB = true;
                }
            }
            return foundUnderChild;
        }

        /// <summary>
        /// Lists the direct subfolders of the folder FindMapiFolder finds for parent, as (name,
        /// full folder path, folder).
        /// </summary>
        private static List<Tuple<string, string, MAPIFolder>> GetAllSubFolders(string parent)
        {
            List<Tuple<string, string, MAPIFolder>> listOfFolders = new List<Tuple<string, string, MAPIFolder>>();
            MAPIFolder group = FindMapiFolder(parent);
            if (group == null)
            {
                return null;
            }

            foreach (MAPIFolder folders in group.Folders)
            {
                string name = folders.Name;
                listOfFolders.Add(new Tuple<string, string, MAPIFolder>(name, folders.FolderPath, folders));
            }

            return listOfFolders;
        }

        //This is the method to run when the timer is raised. 
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread each interval. The work goes through SyncNow so that it
            // runs on its own thread.
            SyncNow();
        }

        /// <summary>
        /// Starts each sync on a new foreground thread, so callers, timer ticks included, return at
        /// once. Overlapping runs are sorted out in SyncNowThread.
        /// </summary>
        internal static void SyncNow()
        {
            Thread trd = new Thread(SyncNowThread);
            trd.Start();

        }

        /// <summary>
        /// Flag and lock together keep syncs apart. The flag lets a run that sees another one
        /// working return at once, and the lock makes runs that pass the flag check together go one
        /// after the other.
        /// </summary>
        static Object OnTimedEventLock = new Object();
        static bool OnTimedEventIsWorking = false;

        internal static void SyncNowThread()
        {
            // A tick that arrives while a run is working is dropped, not queued.
            if (OnTimedEventIsWorking)
            {
                return;
            }
            try
            {
                // The flag is set inside the lock and cleared in finally, so it returns to false
                // even when SyncNowMethod throws. Exceptions are swallowed so the thread ends
                // quietly.
                lock (OnTimedEventLock)
                {
                    OnTimedEventIsWorking = true;
                    SyncNowMethod();
                    // A forced collection after each run lets the runtime finalize the COM
                    // wrappers the sync created.
                    GC.Collect();
                }
            }
            catch (System.Exception ec)
            {
            }
            finally
            {
                OnTimedEventIsWorking = false;
            }
        }

        /// <summary>
        /// Deletes the MainFolder folder, matched case-insensitively among the direct subfolders of
        /// the add-in's default Contacts folder, together with everything it holds. Returns a
        /// message for display: not found, success, or the text of any exception.
        /// </summary>
        public static string RemveTorlanorAddressBook()
        {
            string result = "";
            try
            {
                var outlookObj = Globals.ThisAddIn.Application;
                MAPIFolder accountFolder = outlookObj.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

                MAPIFolder torlaNor6Folder = null;
                foreach (MAPIFolder item in accountFolder.Folders)
                {
                    string folderName = item.Name.ToLower();
                    if (folderName == MainFolder.ToLower())
                    {
                        torlaNor6Folder = item;
                        break;
                    }
                }

                if (torlaNor6Folder == null)
                {
                    result = "Torlanor Address Book not found";
                    return result;
                }
                torlaNor6Folder.Delete();
                result = "Torlanor Address Book removed Successfully.";
            }
            catch (System.Exception e)
            {
                result = e.Message;
            }

            return result;
        }

        /// <summary>
        /// One full sync pass. It loads settings, syncs the people unit into the main folder,
        /// optionally adds the user's personal address book entries, and finally builds the unit
        /// folders. Any exception that reaches the catch ends the pass at that point and is written
        /// to the console.
        /// </summary>
        private static void SyncNowMethod()
        {
            string ip = "";
            string port = "";
            string username = "";
            string password = "";
            string domain = "";
            string baseDN = "";
            bool showPAB = false;
            bool showAllDomainData = false;
            int ldapCheckingTime = 1 * 60;
            try
            {
                // A missing settings file, or an error while reading it, ends the run before
                // Outlook or LDAP is touched.
                if (!LoadUserData(out ip, out port, out username, out password, out domain, out baseDN, out showPAB, out showAllDomainData, out ldapCheckingTime))
                {
                    return;
                }

                // Sync never creates the main folder; if it is missing from the default Contacts
                // folder, the run ends.
                MAPIFolder torlaNor6Folder = GetTorlaNorFolder();
                if (torlaNor6Folder == null)
                {
                    return;
                }

                // Users come from ou=people,ou=<domain>,dc=torlanor on the configured host, read
                // with the manager account from the config file. With isDomainLevelOU false,
                // showAllDomainData decides whether users whose mail is outside the domain are
                // dropped. This call also saves that unit's groups into the main folder.
                List<Dictionary<string, string>> result = GetADUsers(string.Format("LDAP://{0}:{1}/ou=people,ou={2},dc=torlanor", ip.Trim(), port, domain), ManagerSetting("ManagerDN"), ManagerSetting("ManagerPassword"), domain, "", torlaNor6Folder, false, showAllDomainData);

                List<Dictionary<string, string>> listContactsPAB = null;
                // The personal book is only read when SHOWPAB is on. Otherwise listContactsPAB
                // stays null, and every later use tests showPAB before touching it.
                if (showPAB)
                {
                    listContactsPAB = GetPersonalAddressbookContacts(ip.Trim(), port.Trim(), ManagerSetting("ManagerDN"), ManagerSetting("ManagerPassword"), domain,
                                            username);
                }
                List<Dictionary<string, string>> listDistList = GetDistList(ip.Trim(), port.Trim(), domain);
                // The run stops here only when the people and distribution-list searches both came
                // back empty and SHOWPAB is on with an empty personal list as well. With SHOWPAB
                // off the run goes on, and CheckDeletedContacts then empties the main folder.
                if (result.Count == 0 && listDistList.Count == 0)
                {
                    if (showPAB && listContactsPAB.Count == 0)
                    {
                        return;
                    }
                }
                if (!torlaNor6Folder.ShowAsOutlookAB)
                {
                    torlaNor6Folder.ShowAsOutlookAB = true;
                }
                // Deletion is keyed on the people result alone and runs before adds and updates,
                // which run before personal entries and the unit folders.
                CheckDeletedContacts(result, torlaNor6Folder);

                LdapUserAction(result, torlaNor6Folder);

                // Personal entries go into the same main folder as the people entries.
                PersonalAddressBookAction(showPAB, listContactsPAB, torlaNor6Folder);

                // Starts at ou=<domain>,dc=torlanor with isMain true, so unit folders with no
                // matching unit are pruned at the end of that call.
                GetDomainLevelOUs(string.Format("LDAP://{0}:{1}/ou={2},dc=torlanor", ip, port, domain), ManagerSetting("ManagerDN"), ManagerSetting("ManagerPassword"), domain, true);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

        }

        /// <summary>
        /// Uses the add-in's own Outlook Application, unlike FindMapiFolder, and looks only at
        /// direct subfolders of the default Contacts folder, matching MainFolder
        /// case-insensitively. Returns null when no such folder exists.
        /// </summary>
        internal static MAPIFolder GetTorlaNorFolder()
        {
            Application outlookObj = Globals.ThisAddIn.Application;
            MAPIFolder accountFolder = outlookObj.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

            MAPIFolder torlaNor6Folder = null;
            foreach (MAPIFolder item in accountFolder.Folders)
            {
                string folderName = item.Name.ToLower();
                if (folderName == MainFolder.ToLower())
                {
                    torlaNor6Folder = item;
                    break;
                }
            }

            return torlaNor6Folder;
        }

        /// <summary>
        /// Adds or updates one Outlook contact per LDAP user in the main folder, by the same
        /// exists/changed rule as GetDomainLevelOUs. Each user has its own try block, so a failing
        /// user is skipped and the rest still sync.
        /// </summary>
        private static void LdapUserAction(List<Dictionary<string, string>> result, MAPIFolder torlaNor6Folder)
        {


            foreach (var contact in result)
            {
                try
                {
                    String emailAddress;
                    String givenname;
                    string title = null;
                    contact.TryGetValue("title", out title);
                    string postalCode = null;
                    contact.TryGetValue("postalCode", out postalCode);
                    string company = null;
                    contact.TryGetValue("company", out company);
                    string department = null;
                    contact.TryGetValue("department", out department);
                    string telephoneNumber = null;
                    contact.TryGetValue("telephoneNumber", out telephoneNumber);
                    string mobile = null;
                    contact.TryGetValue("mobile", out mobile);
                    string co = null;
                    contact.TryGetValue("co", out co);
                    string l = null;
                    contact.TryGetValue("l", out l);
                    string st = null;
                    contact.TryGetValue("st", out st);

                    // mail is always present, since GetADUsers drops users without it.
                    emailAddress = contact["mail"];
                    contact.TryGetValue("givenName", out givenname);

                    var availableOrChanged = IsContactAvailableOrChanged(torlaNor6Folder.Items, emailAddress, givenname, title, postalCode, company,
                            department, telephoneNumber, mobile, co, l, st);
                    if (!availableOrChanged.Item1 || availableOrChanged.Item2)
                    {
                        if (availableOrChanged.Item1 && availableOrChanged.Item2)//updates contect
                        {
                            UpdateContact(torlaNor6Folder.Items, emailAddress, givenname, title, postalCode, company,
                            department, telephoneNumber, mobile, co, l, st);
                        }
                        else
                        {
                            //add into outlook
                            Microsoft.Office.Interop.Outlook.ContactItem contactItem = torlaNor6Folder.Items.Add(Type.Missing);
                            SaveContact(emailAddress, givenname, title, postalCode, company,
                            department, telephoneNumber, mobile, co, l, st, contactItem);
                        }
                    }
                }

                catch (System.Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Applies the same add-or-update rule to personal address book entries, but keyed on each
        /// entry's cn, which also becomes the contact's e-mail address. There is no per-entry try
        /// block, so an exception ends the loop and reaches SyncNowMethod's catch, which then skips
        /// the unit folder pass.
        /// </summary>
        private static void PersonalAddressBookAction(bool showPAB, List<Dictionary<string, string>> listContactsPAB, MAPIFolder torlaNor6Folder)
        {
            if (showPAB)
            {


                foreach (var contact in listContactsPAB)
                {
                    String emailAddress;
                    String givenname;
                    string title = null;
                    contact.TryGetValue("title", out title);
                    string postalCode = null;
                    contact.TryGetValue("postalCode", out postalCode);
                    string company = null;
                    contact.TryGetValue("company", out company);
                    string department = null;
                    contact.TryGetValue("department", out department);
                    string telephoneNumber = null;
                    contact.TryGetValue("telephoneNumber", out telephoneNumber);
                    string mobile = null;
                    contact.TryGetValue("mobile", out mobile);
                    string co = null;
                    contact.TryGetValue("co", out co);
                    string l = null;
                    contact.TryGetValue("l", out l);
                    string st = null;
                    contact.TryGetValue("st", out st);

                    emailAddress = contact["cn"];
                    contact.TryGetValue("givenName", out givenname);

                    var availableOrChanged = IsContactAvailableOrChanged(torlaNor6Folder.Items, emailAddress, givenname, title, postalCode, company,
                            department, telephoneNumber, mobile, co, l, st);
                    if (!availableOrChanged.Item1 || availableOrChanged.Item2)
                    {
                        if (availableOrChanged.Item1 && availableOrChanged.Item2)//updates contect
                        {
                            UpdateContact(torlaNor6Folder.Items, emailAddress, givenname, title, postalCode, company,
                            department, telephoneNumber, mobile, co, l, st);
                        }
                        else
                        {
                            //add into outlook
                            Microsoft.Office.Interop.Outlook.ContactItem contactItem = torlaNor6Folder.Items.Add(Type.Missing);
                            SaveContact(emailAddress, givenname, title, postalCode, company,
                            department, telephoneNumber, mobile, co, l, st, contactItem);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Creates one Outlook distribution list per entry from GetDistList unless an item with
        /// that name already exists; existing lists are not updated. Members come from the
        /// "|"-separated member string. A missing dictionary key or a failing member makes the
        /// inner catch skip that one list.
        /// </summary>
        private static void DistributionListAction(Application outlookObj, List<Dictionary<string, string>> listDistList, MAPIFolder torlaNor6Folder)
        {
            try
            {
                foreach (Dictionary<string, string> dic in listDistList)
                {
                    try
                    {
                        string distName = dic["cn"];

                        string[] member = dic["member"].Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        string distEmail = dic["mail"];
                        // A lookup error counts as already present; see
                        // IsDistributionListAvailable.
                        if (IsDistributionListAvailable(torlaNor6Folder.Items, distName))
                        {
                            continue;
                        }

                        Microsoft.Office.Interop.Outlook.DistListItem distributionListItem =
                            torlaNor6Folder.Items.Add(OlItemType.olDistributionListItem);

                        distributionListItem.DLName = distName;
                        foreach (string str in member)
                        {
                            Recipient recipient = outlookObj.Session.CreateRecipient(str);
                            // Resolve matches the address against the session's address books, and
                            // AddMember is called whatever Resolve returns.
                            recipient.Resolve();
                            distributionListItem.AddMember(recipient);
                        }

                        distributionListItem.Save();
                    }
                    catch (System.Exception ex)
                    {

                    }
                }

            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// "sales" gives "sales (This computer only)".
        /// </summary>
        private static string GetLocalFolderExtentionName(string folderName)
        {
            return folderName + " " + LocalFolderExtentionName;
        }
        private static string GetOriginalFolderNameAndRemoveLocalFolderExtentionName(string folderName)
        {
            return (Utility.NullToEmpty(folderName)).Replace(" " + LocalFolderExtentionName, folderName);
        }

        /// <summary>
        /// Removes Outlook contacts in mapiFolder that match no LDAP user, as judged by
        /// ContactInfo.IsIt. When Utility.IsNullOrEmpty reports the LDAP list as empty, every
        /// contact in the folder is deleted. Errors are swallowed, and contacts deleted before an
        /// error stay deleted.
        /// </summary>
        private static void CheckDeletedContacts(List<Dictionary<string, string>> ldapServerResult, MAPIFolder mapiFolder)
        {
            try
            {
                var outLookResult = GetAllContacts(mapiFolder);

                if (!Utility.IsNullOrEmpty(ldapServerResult))
                {
                    // Each LDAP user becomes a ContactInfo built from mail and givenName, or null
                    // when givenName is absent, with an empty third argument.
                    List<ContactInfo> ldapContacts = ldapServerResult.Select(p => new ContactInfo(p["mail"], p.ContainsKey("givenName") ? p["givenName"] : null, "")).ToList();
                    foreach (var contactInfo in outLookResult)
                    {
                        if (!ldapContacts.Any(p => contactInfo.IsIt(p)))
                        {
                            DeleteContact(contactInfo, mapiFolder);
                        }
                    }
                }
                else
                {
                    // An empty or null LDAP list deletes every contact in the folder.
                    foreach (var contactInfo in outLookResult)
                    {
                        DeleteContact(contactInfo, mapiFolder);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }


        /// <summary>
        /// Uses a new Outlook Application and PickFolder, which shows Outlook's folder picker, so
        /// the folder is chosen by the user. A cancelled picker passes null to the overload below.
        /// </summary>
        private static ContactInfo[] GetAllContacts()
        {
            Application outlookObj = new Application();
            NameSpace mapiNamespace = outlookObj.GetNamespace(@"MAPI");
            MAPIFolder oContactsFolder = mapiNamespace.PickFolder();
            return GetAllContacts(oContactsFolder);
        }
        private static ContactInfo[] GetAllContacts(MAPIFolder oContactsFolder)
        {

            // Restrict keeps only items whose MessageClass is exactly IPM.Contact, so distribution
            // lists and other item types are kept out of the ContactItem loop.
            string filter = "[MessageClass] = \"IPM.Contact\"";
            Items oItems = oContactsFolder.Items.Restrict(filter);

            List<ContactInfo> result = new List<ContactInfo>();

            foreach (Microsoft.Office.Interop.Outlook.ContactItem oContact in oItems)
            {
                result.Add(new ContactInfo(oContact));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Delegates to the overload below with the name, e-mail and shared-book flag carried by
        /// ContactInfo.
        /// </summary>
        private static void DeleteContact(ContactInfo contactInfo, MAPIFolder oContactsFolder)
        {
            DeleteContact(contactInfo.LastName, contactInfo.FirstName, contactInfo.Email1Address, oContactsFolder, contactInfo.ItIsSharedAddressBook);
        }

        /// <summary>
        /// Finds one matching contact and deletes it. Shared address book entries are matched on
        /// Account alone. Other entries are tried with last name, first name and e-mail, then last
        /// name and e-mail, then e-mail alone. A contact whose first name was edited in Outlook is
        /// therefore still found by the second filter. Errors are swallowed.
        /// </summary>
        private static void DeleteContact(string lastName, string firstName, string email1Address, MAPIFolder oContactsFolder, bool itIsSharedAddressBook)
        {
            try
            {
                string filter = "";
                if (itIsSharedAddressBook)
                {
                    // The Account field alone is used, with no fallback filter.
                    filter = string.Format("[Account]='{0}'", CorrectString(email1Address));
                }
                else
                {
                    filter = string.Format("[LastName]='{0}' AND [FirstName]='{1}' AND [Email1Address]='{2}'", CorrectString(lastName), CorrectString(firstName), CorrectString(email1Address));
                }
                Microsoft.Office.Interop.Outlook.ContactItem oContact = oContactsFolder.Items.Find(filter) as Microsoft.Office.Interop.Outlook.ContactItem;
                if (oContact == null && itIsSharedAddressBook == false)
                {
                    // The first name is dropped when the full match finds nothing.
                    filter = string.Format("[LastName]='{0}' AND [Email1Address]='{1}'", CorrectString(lastName), CorrectString(email1Address));
                    oContact = oContactsFolder.Items.Find(filter) as Microsoft.Office.Interop.Outlook.ContactItem;
                    if (oContact == null && itIsSharedAddressBook == false)
                    {
                        // The last attempt uses the e-mail address only.
                        filter = string.Format("[Email1Address]='{0}'", CorrectString(email1Address));
                        oContact = oContactsFolder.Items.Find(filter) as Microsoft.Office.Interop.Outlook.ContactItem;
                    }
                }
                if (oContact != null)
                {
                    // At most one item is deleted per call: the first match of the last filter
                    // tried.
                    oContact.Delete();
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Quotes a value for an Outlook Find or Restrict string literal by doubling single quotes,
        /// so "O'Neil" becomes "O''Neil". Null and empty both give "".
        /// </summary>
        private static string CorrectString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a value for an LDAP search filter in the RFC 4515 style, so '*', '(', ')', '\'
        /// and NUL match literally. Null gives "".
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? "";
            }
            // The backslash is replaced first so that the backslashes added by the later
            // replacements are not escaped again. "a*(b)" becomes "a\2a\28b\29".
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Tells whether the items already hold one whose Name equals distName, with quotes doubled
        /// for the filter.
        /// </summary>
        private static bool IsDistributionListAvailable(Microsoft.Office.Interop.Outlook.Items distListItems, string distName)
        {
            try
            {
                var distributionListItem =
               distListItems.Find(string.Format("[Name]='{0}'", CorrectString(distName)));

                if (distributionListItem != null)
                {
                    return true;
                }

                return false;
            }
            catch (System.Exception)
            {
                // Errors count as found, so a failed lookup never leads to a second list with the
                // same name.
                return true;
            }
        }

        /// <summary>
        /// Reads every xMNDistList entry visible from the server root as a dictionary with cn,
        /// member and mail. Members become "name@domain" strings joined by "|". Any error leaves
        /// the list as built so far.
        /// </summary>
        public static List<Dictionary<string, string>> GetDistList(string server, string port, string domain)
        {
            List<Dictionary<string, string>> listOfDistLists = new List<Dictionary<string, string>>();

            string ldapPath = string.Format("LDAP://{0}:{1}", server, port);
            DirectoryEntry rootObject = new DirectoryEntry(ldapPath, ManagerSetting("ManagerDN"), ManagerSetting("ManagerPassword"));
            // The path names only server and port, authentication is None from the start with no
            // retry, and the searcher keeps its default Subtree scope.
            rootObject.AuthenticationType = AuthenticationTypes.None;

            DirectorySearcher searcher = new DirectorySearcher(rootObject);
            searcher.Filter = "(objectClass=xMNDistList)";
            searcher.PropertiesToLoad.Add("cn");
            searcher.PropertiesToLoad.Add("member");
            searcher.PropertiesToLoad.Add("mail");

            try
            {
                SearchResultCollection groupSearchResultCollection = null;
                try
                {
                    // A failed search is swallowed and leaves the collection null. The foreach
                    // then throws, and the outer catch returns the list built so far, which is
                    // empty here.
                    groupSearchResultCollection = searcher.FindAll();
                }
                catch (System.Exception)
                {
                }
                foreach (SearchResult searchResult in groupSearchResultCollection)
                {
                    string value = string.Empty;
                    Dictionary<string, string> distList = new Dictionary<string, string>();

                    foreach (var property in searchResult.Properties.PropertyNames)
                    {
                        string pValue = string.Empty;
                        if (property.ToString() == "cn")
                        {
                            pValue = searchResult.Properties[property.ToString()][0].ToString();
                            value = pValue;
                            distList.Add("cn", pValue);
                        }
                        if (property.ToString() == "member")
                        {
                            pValue = string.Empty;
                            foreach (var v in searchResult.Properties[property.ToString()])
                            {
                                try
                                {
                                    // Takes the value of each member DN's first RDN and adds "@"
                                    // plus domain: "cn=alice,ou=people,ou=example,dc=torlanor"
                                    // with domain "example" yields "alice@example|". A first part
                                    // without "=" throws, and that member is skipped.
                                    var cn = v.ToString().Split(new char[] { ',' })[0].Split(new char[] { '=' })[1];
                                    pValue = pValue + cn + "@" + domain + "|";
                                }
                                catch (System.Exception ex)
                                {

                                }
                            }
                            // Removes the trailing separator: "a@example|b@example|" becomes
                            // "a@example|b@example".
                            pValue = pValue.TrimEnd(new char[] { '|' });
                            if (string.IsNullOrWhiteSpace(pValue))
                            {
                                // A list with no usable members keeps its own cn as the only
                                // member when that cn starts with "everyone@". This works only
                                // when cn was read before member in this loop, because value holds
                                // the cn only then.
                                if (value.StartsWith("everyone@"))
                                {
                                    pValue = value;
                                }
                            }
                            distList.Add("member", pValue);
                        }
                        if (property.ToString() == "mail")
                        {
                            pValue = searchResult.Properties[property.ToString()][0].ToString();
                            distList.Add("mail", pValue);
                        }
                    }
                    // Dictionaries are added even when cn, member or mail is missing.
                    listOfDistLists.Add(distList);
                }
            }
            catch (System.Exception ex)
            {
            }
            return listOfDistLists;
        }

        /// <summary>
        /// Reads the add-in's connection settings from one encrypted line in a per-user file.
        /// Returns false, with the string values emptied, when the file is missing or any step
        /// throws. Missing keys keep their defaults, and true is still returned.
        /// </summary>
        public static bool LoadUserData(out string ip, out string port, out string username, out string password, out string domain, out string baseDN, out bool showPAB, out bool showAllDomainData, out int ldapCheckingTime)
        {
            ip = port = username = password = domain = baseDN = "";
            showPAB = false;
            showAllDomainData = false;
            ldapCheckingTime = 60 * 1;
            try
            {
                string applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The file lives in the roaming ApplicationData folder of the current Windows
                // user.
                string appDataFile = Path.Combine(applicationFolder, "TorlaNor6OutlookUserData");
                if (!File.Exists(appDataFile))
                {
                    ip = port = username = password = domain = baseDN = "";
                    showPAB = false;
                    return false;
                }
                string line = null;
                string str = null;
                using (StreamReader r = new StreamReader(appDataFile))
                {
                    // Only the first line is read. The whole settings block is stored as one
                    // encrypted line and is split into lines after decryption.
                    line = r.ReadLine();
                }

                str = Crypto.DecryptStringAES(line, "<DECRYPTION_KEY>");
                // Lines have the form KEY=value. Unknown keys are ignored.
                foreach (var s in str.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    if (s.StartsWith("IPADDRESS="))
                    {
                        // Splitting on every '=' keeps only the text up to a second '=', so
                        // "DOMAIN=a=b" gives "a". PASSWORD below splits at most once so that such
                        // characters are kept.
                        ip = s.Split(new char[] { '=' })[1].Trim();
                    }
                    else if (s.StartsWith("PORT="))
                    {
                        port = s.Split(new char[] { '=' })[1].Trim();
                    }
                    else if (s.StartsWith("USERNAME="))
                    {
                        username = s.Split(new char[] { '=' })[1].Trim();
                    }
                    else if (s.StartsWith("PASSWORD="))
                    {
                        // The limit of 2 keeps everything after the first '=', and the value is
                        // not trimmed, so "PASSWORD= a=b" gives " a=b".
                        password = s.Split(new char[] { '=' }, 2)[1];
                    }
                    else if (s.StartsWith("DOMAIN="))
                    {
                        domain = s.Split(new char[] { '=' })[1].Trim();
                    }
                    else if (s.StartsWith("DN="))
                    {
                        // Replace removes every "DN=" in the line, not only the prefix.
                        baseDN = s.Replace("DN=", "").Trim();
                    }
                    else if (s.StartsWith("SHOWPAB="))
                    {
                        // bool.Parse accepts "True" or "False" in any case. Anything else throws,
                        // and the catch below then fails the whole load.
                        showPAB = bool.Parse(s.Split(new char[] { '=' })[1]);
                    }
                    else if (s.StartsWith("SHOWADD="))
                    {
                        showAllDomainData = bool.Parse(s.Split(new char[] { '=' })[1]);
                    }
                    else if (s.StartsWith("TIMEINTERVAL="))
                    {
                        // The value is in minutes, the unit StartSyncTimer expects. A non-number
                        // throws like the booleans.
                        ldapCheckingTime = int.Parse(s.Split(new char[] { '=' })[1]);
                    }
                }
            }
            catch (System.Exception)
            {
                // On failure the strings and showPAB are reset, while showAllDomainData and
                // ldapCheckingTime keep whatever was parsed before the error.
                ip = port = username = password = domain = baseDN = "";
                showPAB = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns (exists, changed) for the contact whose first e-mail address equals email.
        /// changed is only computed for a contact that exists, and stays false otherwise.
        /// </summary>
        private static Tuple<bool, bool> IsContactAvailableOrChanged(Items contactItems, string email, string givenName, string title, string postalCode, string company, string department, string telephoneNumber, string mobile, string co, string l, string st)
        {
            bool contactAlreadyExist = false;
            bool contactChanged = false;
            ContactItem contactItem = null;
            try
            {
                // Exact match on the first e-mail address. An error in Find is swallowed and
                // counts as not found, which makes callers add a new contact.
                contactItem =
               contactItems.Find(string.Format("[Email1Address]='{0}'", CorrectString(email))) as ContactItem;
            }
            catch (System.Exception ex)
            {

            }

            if (contactItem != null)
            {
                contactAlreadyExist = true;
            }
            else
            {
                contactAlreadyExist = false;
            }

            if (contactAlreadyExist)
            {
                contactChanged = IsContactChanged(contactItem, givenName, title, postalCode, company, department, telephoneNumber, mobile, co, l, st);
            }

            return new Tuple<bool, bool>(contactAlreadyExist, contactChanged);
        }

        /// <summary>
        /// Compares only the LDAP fields that are not null, and returns true at the first
        /// difference. A null LDAP value never counts as a change, matching SaveContact, which
        /// leaves such fields alone.
        /// </summary>
        private static bool IsContactChanged(ContactItem contact, string givenName, string title, string postalCode, string company, string department, string telephoneNumber, string mobile, string co, string l, string st)
        {
            if (givenName != null)
            {
                var val = contact.FullName;
                // The name is compared against FullName, which SaveContact fills from the given
                // name, ignoring spaces and case: "Ann Lee" and "annlee" count as equal.
                if (val.Replace(" ", "").ToLower() != givenName.Replace(" ", "").ToLower())
                {
                    return true;
                }
            }
            if (title != null)
            {
                if (contact.JobTitle != title)
                {
                    return true;
                }
            }
            if (postalCode != null)
            {
                if (contact.BusinessAddressPostalCode != postalCode)
                {
                    return true;
                }
            }
            if (company != null)
            {
                if (contact.CompanyName != company)
                {
                    return true;
                }
            }
            if (department != null)
            {
                if (contact.Department != department)
                {
                    return true;
                }
            }
            if (telephoneNumber != null)
            {
                var val = contact.BusinessTelephoneNumber;
                // Spaces are ignored in phone numbers, so "+1 555 0100" equals "+15550100". Other
                // characters and their order must match.
                if (val.Replace(" ", "") != telephoneNumber.Replace(" ", ""))
                {
                    return true;
                }
            }
            if (mobile != null)
            {
                var val = contact.MobileTelephoneNumber;
                if (val.Replace(" ", "") != mobile.Replace(" ", ""))
                {
                    return true;
                }
            }

            // Country, state and city are compared exactly, case included.
            if (co != null)
            {
                if (contact.BusinessAddressCountry != co)
                {
                    return true;
                }
            }
            if (st != null)
            {
                if (contact.BusinessAddressState != st)
                {
                    return true;
                }
            }
            if (l != null)
            {
                if (contact.BusinessAddressCity != l)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the person entries directly under server as dictionaries of first attribute
        /// values, keeping only entries with mail. Unless isDomainLevelOU or showAllDomainData is
        /// set, users whose mail domain differs from domain are dropped. Search errors are
        /// rethrown.
        /// </summary>
        public static List<Dictionary<string, string>> GetADUsers(string server, string admin, string password, string domain, string addressbookName, MAPIFolder currentFolder, bool isDomainLevelOU, bool showAllDomainData)
        {
            // Groups under the same path are saved into currentFolder before users are read, and
            // their errors never reach this method.
            CheckForDistributionList(server, admin, password, domain, addressbookName, currentFolder, isDomainLevelOU);
            List<Dictionary<string, string>> listOfUsers = new List<Dictionary<string, string>>();
            DirectoryEntry rootObject = new DirectoryEntry(server, admin, password);


            DirectorySearcher searcher = new DirectorySearcher(rootObject);
            searcher.Filter = "(objectClass=person)";
            // Only direct children of server are searched.
            searcher.SearchScope = System.DirectoryServices.SearchScope.OneLevel;
            searcher.PropertiesToLoad.Add("cn");
            searcher.PropertiesToLoad.Add("givenname");
            searcher.PropertiesToLoad.Add("mail");
            searcher.PropertiesToLoad.Add("co");
            searcher.PropertiesToLoad.Add("title");
            searcher.PropertiesToLoad.Add("telephoneNumber");
            searcher.PropertiesToLoad.Add("postalCode");
            searcher.PropertiesToLoad.Add("company");
            searcher.PropertiesToLoad.Add("department");
            searcher.PropertiesToLoad.Add("mobile");
            searcher.PropertiesToLoad.Add("l");
            searcher.PropertiesToLoad.Add("st");
            try
            {
                SearchResultCollection groupSearchResultCollection;
                try
                {
                    groupSearchResultCollection = searcher.FindAll();
                }
                catch (System.Exception ex)
                {
                    try
                    {
                        rootObject.AuthenticationType = AuthenticationTypes.None;
                        groupSearchResultCollection = searcher.FindAll();
                    }
                    catch (System.Exception ex1)
                    {
                        throw new System.Exception(ex1.ToString());
                    }
                }

                foreach (SearchResult searchResult in groupSearchResultCollection)
                {



                    string value = string.Empty;
                    Dictionary<string, string> user = new Dictionary<string, string>();
                    // DirectorySearcher reports property names in lower case, so "givenname" is
                    // matched as written and the later tests lower-case both sides. The stored
                    // keys keep the mixed-case names other methods look up, such as "givenName"
                    // and "postalCode".
                    foreach (var property in searchResult.Properties.PropertyNames)
                    {
                        if (property.ToString() == "mail")
                        {
                            // Only the first value of a multi-valued attribute is kept.
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("mail", value);
                        }
                        if (property.ToString() == "cn")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("cn", value);
                        }

                        if (property.ToString() == "givenname")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("givenName", value);
                        }
                        if (property.ToString() == "co")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("co", value);
                        }
                        if (property.ToString() == "title")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("title", value);
                        }

                        if (property.ToString().ToLower() == "postalCode".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("postalCode", value);
                        }

                        if (property.ToString().ToLower() == "company".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("company", value);
                        }

                        if (property.ToString().ToLower() == "department".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("department", value);
                        }

                        if (property.ToString().ToLower() == "telephoneNumber".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("telephoneNumber", value);
                        }

                        if (property.ToString().ToLower() == "mobile".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("mobile", value);
                        }

                        if (property.ToString().ToLower() == "l")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("l", value);
                        }

                        if (property.ToString().ToLower() == "st")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            user.Add("st", value);
                        }
                    }

                    // Entries without mail are dropped, since contacts are matched by e-mail
                    // address.
                    if (user.Count != 0 && user.ContainsKey("mail"))
                    {
                        if (!isDomainLevelOU && !showAllDomainData)
                        {
                            if ((user["mail"].Split(new char[] { '@' }).ElementAtOrDefault(1) ?? "").ToLower() != domain.ToLower())
                            {
                                continue;
                            }
                        }
                        listOfUsers.Add(user);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Rethrown, unlike in most methods here, so callers see search failures:
                // SyncNowMethod ends its run and GetDomainLevelOUs returns false.
                throw;
            }

            return listOfUsers;
        }

        /// <summary>
        /// Reads groupOfNames entries directly under server and hands those with members to a
        /// DistributionListService for currentFolder. Every error, including one from the service,
        /// is swallowed so that user sync goes on.
        /// </summary>
        private static void CheckForDistributionList(string server, string admin, string password, string domain,
            string addressbookName, MAPIFolder currentFolder, bool isDomainLevelOU)
        {
            DirectoryEntry rootObject = new DirectoryEntry(server, admin, password);


            DirectorySearcher searcher = new DirectorySearcher(rootObject);
            searcher.Filter = "(objectClass=groupOfNames)";
            searcher.SearchScope = System.DirectoryServices.SearchScope.OneLevel;
            searcher.PropertiesToLoad.Add("cn");
            searcher.PropertiesToLoad.Add("member");
            searcher.PropertiesToLoad.Add("mail");

            try
            {
                SearchResultCollection groupSearchResultCollection;
                try
                {
                    groupSearchResultCollection = searcher.FindAll();
                }
                catch (System.Exception ex)
                {
                    try
                    {
                        rootObject.AuthenticationType = AuthenticationTypes.None;
                        groupSearchResultCollection = searcher.FindAll();
                    }
                    catch (System.Exception ex1)
                    {
                        throw new System.Exception(ex1.ToString());
                    }
                }

                List<DistributionListObject> distributionListObjects = new List<DistributionListObject>();
                foreach (SearchResult searchResult in groupSearchResultCollection)
                {
                    string memberName = "";
                    string distEmail = "";
                    foreach (var property in searchResult.Properties.PropertyNames)
                    {
                        string memberEmail = string.Empty;
                        if (property.ToString() == "cn")
                        {
                            // cn becomes the list name. memberEmail is reset for every property,
                            // so the cn never ends up in the member string.
                            memberEmail = searchResult.Properties[property.ToString()][0].ToString();
                            memberName = memberEmail;
                        }
                        if (property.ToString() == "member")
                        {
                            foreach (Object v in searchResult.Properties[property.ToString()])
                            {
                                // Each non-empty member value, a full DN as stored on the server,
                                // is followed by ';'. Two members give "cn=a,...;cn=b,...;".
                                memberEmail = memberEmail + (Utility.IsNullOrEmpty(v.ToString()) ? "" : v.ToString() + ";");
                            }
                            distEmail = memberEmail;
                        }
                    }
                    // Groups without members are not passed on.
                    if (!Utility.IsNullOrEmpty(distEmail))
                    {
                        DistributionListObject listObject = new DistributionListObject(memberName, distEmail,
                            addressbookName, domain);
                        distributionListObjects.Add(listObject);
                    }
                }

                // The service is built for the target folder, receives all collected lists in one
                // SaveWithChecking call, and is then disposed.
                DistributionListService service = new DistributionListService(currentFolder);
                service.SaveWithChecking(distributionListObjects);
                service.Dispose();
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads person entries from the given user's personal address book as dictionaries of
        /// first attribute values. Entries are kept whether or not they have mail or cn. Any error
        /// returns the list built so far.
        /// </summary>
        public static List<Dictionary<string, string>> GetPersonalAddressbookContacts(string server, string port, string admin,
           string password, string domain, string username)
        {
            List<Dictionary<string, string>> listOfContacts = new List<Dictionary<string, string>>();

            // The path places the address book under the user's own people entry, built from
            // username and domain. Authentication is None with no retry, and the searcher keeps
            // its default Subtree scope.
            string ldapPath = string.Format("LDAP://{0}:{1}/ou=addressbook;cn={2};ou=people;ou={3};dc=torlanor", server, port, username, domain);
            DirectoryEntry rootObject = new DirectoryEntry(ldapPath, admin, password);
            rootObject.AuthenticationType = AuthenticationTypes.None;

            DirectorySearcher searcher = new DirectorySearcher(rootObject);
            searcher.Filter = "(objectClass=person)";
            searcher.PropertiesToLoad.Add("cn");
            searcher.PropertiesToLoad.Add("givenname");
            searcher.PropertiesToLoad.Add("mail");
            searcher.PropertiesToLoad.Add("co");
            searcher.PropertiesToLoad.Add("title");
            searcher.PropertiesToLoad.Add("telephoneNumber");
            searcher.PropertiesToLoad.Add("postalCode");
            searcher.PropertiesToLoad.Add("company");
            searcher.PropertiesToLoad.Add("department");
            searcher.PropertiesToLoad.Add("mobile");
            searcher.PropertiesToLoad.Add("l");
            searcher.PropertiesToLoad.Add("st");
            try
            {
                SearchResultCollection groupSearchResultCollection = null;
                try
                {
                    // A failed search leaves the collection null. The foreach below then throws,
                    // and the outer catch returns an empty list.
                    groupSearchResultCollection = searcher.FindAll();
                }
                catch (System.Exception ex)
                {
                }
                foreach (SearchResult searchResult in groupSearchResultCollection)
                {
                    string value = string.Empty;
                    Dictionary<string, string> contact = new Dictionary<string, string>();

                    foreach (var property in searchResult.Properties.PropertyNames)
                    {
                        if (property.ToString() == "cn")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("cn", value);
                        }
                        if (property.ToString() == "mail")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("mail", value);
                        }
                        if (property.ToString() == "givenname")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("givenName", value);
                        }
                        if (property.ToString() == "co")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("co", value);
                        }
                        if (property.ToString() == "title")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("title", value);
                        }

                        if (property.ToString().ToLower() == "postalCode".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("postalCode", value);
                        }

                        if (property.ToString().ToLower() == "company".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("company", value);
                        }

                        if (property.ToString().ToLower() == "department".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("department", value);
                        }

                        if (property.ToString().ToLower() == "telephoneNumber".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("telephoneNumber", value);
                        }

                        if (property.ToString().ToLower() == "mobile".ToLower())
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("mobile", value);
                        }

                        if (property.ToString().ToLower() == "l")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("l", value);
                        }

                        if (property.ToString().ToLower() == "st")
                        {
                            value = searchResult.Properties[property.ToString()][0].ToString();
                            contact.Add("st", value);
                        }
                    }
                    // Every entry is kept, even one without cn, although PersonalAddressBookAction
                    // reads cn from each.
                    listOfContacts.Add(contact);
                }
            }
            catch (System.Exception ex)
            {
            }
            return listOfContacts;
        }

        /// <summary>
        /// True only when binding with the e-mail's local part and pwd succeeds and a subtree
        /// search under adPath finds a person with exactly that mail. Any exception gives false.
        /// </summary>
        public static bool IsADAuthenticated(string adPath, string email, string pwd)
        {
            if (string.IsNullOrEmpty(pwd))
            {
                // An empty password is refused up front, because an LDAP simple bind with a name
                // but no password is an unauthenticated bind that servers may accept.
                return false;
            }

            // The bind name is the text before the first '@': "ann@example" binds as "ann".
            string username = email.Split(new char[] { '@' })[0];

            DirectoryEntry adDirectoryEntry = new DirectoryEntry(adPath, username, pwd);
            try
            {
                DirectorySearcher adDirectorySearcher = new DirectorySearcher(adDirectoryEntry);
                // The e-mail is escaped so that characters like '*' or ')' match literally and
                // cannot change the filter.
                adDirectorySearcher.Filter = "(&(objectClass=person)(mail=" + EscapeLdapFilterValue(email) + "))";
                adDirectorySearcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
                adDirectorySearcher.PropertiesToLoad.Add("mail");
                adDirectorySearcher.PropertiesToLoad.Add("cn");

                // DirectoryEntry binds lazily on this first search, so rejected credentials
                // surface here as an exception and give false. A bind that works but finds no
                // person with that mail also gives false.
                SearchResult result = adDirectorySearcher.FindOne();

                if (result == null)
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks a password in two steps: an anonymous bind finds the user's DN by cn under
        /// ldapDnString, then a simple bind with that DN and the password decides. Returns false on
        /// an empty password, a missing or ambiguous name, a rejected bind, or any other error.
        /// </summary>
        public static bool IsUserAuthenticatedAgaintsLDAP(string ldapIP, int ldapPort, string ldapDnString, string userTobeAuthenticated, string userPassword)
        {
            try
            {
                bool isValid = false;
                if (string.IsNullOrEmpty(userPassword))
                {
                    return false;
                }
                LdapConnection ldap = new LdapConnection(new LdapDirectoryIdentifier(ldapIP, ldapPort));
                // Version 3 with an anonymous bind is used only to look up the DN; the password is
                // tested by the second bind.
                ldap.SessionOptions.ProtocolVersion = 3;
                ldap.AuthType = AuthType.Anonymous;
                ldap.Bind();
                // Null when the name matches zero or several entries, in which case isValid stays
                // false.
                string distinguishedName = GetDn(ldap, ldapDnString, userTobeAuthenticated);
                if (distinguishedName != null)
                {
                    try
                    {
                        ldap.AuthType = AuthType.Basic;
                        // AuthType.Basic performs a simple bind with the DN and password. Success
                        // means the server accepted them, and a rejection throws and gives false.
                        ldap.Bind(new NetworkCredential(distinguishedName, userPassword));
                        isValid = true;

                    }
                    catch (DirectoryOperationException ex)
                    {
                        return false;
                    }
                    catch (LdapException ex)
                    {
                        return false;
                    }
                }

                return isValid;
            }

            catch (System.Exception exp)
            {
                // Errors from the anonymous bind or the DN search also give false.
                return false;
            }
        }

        /// <summary>
        /// Searches the subtree under ldapDnString for entries whose cn equals the escaped
        /// userName, and returns the DN of the single match.
        /// </summary>
        private static string GetDn(LdapConnection ldap, string ldapDnString,
            string userName)
        {
            SearchRequest req = new SearchRequest(
            ldapDnString,

            String.Format(CultureInfo.InvariantCulture, "cn={0}", EscapeLdapFilterValue(userName)),

            System.DirectoryServices.Protocols.SearchScope.Subtree,

            new string[] { });

            SearchResponse res = (SearchResponse)ldap.SendRequest(req);

            // Exactly one match is required, so an ambiguous cn is not bound as any one of its
            // entries.
            if (res.Entries.Count == 1)
            {
                return res.Entries[0].DistinguishedName;

            }

            return null;
        }
    }
}
