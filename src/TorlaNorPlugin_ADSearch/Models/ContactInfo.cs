/*
 * Carries a contact's e-mail address and first and last name, copied from an Outlook ContactItem
 * or given directly. Two contacts count as the same person when their e-mail addresses match,
 * ignoring case.
 */
using System;
using Microsoft.Office.Interop.Outlook;

namespace TorroVio.Models
{
    public class ContactInfo
    {
        public ContactInfo(string email1Address, string firstName, string lastName)
        {
            this.Email1Address = email1Address;
            this.FirstName = firstName;
            this.LastName = lastName;
        }

        public ContactInfo(ContactItem contactItem)
            : this(contactItem.Email1Address, contactItem.FirstName, contactItem.LastName)
        {
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email1Address { get; set; }

        public bool ItIsSharedAddressBook { get; set; }

        /// <summary>
        /// Two null addresses count as equal. A null other throws.
        /// </summary>
        public bool IsIt(ContactInfo other)
        {
            return String.Equals(this.Email1Address, other.Email1Address, StringComparison.OrdinalIgnoreCase);
        }
    }
}
