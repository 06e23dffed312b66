// Stand-in for the Unity engine: rigid bodies and the character controller (no collision detection).
namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Unity uses Time.fixedDeltaTime instead, which is 0.02 only by default.
        /// </summary>
        const float FixedStep = 0.02f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Velocity changes at once here, and nothing moves the body by it; Unity applies the
            // force in its next physics step.
            if (!isKinematic)
                velocity = velocity + Change(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic && !freezeRotation)
                angularVelocity = angularVelocity + Change(torque, mode);
        }

        Vector3 Change(Vector3 v, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * (FixedStep / mass);
                case ForceMode.Acceleration: return v * FixedStep;
                case ForceMode.Impulse: return v * (1f / mass);
                default: return v;
            }
        }
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class CharacterController : Collider
    {
        Vector3 _heading;

        // Moves along the ground plane only (y is ignored, as the ground is never left).
        public bool SimpleMove(Vector3 speed)
        {
            var move = new Vector3(speed.x, 0f, speed.z);
            if (move.sqrMagnitude > 0f) _heading = move.normalized;
            transform.position = transform.position + move * Time.deltaTime;
            // Always true; Unity's SimpleMove adds gravity and returns whether the controller is
            // grounded.
            return true;
        }

        // Host: reports that this controller ran into collider (OnControllerColliderHit on this object's scripts).
        public void Hit(Collider collider)
        {
            var dir = _heading.sqrMagnitude > 0f ? _heading : transform.forward;
            gameObject.SendMessage("OnControllerColliderHit",
                new ControllerColliderHit(this, collider, collider.transform.position, dir));
        }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; }
        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 moveDirection { get; }
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;

        public ControllerColliderHit(CharacterController controller, Collider collider, Vector3 point, Vector3 moveDirection)
        {
            this.controller = controller;
            this.collider = collider;
            this.point = point;
            this.moveDirection = moveDirection;
        }
    }
}
