using UnityEngine;

public class UIDeactiveWindow : MonoBehaviour {

	public UIWindow window;

	public void DeactiveWindow()
	{
		// Passes false and KEEP_POSITION through to UIWindow.Deactive unchanged.
		window.Deactive(false, UIWindow.KEEP_POSITION);
	}

}
