/*
 * Represents one distribution list member, built either from an Outlook Recipient or from an LDAP
 * distinguished name. For a Recipient, the email is taken from its address. For an LDAP name, the
 * cn part becomes the email, with the domain appended when it has no @. CreateListWithDistListItem
 * wraps every member of an Outlook distribution list item this way. Dispose only drops the
 * Recipient reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace TorroVio.Models
{
    public class DistributionListItemObject : IDisposable
    {
        public DistributionListItemObject(Recipient recipient)
        {
            Email = recipient.Address;
            this.AddressBookName = "";
            this.Domain = "";
            this.Recipient = recipient;
        }

        public DistributionListItemObject(string ldapValue, string addressBookName, string domainName)
        {
            this.AddressBookName = addressBookName;
            this.Domain = domainName;
            if (string.IsNullOrEmpty(ldapValue))
                return;
            // Example: "cn=jdoe,ou=Staff,dc=corp" splits into three parts, and only the part whose
            // key is exactly "cn" (case-sensitive) is used. If several cn parts appear, the last
            // one wins.
            var ldap = ldapValue.Split(',').ToList();
            if (ldap == null)
                return;
            ldap.ForEach(p =>
            {
                var arr = p.Split('=');
                switch (arr[0])
                {
                    
                    case "cn":
                        Email = arr[1];
                        if (!Email.Contains("@") && !string.IsNullOrEmpty(domainName))
                        {
                            this.Email = string.Format("{0}@{1}", Email, Domain);
                        }                        
                        break;
                }
            });
        }

        public string AddressBookName { get; set; }
        public string Email{ get; set; }

        public String Domain { get; set; }
        public Recipient Recipient { get; set; }

        public static List<DistributionListItemObject> CreateListWithDistListItem(DistListItem distListItem)
        {
            List<DistributionListItemObject> dlistItemList = new List<DistributionListItemObject>();
            // Outlook member indexes are 1-based, so the loop runs from 1 through MemberCount
            // inclusive.
            for (int i = 1; i <= distListItem.MemberCount; i++)
            {
                Recipient aRecipient = distListItem.GetMember(i);
                dlistItemList.Add(new DistributionListItemObject(aRecipient));
            }
            return dlistItemList;
        }


        public void Dispose()
        {
            this.Recipient = null;

        }
    }
}
