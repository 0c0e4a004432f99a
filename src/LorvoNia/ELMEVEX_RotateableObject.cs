/*
 * Spins the object around one chosen local axis at rotationSpeed degrees per second. Start can
 * randomize the speed and the direction once, before the first frame.
 */
using UnityEngine;

namespace LorvoNia
{
    public class ELMEVEX_RotateableObject : MonoBehaviour
    {
        [SerializeField]
        private ROTATION_AXIS rotationAxis;

        [SerializeField]
        private bool randomSpeed;

        [SerializeField]
        private float rotationSpeed = 60f;

        [SerializeField]
        private bool randomDirection = true;

        void Start () 
        {
            if (randomSpeed != false)
            {
                // Picks a value within a third either side, so 60 gives a value between 40 and 80.
                rotationSpeed = Random.Range(rotationSpeed - (rotationSpeed / 3), rotationSpeed + (rotationSpeed / 3));
            }

            if (randomDirection != false)
            {
                // Integer Range excludes the upper bound, so this is 0 or 1 and the direction
                // flips half the time.
                int number = Random.Range(0, 2);

                if(number == 1)
                {
                    rotationSpeed = rotationSpeed * -1.0f;
                }
            }
        }
	
        void Update ()
        {
            // Rotate works in local space here, and the sign set in Start decides the spin
            // direction.
            switch(rotationAxis)
            {
                case ROTATION_AXIS.X:
                {
                    this.transform.Rotate(rotationSpeed * Time.deltaTime, 0.0f, 0.0f);
                }
                break;

                case ROTATION_AXIS.Y:
                {
                    this.transform.Rotate(0.0f, rotationSpeed * Time.deltaTime, 0.0f);
                }
                break;

                case ROTATION_AXIS.Z:
                {
                    this.transform.Rotate(0.0f, 0.0f, rotationSpeed * Time.deltaTime);
                }
                break;
            }
        }

        private enum ROTATION_AXIS
        {
            X,
            Y,
            Z
        }
    }
}
