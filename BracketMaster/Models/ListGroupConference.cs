/*
 * Observable list of conferences under a string key, used as one group of a grouped list.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace BracketMaster.Models {
	public class ListGroupConference : ObservableCollection<Conference> {

		public string Key { get; protected set; }

		public ListGroupConference(string key, List<Conference> items)
			: base()
		{
			this.Key = key;

			// Items are added to the underlying Items list, so filling the group does not raise a
			// CollectionChanged event for each one.
			foreach (var c in items) {
				this.Items.Add(c);
			}
		}
	}
}
