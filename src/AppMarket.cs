/*
 * Opens an app's store page: the app id is put into a URL for the chosen store, and the URL is
 * handed to Application.OpenURL. FullUrl passes the id through as the complete URL.
 */
using UnityEngine;

public class AppMarket
{
	public enum MarketType { GooglePlay, IOS, Samsung, FullUrl }
	
	public static void Open(string appId, MarketType marketType)
	{
		switch (marketType)
		{
			case MarketType.GooglePlay:
				Application.OpenURL(string.Format("market://details?id={0}", appId));
				break;
				
			case MarketType.IOS:
				Application.OpenURL(string.Format("http://itunes.apple.com/app/{0}", appId));
				break;
					
			case MarketType.Samsung:
				Application.OpenURL(string.Format("samsungapps://ProductDetail/{0}", appId));
				break;
				
			case MarketType.FullUrl:
				Application.OpenURL(appId);
				break;
		}
	}
}
