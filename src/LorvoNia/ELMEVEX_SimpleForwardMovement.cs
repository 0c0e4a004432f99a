/*
 * Moves the object along its own forward axis at speed_ units per second, every frame.
 */
using UnityEngine;

namespace LorvoNia
{
    public class ELMEVEX_SimpleForwardMovement : MonoBehaviour
    {
        [SerializeField]
        private float speed_ = 2.0f;

        void Update ()
        {
            this.transform.Translate(Vector3.forward * speed_ * Time.deltaTime);
        }
    }
}
