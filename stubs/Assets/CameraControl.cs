// Stands in for the FPS kit's camera script: the main camera's link to the player object.
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public GameObject playerObj;    // The FPS player's object; found by its FPSPlayer when left unset.

    void Awake()
    {
        if (playerObj == null)
        {
            FPSPlayer player = FindObjectOfType<FPSPlayer>();
            if (player != null)
            {
                playerObj = player.gameObject;
            }
        }
    }
}
