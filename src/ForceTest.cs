/*
 * While U is held, each frame slerps the object's rotation by a deltaTime fraction toward a copy
 * of itself with the x component raised by one.
 */
using UnityEngine;

public class ForceTest : MonoBehaviour
{
    public float RotationSpeed = 2f;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.U))
        {
            transform.rotation = Quaternion.Slerp(
                transform.rotation,
                new Quaternion(
                    transform.rotation.x + 1, 
                    transform.rotation.y, 
                    transform.rotation.z, 
                    transform.rotation.w
                ), Time.deltaTime
            );
        }
    }
}
