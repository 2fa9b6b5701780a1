/*
 * Becomes the gravity source of any GravityController whose collider enters this trigger,
 * replacing its previous source.
 */
using UnityEngine;

public class GravityOrbit : MonoBehaviour
{
    public float Gravity;
    public bool FixedDirection;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<GravityController>())
        {
            other.GetComponent<GravityController>().Gravity = GetComponent<GravityOrbit>();
        }
    }
}
