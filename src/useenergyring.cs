/*
 * Sets the shield recharge rate on theShip's damageSystem whenever an object named "fa309_hull" or
 * "FPS Player" enters this trigger: 500 when theRecharge is true, 0 otherwise.
 */
using UnityEngine;

public class useenergyring : MonoBehaviour
{

    bool hasCollided;
    GameObject playerObj;
    FPSPlayer FPSPlayerComponent;
   public GameObject theShip;
   public bool theRecharge; 

    // Use this for initialization
    void Start()
    {
        hasCollided = false;
        playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
    
            // Every entry reapplies the rate. Passing through a ring with theRecharge off
            // therefore cancels the 500 set by a ring with it on.
            if ((other.name == "fa309_hull") || (other.name == "FPS Player"))
            {
                if (theRecharge == true)
                {
                    theShip.GetComponent<damageSystem>().shieldRechargeRate = 500.0f; 
                }
                else
                {
                    theShip.GetComponent<damageSystem>().shieldRechargeRate = 0.0f;
                }
                   
            }
        
    }
}
