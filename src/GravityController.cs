/*
 * Each physics step with a GravityOrbit assigned, turns the body so its up matches the source's up
 * direction, either the orbit's fixed up or the line from the orbit's center to the body.
 */
using UnityEngine;

public class GravityController : MonoBehaviour
{
    public GravityOrbit Gravity;
    private Rigidbody Rb;
    public float RotationSpeed = 20f;

    // Use this for initialization
    void Start()
    {
        Rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (Gravity)
        {
            Vector3 gravityUp = Vector3.zero;

            if (Gravity.FixedDirection)
            {
                gravityUp = Gravity.transform.up;
            }
            else
            {
                gravityUp = (transform.position - Gravity.transform.position).normalized;
            }

            Vector3 localUp = transform.up;
            Quaternion targetRotation = Quaternion.FromToRotation(localUp, gravityUp) * transform.rotation;
            Rb.MoveRotation(targetRotation);

            // Force scales with mass, so every body accelerates by Gravity regardless of its mass.
            Rb.AddForce(-gravityUp * Gravity.Gravity * Rb.mass);
        }

    }
}
