/*
 * Downloads an image once on Start through the GMADownloader singleton and shows it on the
 * SpriteRenderer.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	
	public SpriteRenderer sr;

	void Start () {
		GMADownloader.Instance().Download("http://ads.example/get/ads/", Downloaded, null);
	}
	
	void Update () {
	
	}

	void Downloaded(object res){
		var www = res as WWW;
		// Results that are not a WWW are ignored.
		if(www == null)return;
		Texture2D tex = www.texture;
		Debug.Log("Downloaded " + (tex == null));
		sr.sprite = Sprite.Create(tex, Rect.MinMaxRect(0f, 0f, tex.width, tex.height), Vector2.zero);

		Debug.Log(www.text);
	}
}
