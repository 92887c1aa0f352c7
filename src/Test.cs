using UnityEngine;

public class Test : MonoBehaviour {
	
	public SpriteRenderer sr;

	void Start () {
		GMADownloader.Instance().Download("http://ads.example/get/ads/", Downloaded, null);
	}
	
	void Update () {
	
	}

	void Downloaded(object res){
		var res2 = res as WWW;
		if(res2 == null)return;
		Debug.Log("Downloaded " + (res2.texture == null));
		sr.sprite = Sprite.Create(res2.texture, Rect.MinMaxRect(0f, 0f, res2.texture.width, res2.texture.height), Vector2.zero);

		Debug.Log(res2.text);
	}
}
