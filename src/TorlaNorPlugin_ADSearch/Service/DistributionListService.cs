/*
 * Synchronizes the distribution list items in one Outlook folder with a desired set of lists.
 * SaveWithChecking reads the existing lists and deletes those whose name is absent from the
 * desired set. It then creates lists not yet present. For lists present on both sides, it adds and
 * removes members by comparing emails and saves only the changed items. Lists are matched by Name
 * and members by Email, both with case-sensitive equality. Public operations do nothing, or return
 * null, when CurrentFolder is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVio.Models;
using Microsoft.Office.Interop.Outlook;

namespace TorroVio.Service
{
    class DistributionListService : IDisposable
    {
        _Application outlookObj;

        public DistributionListService(MAPIFolder currentFolder)
        {
            // Requires Globals.ThisAddIn to be assigned before construction.
            outlookObj = Globals.ThisAddIn.Application;
            this.CurrentFolder = currentFolder;

        }
        public MAPIFolder CurrentFolder { get; set; }

        private List<DistributionListObject> GetAllDistributionList()
        {
            if (!Check())
                return null;
            List<DistributionListObject> allDls = new List<DistributionListObject>();

            // Keeps only distribution list items; contacts and other item types in the folder are
            // skipped. OfType yields a lazy sequence, not null.
            var items = CurrentFolder.Items.OfType<DistListItem>();
            if (items != null)
            {
                foreach (DistListItem item in items)
                {
                    try
                    {
                        // Each wrapper reads all members of the item at construction; any
                        // exception propagates to the caller.
                        allDls.Add(new DistributionListObject(item));
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    
                }

            }
            return allDls;
        }

        public DistributionListObject Save(DistributionListObject distributionListObject)
        {
            if (!Check())
                return null;
            // Creates a new distribution list item in the current folder and names it after the
            // model.
            DistListItem newDlObj = CurrentFolder.Items.Add(OlItemType.olDistributionListItem);

            newDlObj.DLName = distributionListObject.Name;
            // Each member email is resolved through the session and added. DistributionItems must
            // not be null here.
            foreach (string email in distributionListObject.DistributionItems.Select(p => p.Email))
            {
                var newRecObj = AddRecipient(email);
                newDlObj.AddMember(newRecObj);
            }
            newDlObj.Save();
            // Links the saved item back to the model so later calls can update it.
            distributionListObject.DistListItem = newDlObj;
            return distributionListObject;
        }

        public void SaveWithChecking(DistributionListObject distributionList)
        {
            this.SaveWithChecking(new List<DistributionListObject> { distributionList });
        }

        public void SaveWithChecking(List<DistributionListObject> newdistributionLists)
        {
            if (!Check())
                return;
            // Existing lists are read before any change. Example: the folder holds A and B and the
            // desired set is A and C. B is deleted, C is created through Save, and only A reaches
            // the member comparison.
            var oldistributionLists = GetAllDistributionList();
            // The list overload of IsNullOrEmpty treats null as empty, so this returns early when
            // both sides have nothing.
            if (newdistributionLists.IsNullOrEmpty() && oldistributionLists.IsNullOrEmpty())
                return;
            //check for whether there are any distributionlist that is deleted
            oldistributionLists = DeleteIfNotExistsInthisList(newdistributionLists, oldistributionLists);

            //check for uers->setting->addressbook->distributionlist with new distribution lists
            newdistributionLists = AddIfNotExistsInthisList(newdistributionLists, oldistributionLists);

            //check for changes in members of the distribution lists
            CheckForIfMembersChange(newdistributionLists, oldistributionLists);

            //dispose all n clean
            if (oldistributionLists != null)
                oldistributionLists.ForEach(p => p.Dispose());
            // Both sets are disposed after syncing, which drops their Outlook item and recipient
            // references.
            if (newdistributionLists != null)
                newdistributionLists.ForEach(p => p.Dispose());
            oldistributionLists = null;
            newdistributionLists = null;
        }

        private bool Check()
        {
            return !(this.CurrentFolder == null);
        }
        /// <summary>
        /// Returns only the desired lists that already exist. New ones are saved to Outlook and
        /// left out, so the member comparison receives exactly the lists that exist on both sides.
        /// </summary>
        private List<DistributionListObject> AddIfNotExistsInthisList(List<DistributionListObject> newdistributionLists, List<DistributionListObject> olddistributionLists)
        {
            var result = new List<DistributionListObject>();
            newdistributionLists.ForEach(p =>
            {
                if (!olddistributionLists.Any(q => q.Name == p.Name))
                    p = Save(p);//add new ones
                else
                    result.Add(p);
            });
            return result;
        }
        static object _CheckLock = new object();
        /// <summary>
        /// For each existing list, it takes the desired list of the same name. It adds members
        /// whose email is missing and removes members whose email is absent from the desired list.
        /// The Outlook item is saved once, and only if something changed. Example: old {a,b} and
        /// new {b,c} add c, remove a, then save.
        /// </summary>
        private void CheckForIfMembersChange(List<DistributionListObject> newdistributionLists, List<DistributionListObject> oldistributionLists)
        {
            oldistributionLists.ForEach(oldDls =>
            {

                bool shouldSave = false;
                var newdDisItems = newdistributionLists.FirstOrDefault(q => q.Name == oldDls.Name).DistributionItems;
                //check for membes in new list that is not in old list
                newdDisItems.ForEach(newItem =>
                {
                    //no samme email ->needs to be added
                    if (!oldDls.DistributionItems.Any(s => s.Email == newItem.Email))
                    {
                        var to = AddRecipient(newItem.Email);
                        oldDls.DistListItem.AddMember(to);

                        // The added member is also recorded in memory. Its email matches the
                        // desired list, so the removal pass below keeps it.
                        oldDls.DistributionItems.Add(new DistributionListItemObject(to));
                        shouldSave = true;
                    }
                });
                //check for members in old list that is not in new list
                oldDls.DistributionItems.ToList().ForEach(oldItem =>
                {
                    //no samme email -> should be removed
                    if (!newdDisItems.Any(s => s.Email == oldItem.Email))
                    {
                        oldDls.DistListItem.RemoveMember(oldItem.Recipient);
                        oldDls.DistributionItems.Remove(oldItem);
                        shouldSave = true;
                    }
                });
                if (shouldSave)
                {
                    oldDls.DistListItem.Save();
                }
            });
        }

        /// <summary>
        /// Deletes from Outlook each existing list whose name is not in the desired set; deletion
        /// failures are ignored. Returns the existing lists whose names are also desired.
        /// </summary>
        private List<DistributionListObject> DeleteIfNotExistsInthisList(List<DistributionListObject> newdistributionLists, List<DistributionListObject> oldistributionLists)
        {
            var result = new List<DistributionListObject>();

            oldistributionLists.ForEach(p =>
            {
                if (!newdistributionLists.Any(q => q.Name == p.Name))
                {
                    try
                    {
                        p.DistListItem.Delete();
                    }
                    catch (Exception)
                    {

                    }
                    
                }
                else
                    result.Add(p);
            });
            return result;
        }

        /// <summary>
        /// Creates a recipient through the folder's session and asks Outlook to resolve it against
        /// the address book. The resolution result is not checked, so the recipient is returned
        /// either way.
        /// </summary>
        private Recipient AddRecipient(string email)
        {
            var addressBookEntry = this.CurrentFolder.Session.CreateRecipient(email);
            addressBookEntry.Resolve();
            return addressBookEntry;
        }

        /// <summary>
        /// Only drops the folder and application references.
        /// </summary>
        public void Dispose()
        {
            this.CurrentFolder = null;
            this.outlookObj = null;


        }
    }
}
