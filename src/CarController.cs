/*
 * Drives the player's car from keyboard, mouse and gamepad input. The same steps run in offline
 * play, and online only on the instance whose Photon view belongs to the local player. Update
 * handles the ground check, jumping and camera lock each frame. FixedUpdate reads input, steers,
 * syncs wheel meshes and spends nitro; once the match has started it also applies motor torque and
 * brakes; then, on every instance, it adds the car's own gravity toward its underside. GetInput
 * fills HorizontalInput, VerticalInput and IsBreaking for the steps that follow it, and CarSounds
 * reads VerticalInput and a separate sphere body's speed.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarController : MonoBehaviourPunCallbacks
{
    #region DynamicValues 
    const string HORIZONTAL = "Horizontal";
    const string VERTICAL = "Vertical";

    private float HorizontalInput;
    private float VerticalInput;
    private float CurrentSteerAngle;
    private float CurrentBreakForce;
    private bool IsBreaking;

    // SOUNDS
    public AudioSource low;
    public AudioSource highDeacc;
    /// <summary>
    /// CarSounds enables this while there is throttle input and sets its pitch from the sphere
    /// body's speed; low takes over when that speed is 0.5 or less.
    /// </summary>
    public AudioSource highAcc;

    #endregion

    #region FixedValues
    [SerializeField] private float MotorForce = 10f;
    [SerializeField] private float BreakForce = 10f;
    [SerializeField] private float MaxSteeringAngle = 10f;

    #endregion


    [SerializeField] Rigidbody carRigidBody;
    public Camera playerCamera;
    /// <summary>
    /// Flipped by LockCamera on Space, or on a downward push of the UpDown axis.
    /// </summary>
    public bool IsCamLock;

    public GameObject originRays;
    public Camera BallCam;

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

    #region Controllers
    public GameController gameController;
    #endregion

    #region BOOLEANS
    /// <summary>
    /// Set by Jump and cleared by CanJumpAgain when the ground ray hits; DoubleJump reads and sets
    /// the two fields below.
    /// </summary>
    private bool IsJumping;
    public bool IsDoubleJumping;
    private float TimeJumping;
    #endregion

    #region In-OutGame INSPECTOR
    /// <summary>
    /// Cameras that are switched off on instances owned by another player; only used in online
    /// play.
    /// </summary>
    [Header("NO REQUIRED OBJECTS")]
    [SerializeField] GameObject FPCamera;
    [SerializeField] GameObject BallCamera;
    public Team MyTeam;

    #endregion
    #region VARIABLES
    #region JUMP VARIABLES 
    [SerializeField]private float TimeJump = 0.1f;
    /// <summary>
    /// Edge latch for the UpDown axis: cleared while the axis is held and set again when it returns
    /// to zero, so one push toggles the camera lock only once.
    /// </summary>
    bool inputEnabled = true;
    public float impulse = 5f;
    #endregion
    #region CAR ENERGY VARIABLES
    /// <summary>
    /// Separate body whose speed drives the engine sounds in CarSounds.
    /// </summary>
    [SerializeField] Rigidbody SphereRB;
    /// <summary>
    /// Shown while nitro is being spent, hidden otherwise.
    /// </summary>
    [SerializeField] GameObject Trails;

    #endregion
    #region GRAVITY VARIABLES
    /// <summary>
    /// Force pushed along the car's local down while it is near a surface, used in place of world
    /// gravity.
    /// </summary>
    public float GravityForce = 500f;
    /// <summary>
    /// Y offset given to the rigidbody's centre of mass in Start; a negative value lowers it, which
    /// makes the car harder to roll.
    /// </summary>
    public float CenterMass = -0.9f;
    private bool IsFaceUp = true;
    /// <summary>
    /// Seconds after a double jump during which DoubleJump keeps turning the car.
    /// </summary>
    [SerializeField]private float TimeRotation = 1f;
    #endregion
    #region NOS 
    /// <summary>
    /// Nitro pool, capped at 100 by AddEnergy; CarEnergyController displays it and colours it by
    /// level.
    /// </summary>
    public float CarEnergy = 25;
    public float DropCarEnergyRatio = 5;
    #endregion

    #endregion
    #region LAYERMASK
    /// <summary>
    /// The default 10 is read as a bit mask, so it selects layers 1 and 3; a value set in the
    /// inspector replaces it.
    /// </summary>
    [SerializeField]LayerMask LayerField=10;

    #endregion
    /// <summary>
    /// False for eight seconds after a double jump; during that time SetGravity returns without
    /// touching the rigidbody.
    /// </summary>
    bool CanApplyGravity = true;
    /// <summary>
    /// Lowers the centre of mass before any physics step. In online play, cars owned by others get
    /// their cameras turned off.
    /// </summary>
    private void Start()
    {
        gameController = GameObject.FindGameObjectWithTag(
            "GameCtrl").GetComponent<GameController>();
      
        carRigidBody = GetComponent<Rigidbody>();
        carRigidBody.centerOfMass = new Vector3(0.0f, CenterMass, 0.0f);

        if (gameController.IsOnlineGame)
        {
            DeactivateNonRequiredGameObjects();
        }


    }
    #region METHODS
    /// <summary>
    /// Input steps run only for the locally owned car when online; CarSounds runs on every
    /// instance.
    /// </summary>
    private void Update()
    {
        if (gameController.IsOnlineGame)
        {
            if (photonView.IsMine )
            {
                CanJumpAgain();
                Jump();
                LockCamera();

            }
        }
        else
        {
            CanJumpAgain();
            Jump();
            LockCamera();
        }
        CarSounds();
    }

  
    /// <summary>
    /// GetInput must come first, because steering, motor and brakes read the fields it sets. Before
    /// the match starts, HandleMotor is skipped, so torque and brakes keep whatever values they
    /// last had. SetGravity runs on every instance, remote ones included.
    /// </summary>
    private void FixedUpdate()
    {
        if (gameController.IsOnlineGame)
        {
            if (photonView.IsMine )
            {
                GetInput();
                HandleSteering();
                UpdateWheels();
                UseNitro();
                if (gameController.IsGameStarted)
                {
                    HandleMotor();
                }
            }
        }
        else
        {
            GetInput();
            HandleSteering();
            UpdateWheels();
            UseNitro();
            if (gameController.IsGameStarted)
            {
                HandleMotor();
            }
        }
        SetGravity();
    
        
    }

    /// <summary>
    /// Called only in online games; on a car owned by another player, it disables both of that
    /// car's cameras.
    /// </summary>
    private void DeactivateNonRequiredGameObjects()
    {
        if (!photonView.IsMine)
        {
            FPCamera.SetActive(false);
            BallCamera.SetActive(false);

        }
    }

    /// <summary>
    /// While energy is above zero and the L button or right mouse button is held, each fixed step
    /// takes DropCarEnergyRatio off the pool, shows the trails and raises forward-friction
    /// stiffness to 4. Otherwise the trails hide and stiffness returns to 1. With the defaults, 25
    /// energy lasts five fixed steps of boost.
    /// </summary>
    private void UseNitro()
    {
       
        if (CarEnergy > 0)
        {
                if(Input.GetButton("L")
                    || Input.GetMouseButton(1))
                {
                    CarEnergy -= DropCarEnergyRatio;
                    Trails.SetActive(true);
                    ChangeFriction(4);
                }
                else
                {
                    Trails.SetActive(false);
                    ChangeFriction(1);
                }
        }
        else
        {
            Trails.SetActive(false);
            ChangeFriction(1);
        }
    }
    /// <summary>
    /// WheelFrictionCurve is a struct, so each curve is copied, edited and assigned back to its
    /// collider for the change to take effect.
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
    /// Called by Energy pickups; clamps at 100, so 90 plus 25 gives 100, and nothing changes at 100
    /// or more.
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
    /// One impulse per airborne phase: IsJumping blocks further jumps until CanJumpAgain sees
    /// ground. The impulse runs along the car's own up, so a tilted car jumps at that tilt.
    /// </summary>
    private void Jump()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetButtonDown("Cross"))
        {
            if (!IsJumping)
            {
                carRigidBody.AddForce(transform.up * impulse, ForceMode.Impulse);
                IsJumping = true;
            }
        }
    }
    /// <summary>
    /// A press while already jumping turns the car by an amount scaled by its forward speed,
    /// suspends SetGravity for eight seconds and keeps turning it on each call until TimeRotation
    /// seconds have passed. At forward speed 5 and a 0.02 s frame, the first turn is 5 × 2 × 0.02 =
    /// 0.2 and later ones are 5 × 100 × 0.02 = 10 degrees.
    /// </summary>
    private void DoubleJump()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl)
            || Input.GetButtonDown("Cross"))
        {
            if (Input.GetKey(KeyCode.LeftControl) 
                || Input.GetButton("Cross"))
            {
                if (IsJumping)
                {
                    float ZVelocity = Vector3.Dot(carRigidBody.velocity, transform.forward);
                    transform.Rotate(transform.right * ZVelocity * 2 * Time.deltaTime);
                    IsDoubleJumping = true;
                    CanApplyGravity = false;
                    StartCoroutine(CanApplyGravityNow(8));
                }
            }
        }

        if (IsDoubleJumping)
        {
            TimeJumping += Time.deltaTime;
            float ZVelocity = Vector3.Dot(carRigidBody.velocity, transform.forward);
            if (TimeJumping < TimeRotation)
            {
                transform.Rotate(transform.right * ZVelocity * 100 * Time.deltaTime);
            }
        }
    }
    /// <summary>
    /// Casts 0.06 units straight down in world space against LayerField; a hit while IsJumping
    /// resets the jump state, so Jump and DoubleJump can fire again.
    /// </summary>
    private void CanJumpAgain()
    {
        if (Physics.Raycast(transform.position,-Vector3.up,0.06f, LayerField) )
        {
            if(IsJumping)
            {
                IsJumping = false;
                IsDoubleJumping = false;
                TimeJumping = 0;
            }
        }
    }
    /// <summary>
    /// Turns the custom gravity back on after the given delay; DoubleJump passes 8 seconds.
    /// </summary>
    IEnumerator CanApplyGravityNow(float time)
    {
        yield return new WaitForSeconds(time);
        CanApplyGravity = true;
    }
    /// <summary>
    /// When a ray 0.07 units along the car's local down hits anything other than the ball, world
    /// gravity is switched off and GravityForce pushes along local down, pressing the car onto the
    /// surface it drives on, walls included. Off the ground, or resting on the ball, normal gravity
    /// returns.
    /// </summary>
    private void SetGravity()
    {
        if (!CanApplyGravity)
        {
            return;
        }

        RaycastHit hit;
        if (Physics.Raycast(transform.position, -transform.up, out hit, 0.07f))
        {
            if (hit.transform.tag != "Ball")
            {
                carRigidBody.useGravity = false;
                float gravity = -9.81f;

                Vector3 relativePosition = hit.point - transform.position;
                Vector3 directionGravity = relativePosition.normalized * gravity;
                carRigidBody.AddForce(-transform.up * GravityForce, ForceMode.Force);
            }
            else
            {
                carRigidBody.useGravity = true;
            }
        }
        else
        {
          
            carRigidBody.useGravity = true;
        }
    }
    /// <summary>
    /// Pitch is the sphere body's speed times 0.3, capped at 2: speed 5 gives 1.5, and speed 6.67
    /// or more gives 2. Above speed 0.5 the low sound is off; at or below it the high sound is off
    /// and the low sound on.
    /// </summary>
    void CarSounds()
    {
        if (VerticalInput!=0)
        {
            highAcc.enabled = true;
        }
        if(Mathf.Abs(SphereRB.velocity.magnitude *0.3f )> 2)
        {
            highAcc.pitch = (2);
        }
        else
        {
            highAcc.pitch = (Mathf.Abs(SphereRB.velocity.magnitude * 0.3f));

        }
        if (SphereRB.velocity.magnitude > 0.5f ||SphereRB.velocity.magnitude<-0.5f)
        {
            low.enabled = false;
        }
        else
        {
            highAcc.enabled = false;
            low.enabled = true;
        }
    }
    
    /// <summary>
    /// Front wheels get VerticalInput times MotorForce, e.g. -1 × 10 = -10 for reverse; all four
    /// wheels get BreakForce while the brake key is held.
    /// </summary>
    private void HandleMotor()
    {
        FrontLeftWheelCollider.motorTorque = VerticalInput * MotorForce;
        FrontRightWheelCollider.motorTorque = VerticalInput * MotorForce;
        CurrentBreakForce = IsBreaking ? BreakForce : 0f;
        ApplyBreaking();
    }

    private void LockCamera()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            IsCamLock = !IsCamLock;
        }
        // Toggles once per push: the axis must return to zero before another downward push counts.
        // An upward push is used up without toggling.
        if(Input.GetAxisRaw("UpDown")!=0)
        {
            if (!inputEnabled)
                return;

            inputEnabled = false;
            if (Input.GetAxisRaw("UpDown") < 0)
            {
                IsCamLock = !IsCamLock;
            }
        }
        else
        {
            inputEnabled = true;
        }
    }

    private void ApplyBreaking()
    {
        FrontRightWheelCollider.brakeTorque = CurrentBreakForce;
        FrontLeftWheelCollider.brakeTorque = CurrentBreakForce;
        RearRightWheelCollider.brakeTorque = CurrentBreakForce;
        RearLeftWheelCollider.brakeTorque = CurrentBreakForce;
    }
    /// <summary>
    /// The R and Square buttons override the vertical axis with full forward and full reverse; R
    /// wins if both are held.
    /// </summary>
    private void GetInput()
    {
        HorizontalInput = Input.GetAxis(HORIZONTAL);
        if (Input.GetButton("R"))
        {
            VerticalInput = 1;
        }
        else if (Input.GetButton("Square"))
        {
            VerticalInput = -1;
        }
        else
        {
            VerticalInput = Input.GetAxis(VERTICAL);
        }
        // The brake holds while its own key is held; LeftControl is the jump.
        IsBreaking = Input.GetKey(KeyCode.LeftShift);
    }
    /// <summary>
    /// For example, MaxSteeringAngle 10 with HorizontalInput -0.5 gives -5 degrees on both front
    /// wheels.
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
    /// After copying the collider pose, meshes whose name contains both "left" and "tire" are
    /// turned a further 180 degrees around their y axis.
    /// </summary>
    private void UpdateSingleWheel(WheelCollider WheelCollider, Transform WheelTransform)
    {
        Vector3 pos;
        Quaternion rot;

        WheelCollider.GetWorldPose(out pos, out rot);

        WheelTransform.position = pos;
        WheelTransform.rotation = rot;
       if(WheelTransform.name.Contains("left")&& WheelTransform.name.Contains("tire"))
        {
            WheelTransform.Rotate(0, -180, 0);    
        }
    }
    #endregion

    /// <summary>
    /// Draws the car's local-down direction in the editor, 0.02 units long, shorter than the 0.07
    /// ray SetGravity casts.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, -transform.up*0.02f);
    }
}
