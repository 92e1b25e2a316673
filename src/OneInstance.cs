/*
 * Keeps one persistent object per GameObject name across scene loads. The first object with a
 * given name is kept with DontDestroyOnLoad and its name is recorded, and any later object with
 * that name destroys itself in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
public class OneInstance : MonoBehaviour {
    public static List<string> instances = null;
    void Awake()
    {
        if (instances == null)
            instances = new List<string>();
        if (instances.Contains(name))
        {
            Destroy(gameObject);
            return;
        }
            DontDestroyOnLoad(gameObject);
            instances.Add(name);
    }
}
