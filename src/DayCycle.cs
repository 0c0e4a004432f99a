using UnityEngine;

// put this on any directional Light to make it change
// intensity over a period of <timeForFullCycle> seconds
public class DayCycle : MonoBehaviour
{
    public float timeForFullCycle = 60f;
    Light myLight;
    float invCycleTime;

    //Use this for initialization
    void Start() {
        myLight = GetComponent<Light>();
        // PingPong rises from 0 to 1 over timeForFullCycle seconds and falls back over as long
        // again, so 60 means 60 s up and 60 s down. A value of zero gives an infinite rate.
        invCycleTime = 1f / timeForFullCycle;
    }
 
    //Update is called once per frame
    void Update () {
        // realtimeSinceStartup ignores timeScale, so the light keeps changing while the game is
        // paused.
        myLight.intensity=Mathf.PingPong(Time.realtimeSinceStartup*invCycleTime,1);
    }
}
