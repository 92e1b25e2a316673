/*
 * Handles App42 push notification results: success stores the notification's expiry as text in the
 * static response, and failure stores the exception text there.
 */
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp;


public class Callback : App42CallBack
{
	
	public static string response = "response";
	
	public void OnSuccess(object obj)
	{
		com.shephertz.app42.paas.sdk.csharp.pushNotification.PushNotification pushObj = (com.shephertz.app42.paas.sdk.csharp.pushNotification.PushNotification)obj;
		Debug.Log(response = pushObj.GetExpiry().ToString());
	}
	
	public void OnException(System.Exception ex)
	{
		Debug.Log("EDITEOR---"+ex.ToString());
		response=ex.ToString();
	}

}
