/*
 * Forwards a click URL to every OnZenrefenClick subscriber.
 */
using System;
using UnityEngine;

public class ZenrefenHolder
{
    /// <summary>
    /// The empty starting handler lets CallZenrefen run with no subscribers.
    /// </summary>
    public static event Action<string> OnZenrefenClick = (url =>
    {
        /*do nothing*/
    });
    
    public static void CallZenrefen(string url)
    {
        OnZenrefenClick(url);
    }
}
