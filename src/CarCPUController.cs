/*
 * Drives a computer-controlled car toward the ball with a NavMeshAgent, and toward the goal once
 * it is within 0.5 units of the ball. Wheel colliders and a rigidbody carry the physical motion.
 * Start must run first: it finds the GameController by its "GameCtrl" tag and takes the ball from
 * it as the target. Each fixed step runs motor, steering, wheel visuals, target choice, jump and
 * nitro in that order, so TargetReached sets the goal destination before Jump switches the agent
 * off near the ball. Jump and EnableAgent share the AgentEnabled handle, which keeps at most one
 * re-enable pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CarCPUController : MonoBehaviour
{
    #region DynamicValues 
    const string HORIZONTAL = "Horizontal";
    const string VERTICAL = "Vertical";

    private float HorizontalInput;
    private float VerticalInput;
    private float CurrentSteerAngle;
    private float CurrentBreakForce;
    private bool IsBreaking;

    #endregion

    #region FixedValues
    [SerializeField] private float MotorForce = 10f;
    [SerializeField] private float BreakForce = 10f;
    [SerializeField] private float MaxSteeringAngle = 10f;
    /// <summary>
    /// Size of the impulse in Jump; half of it is also applied along the car's forward axis.
    /// </summary>
    public float JumpForce = 10f;
    #endregion

    #region WheelColliders
    [SerializeField] private WheelCollider FrontLeftWheelCollider;
    [SerializeField] private WheelCollider FrontRightWheelCollider;
    [SerializeField] private WheelCollider RearLeftWheelCollider;
    [SerializeField] private WheelCollider RearRightWheelCollider;
    #endregion

    #region WheelTransforms
    [SerializeField] private Transform FrontLeftWheelTransform;
    [SerializeField] private Transform FrontRightWheelTransform;
    [SerializeField] private Transform RearLeftWheelTransform;
    [SerializeField] private Transform RearRightWheelTransform;
    #endregion

    #region Rigidbody
    public Rigidbody RigidbodyCPUCar;
    #endregion

    #region Ball+Goal
    public GameObject Target;
    public GameObject GoalTarget;
    #endregion

    #region NOS 
    /// <summary>
    /// Energy on a 0 to 100 scale: AddEnergy caps it at 100, and UseNitro takes DropCarEnergyRatio
    /// off it each fixed step while it is above zero.
    /// </summary>
    public float CarEnergy = 25;
    public float DropCarEnergyRatio = 5;
    #endregion


    #region NavMesh
    /// <summary>
    /// Taken from the same GameObject in Start; UseNitro sets its speed each fixed step, and Jump
    /// switches it off at the ball.
    /// </summary>
    private NavMeshAgent Agent;
    #endregion

    #region Controllers
    public GameController gameController;
    #endregion

    #region Coroutine
    /// <summary>
    /// Holds the running EnableAgent coroutine, or null when none is pending; Jump checks it so
    /// neither a new jump nor a second re-enable starts while one waits.
    /// </summary>
    private Coroutine AgentEnabled;
    #endregion

    /// <summary>
    /// If no object carries the "GameCtrl" tag, the lookup returns null and the GetComponent call
    /// throws. Target is read only once here, so a later change to gameController.Ball is not seen.
    /// </summary>
    private void Start()
    {
        gameController = GameObject.FindGameObjectWithTag(
            "GameCtrl").GetComponent<GameController>();
        Agent = GetComponent<NavMeshAgent>();
        RigidbodyCPUCar = GetComponent<Rigidbody>();
        Target = gameController.Ball;
    }

    /// <summary>
    /// TargetReached must run while the agent is still enabled in the step where the car reaches
    /// the ball, because Jump disables the agent right after it.
    /// </summary>
    private void FixedUpdate()
    {
        HandleMotor();
        HandleSteering();
        UpdateWheels();
        TargetReached();
        Jump();
        UseNitro();


    }

    /// <summary>
    /// Agent speed is 4 while energy is above zero and 2 otherwise. With the defaults (25 energy,
    /// ratio 5) the pool goes 25, 20, 15, 10, 5, 0 over five fixed steps, then speed stays at 2
    /// until AddEnergy refills it.
    /// </summary>
    private void UseNitro()
    {
        if (CarEnergy > 0)
        {
            CarEnergy -= DropCarEnergyRatio;
            Agent.speed = 4;

        }
        else
        {
            Agent.speed = 2;
        }

    
    }
    /// <summary>
    /// WheelFrictionCurve is a struct, so each wheel's curve is copied, its stiffness changed and
    /// the copy written back; changing the copy alone would leave the collider untouched.
    /// </summary>
    private void ChangeFriction(float friction)
    {
        WheelFrictionCurve FrontRightWheelCollider_forwardFriction = FrontRightWheelCollider.forwardFriction;
        FrontRightWheelCollider_forwardFriction.stiffness = friction;
        FrontRightWheelCollider.forwardFriction = FrontRightWheelCollider_forwardFriction;


        WheelFrictionCurve FrontLeftWheelCollider_forwardFriction = FrontLeftWheelCollider.forwardFriction;
        FrontLeftWheelCollider_forwardFriction.stiffness = friction;
        FrontLeftWheelCollider.forwardFriction = FrontLeftWheelCollider_forwardFriction;


        WheelFrictionCurve RearRightWheelCollider_forwardFriction = RearRightWheelCollider.forwardFriction;
        RearRightWheelCollider_forwardFriction.stiffness = friction;
        RearRightWheelCollider.forwardFriction = RearRightWheelCollider_forwardFriction;


        WheelFrictionCurve RearLeftWheelCollider_forwardFriction = RearLeftWheelCollider.forwardFriction;
        RearLeftWheelCollider_forwardFriction.stiffness = friction;
        RearLeftWheelCollider.forwardFriction = RearLeftWheelCollider_forwardFriction;
    }
    /// <summary>
    /// Clamps at 100: at 90, adding 25 gives 100; at 100 or more, nothing changes.
    /// </summary>
    public void AddEnergy(float energy)
    {
        if (CarEnergy < 100)
        {
            if (CarEnergy + energy >= 100)
            {
                CarEnergy = 100;
            }
            else
            {
                CarEnergy += energy;
            }
        }
    }
    /// <summary>
    /// Within 0.5 units of the ball, with no re-enable pending, the agent is switched off so the
    /// rigidbody impulse can move the car: with JumpForce 10 that is 10 up plus 5 forward, added
    /// again on each fixed step spent that close. Once the car is farther away and the agent is
    /// still off, EnableAgent is started.
    /// </summary>
    private void Jump()
    {
        if (gameController.IsGameOver || Target == null)
            return;

        if (Target != null && AgentEnabled == null && Vector3.Distance(transform.position, Target.transform.position) < 0.5f)
        {
            Agent.enabled = false;
            RigidbodyCPUCar.AddForce(transform.up *
                JumpForce+(transform.forward*(JumpForce/2)), ForceMode.Impulse);
        }
        else if(!Agent.enabled && AgentEnabled==null)
        {
            AgentEnabled = StartCoroutine(EnableAgent());
        }
    }

    /// <summary>
    /// Waits half a second before handing control back to the agent, then clears the handle so Jump
    /// can start another re-enable later.
    /// </summary>
    IEnumerator EnableAgent()
    {
        yield return new WaitForSeconds(0.5f);
        Agent.enabled = true;
        AgentEnabled = null;
    }

    /// <summary>
    /// The destination takes the ball's x and z with y set to 0, so the agent paths to the ball's
    /// ground position even while the ball is in the air. After the match ends, the agent is halted
    /// and Target cleared, and from then on HandleMotor, Jump and TargetReached return early.
    /// </summary>
    private void FollowBall()
    {
        if (!gameController.IsGameOver)
        {
            if (Agent != null && Agent.enabled && Target != null)
            {
                Agent.SetDestination(new Vector3(Target.transform.position.x, 0, Target.transform.position.z));
            }
        }
        else
        {
            Agent.velocity = Vector3.zero;
            Agent.isStopped = true;
            Target = null;
        }
    }

    /// <summary>
    /// Returns while the agent is off, so no destination is set during a jump.
    /// </summary>
    private void TargetReached()
    {
        if (Target == null || !Agent.enabled)
        {
            return;
        }
        // Within the 0.5 jump radius the car heads for the goal, set here before Jump switches the
        // agent off; once the match is over, FollowBall stops the agent.
        if (!gameController.IsGameOver && Vector3.Distance(transform.position, Target.transform.position) < 0.5f)
        {
            Agent.SetDestination(new Vector3(GoalTarget.transform.position.x, 0, GoalTarget.transform.position.z));
        }
        else
        {
            FollowBall();
        }
    }
    /// <summary>
    /// Only the front wheels are driven; their torque drops to zero once the match ends or Target
    /// has been cleared.
    /// </summary>
    private void HandleMotor()
    {
        if (gameController.IsGameOver || Target == null)
        {
            FrontLeftWheelCollider.motorTorque = 0;
            FrontRightWheelCollider.motorTorque = 0;
            return;
        }
        // Full forward torque is applied while the match runs; speed and direction come from the agent.
        FrontLeftWheelCollider.motorTorque = 1 * MotorForce;
        FrontRightWheelCollider.motorTorque = 1 * MotorForce;
    }

    private void ApplyBreaking()
    {
        FrontRightWheelCollider.brakeTorque = CurrentBreakForce;
        FrontLeftWheelCollider.brakeTorque = CurrentBreakForce;
        RearRightWheelCollider.brakeTorque = CurrentBreakForce;
        RearLeftWheelCollider.brakeTorque = CurrentBreakForce;
    }

    /// <summary>
    /// Steer angle is MaxSteeringAngle scaled by HorizontalInput, e.g. 10 × 0.5 gives 5 degrees,
    /// and it is set on the front wheels only.
    /// </summary>
    private void HandleSteering()
    {
        CurrentSteerAngle = MaxSteeringAngle * HorizontalInput;
        FrontLeftWheelCollider.steerAngle = CurrentSteerAngle;
        FrontRightWheelCollider.steerAngle = CurrentSteerAngle;
    }
    private void UpdateWheels()
    {
        UpdateSingleWheel(FrontLeftWheelCollider, FrontLeftWheelTransform);
        UpdateSingleWheel(FrontRightWheelCollider, FrontRightWheelTransform);
        UpdateSingleWheel(RearLeftWheelCollider, RearLeftWheelTransform);
        UpdateSingleWheel(RearRightWheelCollider, RearRightWheelTransform);
    }

    /// <summary>
    /// Copies the collider's simulated world position and rotation onto the visible wheel mesh, so
    /// the model follows suspension and spin.
    /// </summary>
    private void UpdateSingleWheel(WheelCollider WheelCollider, Transform WheelTransform)
    {
        Vector3 pos;
        Quaternion rot;

        WheelCollider.GetWorldPose(out pos, out rot);

        WheelTransform.position = pos;
        WheelTransform.rotation = rot;

    }
}
