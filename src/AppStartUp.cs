using UnityEngine;
using UnityEngine.UI;

public class AppStartUp : MonoBehaviour
{
    public useregenerate theRegenerateScript; 
    public GameObject theTerranovus; 
	// Use this for initialization
    void Start()
    {
        theRegenerateScript.RegenerateCosmos(); 
	}
	
	// Update is called once per frame
    void Update()
    {
	
	}

    // At Awake, disable v-sync & set target framerate
    void Awake()
    {
        // vSyncCount must be zero, otherwise Unity ignores targetFrameRate and syncs to the
        // display refresh.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }
}
