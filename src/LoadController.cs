using UnityEngine;

public class LoadController : MonoBehaviour
{
    public int scn;


    void Start()
    {
        Application.LoadLevel(scn);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
