using UnityEngine;

public class UIDeactiveWindow : MonoBehaviour {

	public UIWindow window;

	public void DeactiveWindow()
	{
		// Passes false and -555 through to UIWindow.Deactive unchanged.
		window.Deactive(false, -555f);
	}

}
