/*
 * Models a named distribution list in one of two ways. It either wraps an existing Outlook
 * DistListItem, whose members are read at construction, or it parses a semicolon-separated string
 * of LDAP names into member objects. DistListItem links the model to its stored Outlook item so
 * the service can later update, save or delete it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace TorroVio.Models
{
    public class DistributionListObject:IDisposable
    {
        public DistributionListObject(DistListItem distListItem)
        {
            this.Name = distListItem.Subject;
            // The item's Categories is kept as AddressBookName, and its DLName as DomainName.
            this.AddressBookName = distListItem.Categories;
            this.DomainName = distListItem.DLName;
            this.DistributionItems = DistributionListItemObject.CreateListWithDistListItem(distListItem);
            this.DistListItem = distListItem;
        }

        public DistributionListObject(string name, string ldapValues, string addressBookName, string domainName)
        {
            this.Name = name;
            this.AddressBookName = addressBookName;
            this.DomainName = domainName;

            // When ldapValues is null or empty, DistributionItems stays null.
            if (!String.IsNullOrEmpty(ldapValues))
            {
                // Empty entries are dropped, so "a;;b" yields two members.
                var ldapValuesList = ldapValues.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                this.DistributionItems = ldapValuesList.Select(p => new DistributionListItemObject(p, addressBookName, domainName)).ToList();
            }
        }
        public string Name { get; set; }

        public string AddressBookName { get; set; }

        public String DomainName { get; set; }

        public List<DistributionListItemObject> DistributionItems { get; set; }

        public DistListItem DistListItem { get; set; }


        /// <summary>
        /// Disposes each member, drops the item and list references, then forces a garbage
        /// collection.
        /// </summary>
        public void Dispose()
        {
            if (DistributionItems != null)
                this.DistributionItems.ForEach(p => p.Dispose());
            DistListItem = null;
            this.DistributionItems = null;
            GC.Collect();
        }
    }
}
