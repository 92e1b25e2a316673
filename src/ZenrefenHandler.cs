using UnityEngine;
using System.Collections.Generic;

// This class handles the logic for updating the zenrefen
public class ZenrefenHandler : MonoBehaviour{
	SyreVex.UnitySDK.ResponseZenreFenData lastResponse;
	/// <summary>
	/// Shared by all instances. Entries are removed only when their handler is destroyed, so Show
	/// can still reach handlers that it has made inactive.
	/// </summary>
	private static List<ZenrefenHandler> handlers = new List<ZenrefenHandler>(); 
	
	void OnEnable()
	{
	// OnEnable runs on every re-enable, so the check keeps the list free of duplicates.
	if (!handlers.Contains(this))
	{
	handlers.Add(this);
	}
	}
	
	void OnDestroy()
	{
	handlers.Remove(this);
	}
	
	internal static void Show(bool show)
	{
	foreach (ZenrefenHandler ad in handlers)
	{
	ad.gameObject.SetActive(show);
	}
	}
	void Awake()
	{
		UpdateZenreFen();
	}	

	public void OnZenreFenClick() {
		string cacheUrl =SyreVex.UnitySDK.AdManager.Instance.GetWallUrl();
		ZenrefenHolder.CallZenrefen(cacheUrl);
	}

	private void UpdateZenreFen(){
		
		// With no AdManager yet, no image is loaded.
		if(SyreVex.UnitySDK.AdManager.Instance == null)
			return;
		
		lastResponse = SyreVex.UnitySDK.AdManager.Instance.lastResponse;
		
		if(lastResponse != null && lastResponse.adimageurl != string.Empty){
			StartCoroutine(LoadImage(lastResponse.adimageurl));
		}
	}

	private System.Collections.IEnumerator LoadImage(string url){
		WWW www = new WWW(url);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
			GetComponent<SpriteRenderer>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
	}
	
}
