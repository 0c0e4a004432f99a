// Stands in for the FPS kit's walker script: it holds the player's collider.
using UnityEngine;

public class FPSWalker : MonoBehaviour
{
    public Collider capsule;    // The player's collider (a CapsuleCollider or CharacterController on this object).

    void Awake()
    {
        if (capsule == null)
        {
            capsule = GetComponent<Collider>();
        }
    }
}
