/*
 * Pairs any reference-type entity with a few integer and weighted totals and a dictionary of
 * tournament results keyed by int. All totals start at zero and the dictionary starts empty, so
 * callers can add to them without null checks.
 */
using System;
using System.Collections.Generic;

namespace BracketMaster.Models
{
	public class EntityHistory<T> where T : class
	{
		public T Entity { get; set; }
		public int BEST { get; set; }
		public double BEST_Weighted { get; set; }
		public int BEST_wRounded { get; set; }
		public int PTP { get; set; }

		public Dictionary<int, TourneyResult> TeamTourneyResults { get; set; }

        public EntityHistory(T entity)
        {
			Entity = entity;
			BEST = 0;
			BEST_Weighted = 0.0;
			BEST_wRounded = 0;
			PTP = 0;
			TeamTourneyResults = new Dictionary<int, TourneyResult>();
        }
		public override string ToString()
		{
			// Prints PTP, BEST and the rounded weighted value; BEST_Weighted itself is not shown.
			return String.Format($"PTP: {PTP}  BEST: {BEST}  BESTw: {BEST_wRounded}");
		}
	}
}
