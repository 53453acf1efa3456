// The example host: does Outlook's part for the add-in and no more. It loads the add-in as Outlook
// would, then reads commands: settings (press the ribbon's "ldap setting" button), list (print the
// Contacts folder tree) and quit.
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using TorroVio;

namespace OutlookHost
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            // The add-in gets this same factory, and the "settings" command later searches it for
            // the ribbon button, so the button pressed is the one the add-in made.
            Factory factory = new Factory();
            ThisAddIn addIn = new ThisAddIn(factory);
            Application application = new Application();
            // Load builds the ribbons and raises Startup, so the add-in's first sync runs before
            // the first prompt.
            addIn.Load(application);

            Console.WriteLine("Commands: settings, list, quit");
            string line;
            // Stops on "quit" or at the end of input. Any other line is ignored.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim() == "settings")
                {
                    // First throws if no ribbon button has exactly this label.
                    factory.GetRibbonFactory().Controls.OfType<RibbonButton>().First(p => p.Label == "ldap setting").PerformClick();
                }
                else if (line.Trim() == "list")
                {
                    PrintFolder(application.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts), "");
                }
            }
            // Runs on "quit" and at the end of input alike.
            addIn.Unload();
        }

        static void PrintFolder(MAPIFolder folder, string indent)
        {
            Console.WriteLine("{0}{1}{2}", indent, folder.Name, folder.ShowAsOutlookAB ? " (address book)" : "");
            // An item that is neither a contact nor a distribution list prints nothing.
            foreach (object item in folder.Items)
            {
                ContactItem contact = item as ContactItem;
                if (contact != null)
                {
                    Console.WriteLine("{0}  {1} <{2}>: {3}; phone {4}, mobile {5}; {6}, {7}; {8}, {9}, {10} {11}", indent,
                        contact.FullName, contact.Email1Address, contact.JobTitle, contact.BusinessTelephoneNumber,
                        contact.MobileTelephoneNumber, contact.CompanyName, contact.Department, contact.BusinessAddressCity,
                        contact.BusinessAddressState, contact.BusinessAddressCountry, contact.BusinessAddressPostalCode);
                }
                DistListItem list = item as DistListItem;
                if (list != null)
                {
                    // Members are numbered from 1, so a list of three reads members 1 to 3.
                    Console.WriteLine("{0}  list {1}: {2}", indent, list.DLName,
                        String.Join(", ", Enumerable.Range(1, list.MemberCount).Select(i => list.GetMember(i).Address)));
                }
            }
            foreach (MAPIFolder child in folder.Folders)
            {
                // Each subfolder is indented two spaces more than its parent.
                PrintFolder(child, indent + "  ");
            }
        }
    }
}
