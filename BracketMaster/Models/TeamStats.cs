/*
 * Win, loss, final-four, championship and percentage counters for one seed number, plus that
 * seed's icon path. Only SeedNum is set by the constructor; the counters start at zero and
 * PercentStr at null.
 */
using XF = Xamarin.Forms;

namespace BracketMaster.Models {
	public class TeamStats {

		public int SeedNum { get; set; }
		public int Wins { get; set; }
		public int Losses { get; set; }
		public int FinalFours { get; set; }
		public int Championships { get; set; }
		public double Percent { get; set; }
		public string PercentStr { get; set; }

		public TeamStats(int seedNum) {
			SeedNum = seedNum;
		}

		/// <summary>
		/// Builds "seed{SeedNum}.png" from the number, e.g. "seed5.png", and adds the "Images/"
		/// prefix on UWP.
		/// </summary>
		public string IconSource {
			get {
				string strCover = $"seed{SeedNum}.png";
				if (XF.Device.RuntimePlatform == "UWP") {
					return $"Images/{strCover}";
				} else {
					return strCover;
				}
			}
		}
	}
}
