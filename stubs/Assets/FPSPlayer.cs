// Stands in for the FPS kit's player script: hit points, the credits shown as thirst, the HUD objects and the use key.
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100.0f;
    public float maximumHitPoints = 100.0f;
    public float thirstPoints = 0.0f;       // The credits display: UpdateThirst adds to it.
    public float useRange = 3.0f;           // How far the use key reaches from the main camera.
    public FPSWalker FPSWalkerComponent;
    public GameObject healthGuiObjInstance;
    public GameObject hungerGuiObjInstance;
    public GameObject thirstGuiObjInstance;
    private bool dead;

    void Awake()
    {
        FPSWalkerComponent = GetComponent<FPSWalker>();
        if (FPSWalkerComponent == null)
        {
            FPSWalkerComponent = gameObject.AddComponent<FPSWalker>();
        }
        healthGuiObjInstance = new GameObject("Health GUI");
        hungerGuiObjInstance = new GameObject("Hunger GUI");
        thirstGuiObjInstance = new GameObject("Thirst GUI");
    }

    void Update()
    {
        if (Input.GetKeyDown("f"))
        {
            UseObject();
        }
    }

    // Sends PickUpItem to whatever the main camera looks at within useRange.
    void UseObject()
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        RaycastHit hit;
        if (Physics.Raycast(new Ray(cam.transform.position, cam.transform.forward), out hit, useRange))
        {
            hit.collider.gameObject.SendMessage("PickUpItem", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void UpdateThirst(float amount)
    {
        thirstPoints += amount;
    }

    public void ApplyDamage(float damage, Transform attacker, bool isMeleeAttack)
    {
        if (dead)
        {
            return;
        }
        hitPoints -= damage;
        if (hitPoints <= 0.0f)
        {
            hitPoints = 0.0f;
            dead = true;
            Debug.Log("Player died");
        }
    }
}
