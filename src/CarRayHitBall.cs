/*
 * Pushes the ball when it comes close to a ray origin on the car, and plays hit sounds. The ball
 * is looked up by its "Ball" tag each frame until found. Each fixed step then casts from RayPoint
 * toward it, on BallLayer only.
 */
using UnityEngine;

public class CarRayHitBall : MonoBehaviour
{
    [SerializeField] GameObject RayPoint;
    [SerializeField] GameObject Ball;
    [SerializeField] LayerMask BallLayer;

    private CarController CarCtrl;
    public AudioSource Hit1;
    public AudioSource Hit2;
    private Rigidbody CarRigidbody;
    private void Start()
    {
        CarCtrl = this.GetComponent<CarController>();
        CarRigidbody = this.GetComponent<Rigidbody>();
    }
    private void Update()
    {

        if (Ball == null)
        {
            Ball = GameObject.FindGameObjectWithTag("Ball");
        }
    }
    private void FixedUpdate()
    {
       
        PushBall();
    }

    /// <summary>
    /// Force is the direction to the ball times the car's forward speed times 14000, applied only
    /// within 0.5 units: at 2 units per second forward it is 28000 along the ray, and a reversing
    /// car pulls the ball toward itself.
    /// </summary>
    private void PushBall()
    {
        if (Ball != null)
        {
            RaycastHit hit;

            Vector3 directionBall = (Ball.transform.position - RayPoint.transform.position).normalized;
            if (Physics.Raycast(RayPoint.transform.position, directionBall, out hit, 100, BallLayer))
            {
                float distance = Vector3.Distance(Ball.transform.position,
                    RayPoint.transform.position);
                if (distance < 0.5f)
                {
                     Vector3 direction = (hit.point - transform.position).normalized;
                    float ZVelocity = Vector3.Dot(CarRigidbody.velocity, transform.forward);
                    hit.transform.GetComponent<Rigidbody>().AddForce(directionBall * ZVelocity * 14000, ForceMode.Force);

                    // Hit2 plays only while Hit1 and Hit2 are silent, so the push sound never overlaps
                    // the impact sound and plays through.
                    if(!Hit1.isPlaying && !Hit2.isPlaying)
                    {
                        Hit2.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hit1 plays on any collision while the car moves forward faster than 4 units per second,
    /// unless it is already playing.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        float ZVelocity = Vector3.Dot(CarRigidbody.velocity, transform.forward);

        if (ZVelocity > 4 &&!Hit1.isPlaying)
        {
            Hit1.Play();
        }
    }
}
