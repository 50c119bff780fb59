/*
 * Builds the navigation menu: a fixed list of items, each tying a menu type to a title and icon,
 * is bound to the list view, and picking an item asks the application's main page to navigate to
 * that item's menu type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BracketMaster.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
	[DesignTimeVisible(false)]
	public partial class MenuPage : ContentPage
	{
		readonly List<HomeMenuItem> menuItems;
		/// <summary>
		/// Evaluated on each use; it is null when the application's main page is not a MainPage.
		/// </summary>
		MainPage RootPage => Application.Current.MainPage as MainPage;
		public MenuPage()
		{
			this.InitializeComponent();
			menuItems = new List<HomeMenuItem>
			{
				new HomeMenuItem {Id = MenuItemType.Teams, Title="Teams", IconSource="teams.png" },
				new HomeMenuItem {Id = MenuItemType.Years, Title="Years", IconSource="years.png" },
				new HomeMenuItem {Id = MenuItemType.Picks, Title="Picks", IconSource="picks.png" },
				new HomeMenuItem {Id = MenuItemType.Sim, Title="Simulate", IconSource="simulate.png" },
				new HomeMenuItem {Id = MenuItemType.MonteCarlo, Title="Monte Carlo", IconSource="monte_carlo.png" },
				new HomeMenuItem {Id = MenuItemType.Trends, Title="Trends", IconSource="trends.png" },
				new HomeMenuItem {Id = MenuItemType.Performance, Title="Performance", IconSource="performance.png" },
				new HomeMenuItem {Id = MenuItemType.Seeds, Title="Seeds", IconSource="seeds.png" },
				new HomeMenuItem {Id = MenuItemType.Confs, Title="Conferences", IconSource="conferences.png" },
				new HomeMenuItem {Id = MenuItemType.GameSearch, Title="Game Search", IconSource="search.png" },
				new HomeMenuItem {Id = MenuItemType.Articles, Title="Articles", IconSource="articles.png" },
				new HomeMenuItem {Id = MenuItemType.Help, Title="Help", IconSource="help.png" },
                new HomeMenuItem {Id = MenuItemType.About, Title="About", IconSource="about.png" }
			};

			ListViewMenu.ItemsSource = menuItems;
			// The first entry, Teams, is selected before the handler is attached, so this
			// selection does not trigger navigation.
			ListViewMenu.SelectedItem = menuItems[0];
			ListViewMenu.ItemSelected += async (sender, e) =>
			{
				// Events with no selected item are ignored rather than cast.
				if (e.SelectedItem == null) return;
				var homeMenuItemId = ((HomeMenuItem)e.SelectedItem).Id;
				// The enum id is passed as its integer value, and the handler awaits the
				// navigation.
				await RootPage.NavigateFromMenu((int)homeMenuItemId);
			};
		}
	}
}
