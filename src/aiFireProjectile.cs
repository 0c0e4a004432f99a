using UnityEngine;

/// <summary>
/// Aims at playerTarget and fires raycast hits at a set cadence, limited by ammo, heat and an
/// overheat lock.
/// </summary>
public class aiFireProjectile : MonoBehaviour
{
    public float fireSpeed = 80;

    //Velocity of the projectile
    public float velocity = 1;

    public ParticleSystem tracer;

    public GameObject projectileImpact;
    private Vector3 projectileImpactTransform;

    /// <summary>
    /// Counts down by deltaTime × fireSpeed from 0.2. At fireSpeed 80 that is 0.0025 seconds, so
    /// the gun is ready nearly every frame.
    /// </summary>
    private float waitTillNextFire;

    public GameObject playerTarget;

    private float projectileTravelTime;
    private float raycastHitDistance;

    public int bulletAmmo = 2000;

    public float shieldHitDamage = 1;
    public float hullHitDamage = 3;

    //weapon heat values
    private float currentHeat;
    private float maxHeat = 100;
    private bool weaponOverheat;
    public float heatGenerationAmount = 20;
    public float heatCooldownAmount = 10;

    //fire lock from heat values
    private float weaponOverheatTimer = 1;
    public float weaponHeatLockTime = 0.2f;



    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //Point guns at projectile target
        if (playerTarget)
        {
            transform.LookAt(playerTarget.transform);

        }

        //Zero out the tracer
        tracer.emissionRate = 0;

        //Fire when weapons can fire
        if (!weaponOverheat)
        {

            //Fire when weapons cooled and not overheated
            if (waitTillNextFire <= 0 && currentHeat < maxHeat)
            {

                //Can't shoot bullets without bullets
                if (bulletAmmo > 0)
                {
                    // Does the ray hit the player
                    RaycastHit hit;
                    Ray ray = new Ray(transform.position, transform.forward);
                    // Damage comes only from a ray hit on a Player-tagged collider within 1000
                    // units. The collider or a parent must carry damageSystem. The tracer only
                    // shows on hits.
                    if (Physics.Raycast(ray, out hit, 1000f) && hit.collider.gameObject.tag == "Player")
                    {
                        //Fire barrages at the player
                        tracer.emissionRate = 40;

                        //Take ammo count down
                        bulletAmmo = bulletAmmo - 1;

                        //Get the player's damageSystem to apply damage
                        hit.collider.GetComponentInParent<damageSystem>().applyDamage(shieldHitDamage, hullHitDamage);

                    }


                    //Generate heat from firing
                    if (!weaponOverheat)
                    {
                        //Generate heat when not overheating
                        currentHeat += heatGenerationAmount;

                        // Heat is added per firing attempt, hit or miss. At 20 per attempt and a
                        // max of 100, five attempts overheat the gun.
                        if (currentHeat >= maxHeat)
                        {
                            //Overheated
                            weaponOverheat = true;

                            //Apply full cooldown time
                            weaponOverheatTimer = 1;
                        }
                    }
                }

                //Reset wait till fire
                waitTillNextFire = 0.2f;
            }
        }

        //Cool weapon when not firing
        else if (currentHeat > 0)
        {
            // Runs only while overheated, because the else pairs with the !weaponOverheat test.
            // Cooling is 10 per frame, independent of time.
            currentHeat -= heatCooldownAmount;
        }

        //Decrement to let heat dissipate
        if (weaponOverheat)
        {
            // The lock lasts 1 / 0.2 = 5 seconds at defaults. At 10 per frame, heat is normally
            // back at 0 well before it ends.
            weaponOverheatTimer -= Time.deltaTime * weaponHeatLockTime;
            if (weaponOverheatTimer <= 0)
            {
                weaponOverheat = false;
            }
        }

        //Decrement wait time
        waitTillNextFire -= Time.deltaTime * fireSpeed;
    }
}
