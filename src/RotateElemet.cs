using UnityEngine;

public class RotateElemet : MonoBehaviour
{
    public Vector3 Speed;
    private Rigidbody Rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        Rigidbody = GetComponent<Rigidbody>();
        Rigidbody.freezeRotation = false;
        // Torque is applied once at start; later spin depends on the body's drag.
        Rigidbody.AddTorque(Speed, ForceMode.VelocityChange);
    }

    void FixedUpdate()
    {

    }
}
