/*
 * Shows in a text mesh the gap between the current run distance and a stored record, with a sprite
 * beside it. SetFriend resets the sprite and takes the record from Logic._bestDistance, and a
 * coroutine can replace the sprite with a downloaded texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class OutrunFriend : MonoBehaviour {
    public static OutrunFriend main;

    public GameObject window;
    public TextMesh textMesh;
    public SpriteRenderer picture;
    public Sprite defaultPicture;
    private string  pictureUrl;
    private bool needDownload;
    public int friendsRecord;

    void Awake() 
    {
        main = this;
        needDownload = false;
        friendsRecord = -1;
        
    }

	void Start () {
        SetFriend();
    }
	
	void Update () 
    {
        if (needDownload)
        {
            needDownload = false;
            StartCoroutine(DownloadPicture(pictureUrl));
            Debug.Log("Start download.");
        }

        // A record of -1 means no value yet and shows "...". Otherwise the gap is absolute: a
        // distance of 120 against a record of 300 shows "180 m", and 400 against 300 shows "100
        // m".
        if (friendsRecord == -1) {
            textMesh.text = "...";
        } else {
            int deltaDist = Mathf.Abs((int)Logic.main._distance -friendsRecord);
            textMesh.text = deltaDist.ToString() + " m";
        }
       
    }

    public void SetFriend()
    {
        friendsRecord = -1;
        picture.sprite = defaultPicture;
        friendsRecord = (int)Logic._bestDistance;
    }

    /// <summary>
    /// If the request fails, it logs the error and stops, leaving the sprite as it was. On success
    /// it builds a sprite from the whole texture with a centred pivot and 18 pixels per unit.
    /// </summary>
    IEnumerator DownloadPicture(string fileUri)
    {
        WWW www = new WWW(fileUri);
        yield return www;

        bool existErrors = !string.IsNullOrEmpty(www.error);
        if (existErrors) 
        {
            Debug.LogWarning(String.Format("Error was occured during file downloading: {0}", www.error));
            yield break;
        }

        if (www.texture != null)
            picture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 18);
    }
}
