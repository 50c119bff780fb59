/*
 * Generic version of a keyed group: an observable collection of T labelled with a key of type K.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BracketMaster.Models {
	public class ListViewGroup<K, T> : ObservableCollection<T> {

		public K Key { get; protected set; }

		public ListViewGroup(K key, IEnumerable<T> items)
			: base()
		{
			this.Key = key;

			// Filling the underlying Items list raises no per-item change events.
			foreach (var c in items) {
				this.Items.Add(c);
			}
		}
	}
}
