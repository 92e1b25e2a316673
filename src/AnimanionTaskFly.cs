using UnityEngine;

/// <summary>
/// Plays the "taskComplidet" clip from the legacy Animation component at start.
/// </summary>
public class AnimanionTaskFly : MonoBehaviour {
	
	public AnimationState TaskFlu;
		// Use this for initialization
	void Start () 
	{
		TaskFlu = animation["taskComplidet"];
		animation.Play("taskComplidet");
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
