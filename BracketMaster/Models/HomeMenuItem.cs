/*
 * Menu entry pairing a MenuItemType id and a title with an icon path that depends on the platform.
 */
using XF = Xamarin.Forms;

namespace BracketMaster.Models
{
    public class HomeMenuItem
    {

		private string iconSource = string.Empty;
		public MenuItemType Id { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// The setter stores the raw file name and the getter adds "Images/" on UWP, so setting
		/// "home.png" reads back as "Images/home.png" there.
		/// </summary>
		public string IconSource {
            get {
				if (XF.Device.RuntimePlatform == "UWP") {
					return $"Images/{iconSource}";
				} else {
					return iconSource;
				}
            }
            set {
                iconSource = value;
            }
        }
    }
}
