/*
 * Holds static state shared through the class: a public list of UserRank entries that starts
 * empty, a private UserRank and an int userPlace.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

public class ParceDataWS : MonoBehaviour {
    public static List<UserRank> users = new List<UserRank>();
    private static UserRank user;
    public static int userPlace;

	void Start () {
	}
	
	void Update () {
	
	}


    public static void InitUsers()
    {
    }
}
