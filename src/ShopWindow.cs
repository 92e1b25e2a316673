/*
 * Exposes itself through a static instance and holds coin and heart object arrays.
 */
using UnityEngine;

public class ShopWindow : MonoBehaviour {
	public static ShopWindow instance;
	public GameObject[] coinsObjects;
	public GameObject[] heartsObjects;

	void Awake () {
		instance = this;
	}
	
	void Start () {
	
	}
    void Update () {
	
    }
}
