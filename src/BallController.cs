/*
 * Each physics step, pushes the ball along world up by GravityForce, so the default -9.8 pulls it
 * downward.
 */
using UnityEngine;

public class BallController : MonoBehaviour {
    private Rigidbody RB;   //физическое тело шара
    [SerializeField]
    private float GravityForce = -9.8f;     //сила гравитации

    private void Start() {
        RB = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()  {
        SetGravity();
    }

    private void SetGravity()   {
        RB.AddForce(Vector3.up * GravityForce);
    }
}
