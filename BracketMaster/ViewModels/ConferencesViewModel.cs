/*
 * Supplies the conference list screen: a Featured group of selected active conferences and a
 * searchable pair of Active and Defunct groups. LoadConferencesCommand fetches both sets from
 * Repository, builds ConfGroups, reapplies the current search, then builds the Featured group.
 * ConfsActive and ConfsDefunct hold the full unfiltered lists. FilterConferences, called from the
 * SearchText setter and after each load, always clears ConfGroups and rebuilds it from those full
 * lists, so a narrowed result never feeds into a later search.
 */
using BracketMaster.Services;
using BracketMaster.Models;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace BracketMaster.ViewModels
{
    public class ConferencesViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only the Featured group, kept apart from ConfGroups so searching never changes it.
        /// </summary>
        public ObservableCollection<ListViewGroup<string, Conference>> ConfsTop { get; set; }
        public ObservableCollection<ListViewGroup<string, Conference>> ConfGroups { get; set; }
        public Command LoadConferencesCommand { get; set; }
        /// <summary>
        /// Full result of the last load, replaced by the repository's lists on each run; filtering
        /// reads from these and never shrinks them.
        /// </summary>
        private List<Conference> ConfsActive { get; set; }
        private List<Conference> ConfsDefunct { get; set; }
        /// <summary>
        /// Last search text, kept so a reload can reapply it.
        /// </summary>
        private string searchText = string.Empty;

        public ConferencesViewModel()
        {

            Title = "Conferences";

            ConfsActive = new List<Conference>();
            ConfsDefunct = new List<Conference>();
            ConfsTop = new ObservableCollection<ListViewGroup<string, Conference>>();
            ConfGroups = new ObservableCollection<ListViewGroup<string, Conference>>();
            LoadConferencesCommand = new Command(async () => await ExecuteLoadConferencesCommand());

        }

        async Task ExecuteLoadConferencesCommand()
        {
            // Keeps a second load from overlapping one still in progress; the finally block resets
            // IsBusy even after an exception.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                ConfsActive.Clear();
                ConfsDefunct.Clear();
                ConfGroups.Clear();
                ConfsTop.Clear();

                // Repository is asked twice, with true for the active and false for the defunct
                // conferences, awaited one after the other.
                ConfsActive = await Repository.GetConferences(true);
                ListViewGroup<string, Conference> activeGroup = new ListViewGroup<string, Conference>("Active Conferences", ConfsActive);

                ConfsDefunct = await Repository.GetConferences(false);
                ListViewGroup<string, Conference> defunctgGroup = new ListViewGroup<string, Conference>("Defunct Conferences", ConfsDefunct);
                // FilterConferences clears ConfGroups right after this, so these two groups are
                // replaced; with an empty search it recreates the same two groups.
                ConfGroups.Add(activeGroup); ConfGroups.Add(defunctgGroup);
                // A search already typed narrows the reloaded groups too.
                FilterConferences(searchText);

                List<int> topConfIds = new List<int>() { 2, 4, 5, 7, 8, 11, 29, 34, 37, 45 };
                // Featured takes active conferences whose Id is in the fixed list, in ConfsActive
                // order rather than the list's order; defunct conferences never appear here, and
                // ids with no loaded conference are skipped.
                var featuredConfs = ConfsActive.Where(e => topConfIds.Contains(e.Id));
                ListViewGroup<string, Conference> topGroup = new ListViewGroup<string, Conference>("Featured", featuredConfs);
                ConfsTop.Add(topGroup);

            }
            catch (Exception ex)
            {
                // Errors go only to debug output; a failure before Featured is built leaves
                // ConfsTop empty, since it was cleared at the start.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }  

        public string SearchText
        {
            get
            {
                return searchText;
            }

            set
            {
                // Filtering uses the incoming value before SetProperty stores it, so the field
                // still holds the old text while the filter runs.
                FilterConferences(value);

                SetProperty(ref searchText, value);
            }
        }

        private void FilterConferences(string filterText)
        {
            // Blank or whitespace-only text restores both full groups, even when one of them is
            // empty.
            if (string.IsNullOrWhiteSpace(filterText))
            {
                ConfGroups.Clear();
                ListViewGroup<string, Conference> active = new ListViewGroup<string, Conference>("Active Conferences", ConfsActive);
                ListViewGroup<string, Conference> defunct = new ListViewGroup<string, Conference>("Defunct Conferences", ConfsDefunct);
                ConfGroups.Add(active); ConfGroups.Add(defunct);
            }
            else
            {
                ConfGroups.Clear();
                string searchTerm = filterText;
                // Lower-casing both sides makes the match case-insensitive; e.g. "big" matches a
                // Name or NameShort containing "Big".
                searchTerm = searchTerm.ToLower();
                List<Conference> filteredConfsActive = ConfsActive.Where(x => x.Name.ToLower().Contains(searchTerm) || x.NameShort.ToLower().Contains(searchTerm)).ToList();
                List<Conference> filteredConfsDefunct = ConfsDefunct.Where(x => x.Name.ToLower().Contains(searchTerm) || x.NameShort.ToLower().Contains(searchTerm)).ToList();
                
                // With a search active, a group is added only if it has matches.
                if(filteredConfsActive.Count > 0)
                {
                    ListViewGroup<string, Conference> active = new ListViewGroup<string, Conference>("Active Conferences", filteredConfsActive);
                    ConfGroups.Add(active);
                }
                
                if(filteredConfsDefunct.Count > 0)
                {
                    ListViewGroup<string, Conference> defunct = new ListViewGroup<string, Conference>("Defunct Conferences", filteredConfsDefunct);
                    ConfGroups.Add(defunct);
                }

                // When nothing matches in either list, ConfGroups ends up with a single empty
                // group titled "No Conference Found".
                if (filteredConfsActive.Count == 0 && filteredConfsDefunct.Count == 0)
                {
                    ListViewGroup<string, Conference> nested = new ListViewGroup<string, Conference>("No Conference Found", new List<Conference>());
                    ConfGroups.Add(nested);
                }

                
            }
        }   

    }
     
}
