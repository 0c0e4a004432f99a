// Stands in for the FPS kit's weapons script: it holds the ammo HUD object.
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
    public GameObject ammoGuiObjInstance;

    void Awake()
    {
        ammoGuiObjInstance = new GameObject("Ammo GUI");
    }
}
