/*
 * Update sets a z rotation that swings between -11 and 11 degrees over time.
 */
using UnityEngine;

public class SyreVexAnim : MonoBehaviour
{
	float rotateSpeed = 11f; 
	void Awake()
	{
		Destroy(gameObject);
	}
	void Update () {
		transform.rotation = Quaternion.Euler(0, 0, Mathf.PingPong(Time.time *rotateSpeed, 22.0f)-11f);
}
	}
