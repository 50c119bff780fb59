/*
 * Bundles a search's filters with its result list and count. A new instance holds a null list and
 * a count of -1, which sets it apart from a search that returned 0 games.
 */
using System.Collections.Generic;

namespace BracketMaster.Models {
    public class GameSearchResults {
        /// <summary>
        /// Fixed record limit of 250.
        /// </summary>
        public readonly int maxRecords = 250;

        public GameSearch GameSearch { get; set; }

        public List<Game> Games { get; set; }
        public int ResultCount { get; set; }

        public GameSearchResults() {
            GameSearch = new GameSearch();
            Games = null;
            ResultCount = -1;
        }
    }
}
