// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): no package of it can be had here.
// Only the members that the add-in calls; the one store of this process keeps its folders and items in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderContacts = 10
    }

    public enum OlItemType
    {
        olDistributionListItem = 7
    }

    public interface _Application
    {
    }

    public class Application : _Application
    {
        private static readonly NameSpace session = new NameSpace();

        public NameSpace Session
        {
            get { return session; }
        }

        public NameSpace GetNamespace(string type)
        {
            return session;
        }
    }

    public class NameSpace
    {
        private readonly Folder contacts;

        internal NameSpace()
        {
            this.contacts = new Folder("Contacts", null, this);
        }

        /// <summary>
        /// Outlook returns the default folder of the requested type. This stub ignores the type and
        /// always returns Contacts.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            return this.contacts;
        }

        // Outlook asks the user for a folder; here the user always picks the default Contacts folder.
        public MAPIFolder PickFolder()
        {
            return this.contacts;
        }

        public Recipient CreateRecipient(string recipientName)
        {
            return new Recipient(recipientName);
        }
    }

    public class Recipient
    {
        internal Recipient(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }

        /// <summary>
        /// Outlook checks the name against its address books and can return false. This stub always
        /// succeeds and takes the name itself as the address.
        /// </summary>
        public bool Resolve()
        {
            this.Address = this.Name;
            return true;
        }
    }

    public abstract class MAPIFolder
    {
        private readonly MAPIFolder parent;

        internal MAPIFolder(string name, MAPIFolder parent, NameSpace session)
        {
            this.Name = name;
            this.parent = parent;
            this.Session = session;
            this.Folders = new Folders(this);
            this.Items = new Items(this, new List<object>());
        }

        public string Name { get; private set; }

        public string FolderPath
        {
            // The top folder gives \\Contacts with no store name. Outlook puts the store's name
            // after the two backslashes.
            get { return (this.parent == null ? "\\" : this.parent.FolderPath) + "\\" + this.Name; }
        }

        public Folders Folders { get; private set; }

        public Items Items { get; private set; }

        public bool ShowAsOutlookAB { get; set; }

        public NameSpace Session { get; private set; }

        public void Delete()
        {
            this.parent.Folders.Remove(this);
        }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(string name, MAPIFolder parent, NameSpace session)
            : base(name, parent, session)
        {
        }
    }

    public class Folders : IEnumerable
    {
        private readonly MAPIFolder owner;
        private readonly List<MAPIFolder> list = new List<MAPIFolder>();

        internal Folders(MAPIFolder owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The type argument is ignored, and a name already in use gives a second folder of that
        /// name, where Outlook raises an error.
        /// </summary>
        public MAPIFolder Add(string name, object type)
        {
            Folder folder = new Folder(name, this.owner, this.owner.Session);
            lock (this.list)
            {
                this.list.Add(folder);
            }
            return folder;
        }

        internal void Remove(MAPIFolder folder)
        {
            lock (this.list)
            {
                this.list.Remove(folder);
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (this.list)
            {
                return this.list.ToArray().GetEnumerator();
            }
        }
    }

    public class Items : IEnumerable
    {
        private readonly MAPIFolder folder;
        private readonly List<object> list;

        internal Items(MAPIFolder folder, List<object> list)
        {
            this.folder = folder;
            this.list = list;
        }

        public dynamic Add(object type)
        {
            if (type is OlItemType && (OlItemType)type == OlItemType.olDistributionListItem)
            {
                return new DistListItem(this.folder);
            }
            return new ContactItem(this.folder);
        }

        public object Find(string filter)
        {
            return this.Snapshot().FirstOrDefault(Matches(filter));
        }

        public Items Restrict(string filter)
        {
            return new Items(this.folder, this.Snapshot().Where(Matches(filter)).ToList());
        }

        public IEnumerator GetEnumerator()
        {
            return this.Snapshot().GetEnumerator();
        }

        internal void Join(object item)
        {
            lock (this.list)
            {
                if (!this.list.Contains(item))
                {
                    this.list.Add(item);
                }
            }
        }

        internal void Leave(object item)
        {
            lock (this.list)
            {
                this.list.Remove(item);
            }
        }

        private object[] Snapshot()
        {
            lock (this.list)
            {
                return this.list.ToArray();
            }
        }

        // Filters as Outlook takes them: [Property]='value' ('' for a quote) or [Property] = "value", joined by AND.
        private static Func<object, bool> Matches(string filter)
        {
            // Only [Property]=value terms are picked out and the rest of the filter is ignored, so
            // an OR between terms still acts as AND, unlike in Outlook.
            List<Match> terms = Regex.Matches(filter, @"\[(\w+)\]\s*=\s*(?:'((?:[^']|'')*)'|""([^""]*)"")").Cast<Match>().ToList();
            return item => terms.All(term =>
            {
                PropertyInfo property = item.GetType().GetProperty(term.Groups[1].Value);
                string value = term.Groups[2].Success ? term.Groups[2].Value.Replace("''", "'") : term.Groups[3].Value;
                return property != null && string.Equals(Convert.ToString(property.GetValue(item)), value, StringComparison.OrdinalIgnoreCase);
            });
        }
    }

    public abstract class OutlookItem
    {
        private readonly MAPIFolder folder;

        internal OutlookItem(MAPIFolder folder, string messageClass)
        {
            this.folder = folder;
            this.MessageClass = messageClass;
        }

        public string MessageClass { get; private set; }

        public void Save()
        {
            this.folder.Items.Join(this);
        }

        public void Delete()
        {
            this.folder.Items.Leave(this);
        }
    }

    public class ContactItem : OutlookItem
    {
        internal ContactItem(MAPIFolder folder)
            : base(folder, "IPM.Contact")
        {
        }

        // Outlook splits a full name into its parts and reads it back joined.
        public string FullName
        {
            get { return string.Join(" ", new[] { this.FirstName, this.MiddleName, this.LastName }.Where(p => p != "")); }
            set
            {
                string[] parts = (value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                this.FirstName = parts.Length > 0 ? parts[0] : "";
                this.MiddleName = parts.Length > 2 ? string.Join(" ", parts, 1, parts.Length - 2) : "";
                this.LastName = parts.Length > 1 ? parts[parts.Length - 1] : "";
            }
        }

        public string Title { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string MiddleName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string Email1Address { get; set; } = "";
        public string JobTitle { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string Department { get; set; } = "";
        public string BusinessTelephoneNumber { get; set; } = "";
        public string MobileTelephoneNumber { get; set; } = "";
        public string BusinessAddressCity { get; set; } = "";
        public string BusinessAddressState { get; set; } = "";
        public string BusinessAddressCountry { get; set; } = "";
        public string BusinessAddressPostalCode { get; set; } = "";
    }

    public class DistListItem : OutlookItem
    {
        private readonly List<Recipient> members = new List<Recipient>();

        internal DistListItem(MAPIFolder folder)
            : base(folder, "IPM.DistList")
        {
        }

        public string DLName { get; set; } = "";

        public string Subject
        {
            get { return this.DLName; }
        }

        public string Categories { get; set; } = "";

        public int MemberCount
        {
            get { return this.members.Count; }
        }

        public Recipient GetMember(int index)
        {
            return this.members[index - 1];
        }

        public void AddMember(Recipient recipient)
        {
            this.members.Add(recipient);
        }

        public void RemoveMember(Recipient recipient)
        {
            this.members.RemoveAll(p => p.Address == recipient.Address);
        }
    }

    public class Inspector
    {
    }

    public class Explorer
    {
    }
}
