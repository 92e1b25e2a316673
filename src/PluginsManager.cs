using System;
using UnityEngine;

/// <summary>
/// The phone's plugins: the small ad icons and the share sheet (the host subscribes to OnShare).
/// </summary>
public class PluginsManager : MonoBehaviour {

	public static PluginsManager instant;

	public static event Action<string> OnShare = (text =>
	{
		/*do nothing*/
	});

	void Awake() {
		instant = this;
	}

	public void ShowSmallAD(bool show) {
		ZenrefenHandler.Show(show);
	}

	public void ShareWP8(string text) {
		OnShare(text);
	}
}
