/*
 * Integration tests that change a directory through LDIF change records sent by Ldap, call Sync,
 * and then check the Outlook folders, contacts and distribution lists that result. Each test runs
 * against directory data and Outlook settings shared with the other tests. Each test that changes
 * that data undoes its changes in a finally block and syncs again, so the next test starts from
 * the same baseline. The last tests call the backend's list and authentication helpers directly.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static TorroVio.Tests.OutlookFixture;

namespace TorroVio.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one after another, never in parallel, which matters
    /// because every test here changes the same directory and mailbox.
    /// </summary>
    [Collection("Outlook")]
    public class SyncTests
    {
        /// <summary>
        /// Distinguished name of the sales OU; it sits directly under the domain OU, beside the
        /// People container.
        /// </summary>
        private const string Sales = "ou=sales,ou=example.com,dc=torlanor";

        /// <summary>
        /// xUnit injects the shared collection fixture here; the tests use it through the
        /// statically imported fixture members.
        /// </summary>
        public SyncTests(OutlookFixture outlook)
        {
        }

        [Fact]
        public void People_AreAddedUpdatedAndDeleted()
        {
            // Outlook's Find filter takes a property name in brackets, so this gets the contact
            // whose first e-mail address matches.
            ContactItem alice = (ContactItem)Folder(LDAPBackend.MainFolder).Items.Find("[Email1Address]='alice@example.com'");
            // The expected values are in the same order as the contact properties on the next
            // lines, so one array comparison checks every mapped field.
            Assert.Equal(new[] { "Alice", "Hansen", "Engineer", "+47 22 00 00 01", "+47 900 00 001", "TorlaNor AS", "Development", "Oslo", "Oslo", "Norway", "0150" },
                new[] { alice.FirstName, alice.LastName, alice.JobTitle, alice.BusinessTelephoneNumber, alice.MobileTelephoneNumber, alice.CompanyName,
                    alice.Department, alice.BusinessAddressCity, alice.BusinessAddressState, alice.BusinessAddressCountry, alice.BusinessAddressPostalCode });
            try
            {
                // LDIF with two adds and one modify; the second added entry has no givenName, and
                // the modify replaces the existing entry's title.
                Ldap("dn: cn=gina," + People + "\nchangetype: add\nobjectClass: inetOrgPerson\ncn: gina\nsn: Moe\ngivenName: Gina Moe\nmail: gina@example.com\n\n"
                    + "dn: cn=kim," + People + "\nchangetype: add\nobjectClass: inetOrgPerson\ncn: kim\nsn: Kvam\nmail: kim@example.com\n\n"
                    + "dn: cn=alice," + People + "\nchangetype: modify\nreplace: title\ntitle: Architect\n");
                Sync();
                Assert.Equal(new[] { "alice@example.com", "bob@example.com", "dave@friends.net", "gina@example.com", "kim@example.com" }, Emails(LDAPBackend.MainFolder));
                // The title is read again from the item fetched before the change, so the test
                // expects the sync to update that existing contact.
                Assert.Equal("Architect", alice.JobTitle);

                Ldap("dn: cn=gina," + People + "\nchangetype: delete\n");
                Sync();
                Assert.Equal(new[] { "alice@example.com", "bob@example.com", "dave@friends.net", "kim@example.com" }, Emails(LDAPBackend.MainFolder));
            }
            finally
            {
                // Restores the baseline: removes the remaining added entry and puts the original
                // title back; the deleted entry was already removed in the try block.
                Ldap("dn: cn=kim," + People + "\nchangetype: delete\n\ndn: cn=alice," + People + "\nchangetype: modify\nreplace: title\ntitle: Engineer\n");
                Sync();
            }
        }

        [Fact]
        public void People_OfOtherMailDomains_OnlyWithShowAllDomainData()
        {
            try
            {
                // With true as the first argument, the partner.org address is expected to appear
                // in the main folder.
                SaveSettings(true);
                Sync();
                Assert.Contains("carol@partner.org", Emails(LDAPBackend.MainFolder));
            }
            finally
            {
                SaveSettings(false);
                Sync();
            }
            // Checked after the finally block, so it runs against the restored settings and
            // confirms the address is removed again.
            Assert.DoesNotContain("carol@partner.org", Emails(LDAPBackend.MainFolder));
        }

        [Fact]
        public void People_StayWhenTheDirectoryCannotBeReachedOrAMailHasNoAtSign()
        {
            try
            {
                // These settings differ only in the extra arguments; the main folder is expected
                // to keep its three baseline addresses.
                SaveSettings(false, "1", false);
                Sync();
                Assert.Equal(new[] { "alice@example.com", "bob@example.com", "dave@friends.net" }, Emails(LDAPBackend.MainFolder));

                SaveSettings(false);
                // The replacement mail value has no '@'; after the next sync, that entry is
                // expected to be missing while the other two remain.
                Ldap("dn: cn=alice," + People + "\nchangetype: modify\nreplace: mail\nmail: alice\n");
                Sync();
                Assert.Equal(new[] { "bob@example.com", "dave@friends.net" }, Emails(LDAPBackend.MainFolder));
            }
            finally
            {
                SaveSettings(false);
                Ldap("dn: cn=alice," + People + "\nchangetype: modify\nreplace: mail\nmail: alice@example.com\n");
                Sync();
            }
        }

        [Fact]
        public void PersonalAddressBook_BecomesContacts()
        {
            try
            {
                // Personal entries live under ou=addressbook below a user's entry and carry their
                // address in cn, not in a mail attribute; the second entry has no givenName.
                Ldap("dn: cn=hank@friends.net,ou=addressbook,cn=alice," + People + "\nchangetype: add\nobjectClass: inetOrgPerson\ncn: hank@friends.net\nsn: Holm\ngivenName: Hank Holm\n\n"
                    + "dn: cn=ida@friends.net,ou=addressbook,cn=alice," + People + "\nchangetype: add\nobjectClass: inetOrgPerson\ncn: ida@friends.net\nsn: Isaksen\n");
                Sync();
                // The first entry is checked by full name; the second is only expected to be
                // present.
                Assert.Equal("Hank Holm", ((ContactItem)Folder(LDAPBackend.MainFolder).Items.Find("[Email1Address]='hank@friends.net'")).FullName);
                Assert.Contains("ida@friends.net", Emails(LDAPBackend.MainFolder));
            }
            finally
            {
                Ldap("dn: cn=hank@friends.net,ou=addressbook,cn=alice," + People + "\nchangetype: delete\n\ndn: cn=ida@friends.net,ou=addressbook,cn=alice," + People + "\nchangetype: delete\n");
                Sync();
            }
        }

        [Fact]
        public void DistributionLists_FollowTheirGroups()
        {
            MAPIFolder torlaNor6 = Folder(LDAPBackend.MainFolder);
            // Members returns a list's member addresses; a later assertion shows it returns null
            // when no list of that name exists.
            Assert.Equal(new[] { "alice@example.com", "bob@example.com" }, Members(torlaNor6, "developers"));
            try
            {
                // In LDIF, a '-' line separates operations within one modify, so bob is removed
                // and a member from the sales OU is added in a single change.
                Ldap("dn: cn=developers," + People + "\nchangetype: modify\ndelete: member\nmember: cn=bob," + People + "\n-\nadd: member\nmember: cn=erin," + Sales + "\n\n"
                    + "dn: cn=testers," + People + "\nchangetype: add\nobjectClass: groupOfNames\ncn: testers\nmember: cn=bob," + People + "\n");
                Sync();
                Assert.Equal(new[] { "alice@example.com", "erin@example.com" }, Members(torlaNor6, "developers"));
                Assert.Equal(new[] { "bob@example.com" }, Members(torlaNor6, "testers"));

                Ldap("dn: cn=testers," + People + "\nchangetype: delete\n");
                Sync();
                // After the group is deleted and synced, its distribution list is expected to be
                // gone, not left empty.
                Assert.Null(Members(torlaNor6, "testers"));
            }
            finally
            {
                // A replace with both values restores the group's original members whatever the
                // modify above left.
                Ldap("dn: cn=developers," + People + "\nchangetype: modify\nreplace: member\nmember: cn=alice," + People + "\nmember: cn=bob," + People + "\n");
                Sync();
            }
        }

        [Fact]
        public void DomainLevelOUs_BecomeAddressBookFolders()
        {
            // Domain-level OUs become subfolders of the main folder, marked to show in the Outlook
            // address book.
            MAPIFolder sales = Folder(LDAPBackend.MainFolder, "sales");
            Assert.True(sales.ShowAsOutlookAB);
            Assert.Equal(new[] { "erin@example.com" }, Emails(LDAPBackend.MainFolder, "sales"));
            Assert.Equal(new[] { "bob@example.com", "erin@example.com" }, Members(sales, "sales-team"));
            // Nested OUs become subfolders of their parent OU folder; the next assertion expects
            // no top-level folder with that name.
            Assert.Equal(new[] { "frank@example.com" }, Emails(LDAPBackend.MainFolder, "sales", "nordic"));
            Assert.Null(Folder("nordic"));
            try
            {
                Ldap("dn: ou=support,ou=example.com,dc=torlanor\nchangetype: add\nobjectClass: organizationalUnit\nou: support\n\n"
                    + "dn: cn=ivan,ou=support,ou=example.com,dc=torlanor\nchangetype: add\nobjectClass: inetOrgPerson\ncn: ivan\nsn: Ek\ngivenName: Ivan Ek\nmail: ivan@example.com\n\n"
                    + "dn: cn=jon,ou=support,ou=example.com,dc=torlanor\nchangetype: add\nobjectClass: inetOrgPerson\ncn: jon\nsn: Jensen\nmail: jon@example.com\n");
                Sync();
                Assert.Equal(new[] { "ivan@example.com", "jon@example.com" }, Emails(LDAPBackend.MainFolder, "support"));
            }
            finally
            {
                // Child entries are deleted before their OU because LDAP only deletes leaf
                // entries.
                Ldap("dn: cn=ivan,ou=support,ou=example.com,dc=torlanor\nchangetype: delete\n\ndn: cn=jon,ou=support,ou=example.com,dc=torlanor\nchangetype: delete\n\n"
                    + "dn: ou=support,ou=example.com,dc=torlanor\nchangetype: delete\n");
                Sync();
            }
            Assert.Null(Folder(LDAPBackend.MainFolder, "support"));
            // This call, given these arguments, is expected to return false.
            Assert.False(LDAPBackend.GetDomainLevelOUs("LDAP://127.0.0.1:1/ou=example.com,dc=torlanor", "", "", "example.com", true));
        }

        [Fact]
        public void GetDistList_ReturnsTheXmnDistLists()
        {
            // Each list is a dictionary of attributes; members are one string of addresses joined
            // by '|'.
            List<Dictionary<string, string>> lists = LDAPBackend.GetDistList("127.0.0.1", "3890", "example.com");
            Assert.Equal("all-staff", lists[0]["cn"]);
            Assert.Equal("all-staff@example.com", lists[0]["mail"]);
            Assert.Equal("alice@example.com|bob@example.com", lists[0]["member"]);
            Assert.Single(lists);
        }

        [Fact]
        public void Authentication_AcceptsTheRightPasswordOnly()
        {
            // Only the matching password is expected to bind.
            Assert.True(LDAPBackend.IsUserAuthenticatedAgaintsLDAP("127.0.0.1", 3890, People, "alice", "alice-secret"));
            Assert.False(LDAPBackend.IsUserAuthenticatedAgaintsLDAP("127.0.0.1", 3890, People, "alice", "bob-secret"));
            // For this LDAP path, the assertions expect false both with an empty password and with
            // the password that passes above.
            Assert.False(LDAPBackend.IsADAuthenticated("LDAP://127.0.0.1:3890/ou=example.com,dc=torlanor", "alice@example.com", ""));
            Assert.False(LDAPBackend.IsADAuthenticated("LDAP://127.0.0.1:3890/ou=example.com,dc=torlanor", "alice@example.com", "alice-secret"));
        }
    }
}
