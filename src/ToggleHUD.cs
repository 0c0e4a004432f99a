/*
 * Pressing O shows or hides the health, hunger, thirst and ammo HUD objects together. showHUD
 * records which state was last applied and starts true, so the first press hides them.
 */
using UnityEngine;

public class ToggleHUD : MonoBehaviour
{

    public GameObject RFPSPlayer;
    public FPSPlayer RFPSPlayerComponent;
    private GameObject theAmmoHud;
    // Use this for initialization

    bool showHUD;
    void Start()
    {
        showHUD = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("o"))
        {

            // The FPSPlayer component is fetched again on every press, replacing whatever was
            // assigned to RFPSPlayerComponent in the Inspector.
            RFPSPlayerComponent = RFPSPlayer.GetComponent<FPSPlayer>();
            if (showHUD == false)
            {
                //turn on
                RFPSPlayerComponent.healthGuiObjInstance.SetActive(true);

                RFPSPlayerComponent.hungerGuiObjInstance.SetActive(true);
                RFPSPlayerComponent.thirstGuiObjInstance.SetActive(true);

                // The ammo display belongs to the PlayerWeapons component on the object named "FPS
                // Weapons", which is looked up by name on each press.
                GameObject theWeapons = GameObject.Find("FPS Weapons");
                PlayerWeapons theWeaponsComponent = (PlayerWeapons)theWeapons.GetComponent(typeof(PlayerWeapons));
                theWeaponsComponent.ammoGuiObjInstance.SetActive(true);
                showHUD = true;
                // Returning here keeps the next check from seeing showHUD now true and hiding
                // everything again in the same frame.
                return;
            }
            if (showHUD == true)
            {
                //turn off
                RFPSPlayerComponent.healthGuiObjInstance.SetActive(false);

                RFPSPlayerComponent.hungerGuiObjInstance.SetActive(false);
                RFPSPlayerComponent.thirstGuiObjInstance.SetActive(false);

                GameObject theWeapons = GameObject.Find("FPS Weapons");
                PlayerWeapons theWeaponsComponent = (PlayerWeapons)theWeapons.GetComponent(typeof(PlayerWeapons));
                theWeaponsComponent.ammoGuiObjInstance.SetActive(false);
                showHUD = false;
                return;

            }
        }
    }
}
