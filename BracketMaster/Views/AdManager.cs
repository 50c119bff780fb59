/*
 * Declares platform service interfaces: opening a store, getting a base URL, loading and showing
 * interstitial ads.
 */
using System;
using Xamarin.Forms;

namespace BracketMaster.Views
{
	public interface IOpenStore
	{
		System.Threading.Tasks.Task<bool> OpenStore();
	}

	public interface IBaseUrl
	{
		string Get();
	}

	public interface IAdvertInterstitial
	{
		void Load(String adUnit);
		void Show();
	}
}
