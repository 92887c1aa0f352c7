/*
 * Mirrors the mesh horizontally in texture space once at start, so its image reads the right way
 * round when seen from inside the sphere.
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour {
    // Use this for initialization
    void Start () {
        // Flips UVs horizontally to mirror the sphere's texture.
        var uvs = transform.GetComponent<MeshFilter> ().mesh.uv;
        for (var i = 0 ; i < uvs.Length; ++i){
           uvs[i] = new Vector2(1 - uvs[i].x, uvs[i].y);
        }
        transform.GetComponent<MeshFilter> ().mesh.uv = uvs;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
