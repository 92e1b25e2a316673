/*
 * Calls the Parse cloud function getUsers with fixed paging parameters. It logs each key and value
 * of the first returned user, or logs the inner error messages if the call is cancelled or
 * faulted.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

	using Parse;

public class parseTest : MonoBehaviour {
	// Use this for initialization
	void Start () {	

		IDictionary<string, object> rankParam = new Dictionary<string, object> {
			{ "username", "100000001" },
			{ "skip", "300" },
			{ "limit", "50" },
			{ "mode", "1" }
		};
		ParseCloud.CallFunctionAsync<IEnumerable<object>>("getUsers", rankParam).ContinueWith(t => {
			if (t.IsCanceled || t.IsFaulted) {
				foreach (var e in t.Exception.InnerExceptions) {
					Debug.LogError(e.Message);
				}
			} else {
				IEnumerable<object> result = t.Result;
				
				foreach(var v in result)
				{
				try
				{
					// An element that is not a ParseUser throws here, and its message is logged.
					var Usertop = (ParseUser)v;					
					
					foreach (string key in Usertop.Keys)
					{
						Debug.Log("" + key + " = " + Usertop[key]);
					}
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message);
				}
					
					// Leaves the loop after the first element.
					break;
				}
			}
		});
}
	
	// Update is called once per frame
    void Update () {
	
	}


}	
