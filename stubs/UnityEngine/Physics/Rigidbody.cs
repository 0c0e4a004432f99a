// Stand-in for the engine's Rigidbody, ForceMode and ConstantForce: forces gathered between steps, integrated by Physics.Step.
namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class ConstantForce : Behaviour
    {
        public Vector3 force, relativeForce, torque, relativeTorque;
    }

    /// <summary>A point mass at the transform's position; torque turns it as if its inertia were its mass.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation;

        // Gathered since the last step: rates (per second) and instant changes, linear and angular.
        Vector3 rate, change, spinRate, spinChange;

        public Quaternion rotation { get { return transform.rotation; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(ref rate, ref change, force, mode); }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            Add(ref spinRate, ref spinChange, transform.TransformDirection(new Vector3(x, y, z)), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            Add(ref spinRate, ref spinChange, Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>
        /// Pushes away from the explosion, seen upwardsModifier below its centre, with a force falling linearly to 0 at
        /// explosionRadius (a radius of 0 reaches everywhere at full force).
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = transform.position - explosionPosition;
            float falloff = explosionRadius > 0f ? 1f - away.magnitude / explosionRadius : 1f;
            if (falloff < 0f) return;
            AddForce((away + Vector3.up * upwardsModifier).normalized * explosionForce * falloff, mode);
        }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        void Add(ref Vector3 perSecond, ref Vector3 now, Vector3 v, ForceMode mode)
        {
            if (mode == ForceMode.Force) perSecond += v / mass;
            else if (mode == ForceMode.Acceleration) perSecond += v;
            else if (mode == ForceMode.Impulse) now += v / mass;
            else now += v;
        }

        internal void Step(float dt)
        {
            Vector3 a = rate, da = change, w = spinRate, dw = spinChange;
            rate = change = spinRate = spinChange = Vector3.zero;
            if (isKinematic) return;
            ConstantForce constant = GetComponent<ConstantForce>();
            if (constant != null && constant.enabled)
            {
                a += (constant.force + transform.TransformDirection(constant.relativeForce)) / mass;
                w += (constant.torque + transform.TransformDirection(constant.relativeTorque)) / mass;
            }
            if (useGravity) a += Physics.gravity;
            velocity = (velocity + a * dt + da) / (1f + drag * dt);
            transform.position += velocity * dt;
            if (freezeRotation)
            {
                angularVelocity = Vector3.zero;
                return;
            }
            angularVelocity = (angularVelocity + w * dt + dw) / (1f + angularDrag * dt);
            float degrees = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (degrees > 0f) transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity) * transform.rotation;
        }
    }
}
