/*
 * Drives the arcade game's player car through Host: each test sets input or positions, runs
 * physics steps, then reads wheel torques, the body's vertical velocity, energy, the HUD, sounds
 * and the energy pickup. The constructor picks out the player's CarController and its Rigidbody.
 * RiseInOneStep zeroes that velocity so that one step's vertical change can be read on its own. At
 * z −4.63, y 1 leaves the car off the ground, while y 0.05 keeps it grounded.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CarTests : Play
{
    readonly GameController game;
    readonly CarController car;
    readonly Rigidbody body;

    /// <summary>
    /// xUnit makes a new instance for every test, so each test starts from the game that this
    /// constructor sets up.
    /// </summary>
    public CarTests()
    {
        game = Arcade();
        car = game.PlayerCar.GetComponent<CarController>();
        body = car.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Reads the car's wheel collider field by name, so "FrontLeft" gives FrontLeftWheelCollider.
    /// </summary>
    WheelCollider Wheel(string name) => Field<WheelCollider>(car, name + "WheelCollider");

    Text HudText => GameObject.FindGameObjectWithTag("UIPlayer").transform.GetChild(1).GetChild(0).GetComponent<Text>();

    // One physics step from rest; on the ground it includes one step of the pull toward the
    // surface, 500 × 0.02 down.
    float RiseInOneStep()
    {
        body.velocity = Vector3.zero;
        Step();
        return body.velocity.y;
    }

    [Fact]
    public void ThrottleSteeringBrakeAndWheelMeshes()
    {
        Host.Axis("Vertical", 1);
        Host.Axis("Horizontal", 0.5f);
        // After one step, steering already follows Horizontal (0.5 gives an angle of 5) while no
        // wheel is driven yet. Advance(4), 200 frames, brings the front wheels to 10 and leaves
        // the rear at 0. Square reverses this to −10, and holding R as well brings it back to 10.
        Step();
        Assert.Equal(0, Wheel("FrontLeft").motorTorque);
        Assert.Equal(5, Wheel("FrontRight").steerAngle);
        Host.Advance(4);
        Assert.Equal(10, Wheel("FrontLeft").motorTorque);
        Assert.Equal(10, Wheel("FrontRight").motorTorque);
        Assert.Equal(0, Wheel("RearLeft").motorTorque);
        Host.Button("Square", true);
        Step();
        Assert.Equal(-10, Wheel("FrontLeft").motorTorque);
        Host.Button("R", true);
        Step();
        Assert.Equal(10, Wheel("FrontLeft").motorTorque);

        // Two steps of LeftShift give a brake torque of 10 on both the front and rear wheels;
        // switching to LeftControl clears it.
        Host.Key(KeyCode.LeftShift, true);
        Step();
        Step();
        Assert.Equal(10, Wheel("RearRight").brakeTorque);
        Assert.Equal(10, Wheel("FrontLeft").brakeTorque);
        Host.Key(KeyCode.LeftShift, false);
        Host.Key(KeyCode.LeftControl, true);
        Step();
        Assert.Equal(0, Wheel("RearRight").brakeTorque);

        // The wheel meshes take their collider's position; the left mesh is turned 180° about y
        // and the right one is not.
        var mesh = Field<Transform>(car, "FrontLeftWheelTransform");
        Assert.Equal(Wheel("FrontLeft").transform.position, mesh.position);
        Assert.Equal(180, mesh.eulerAngles.y, 3);
        Assert.Equal(0, Field<Transform>(car, "FrontRightWheelTransform").eulerAngles.y, 3);
    }

    [Fact]
    public void JumpsOnceUntilTheGroundRayFindsTheField()
    {
        // Holding LeftControl turns the grounded step's −10 into −5, a rise of 5. At y 1, Cross
        // adds nothing. After one grounded step, Cross gives the same +5 again.
        Assert.Equal(-10, RiseInOneStep(), 3);
        Host.Key(KeyCode.LeftControl, true);
        Assert.Equal(-5, RiseInOneStep(), 3);
        Host.Key(KeyCode.LeftControl, false);
        car.transform.position = new Vector3(0, 1, -4.63f);
        Host.Button("Cross", true);
        Assert.Equal(0, RiseInOneStep(), 3);
        Host.Button("Cross", false);
        car.transform.position = new Vector3(0, 0.05f, -4.63f);
        Step();
        Host.Button("Cross", true);
        Assert.Equal(-5, RiseInOneStep(), 3);
    }

    [Fact]
    public void BoostSpendsEnergyForGrip()
    {
        // Boost spends 5 per step from the 25 that the car starts with, which the pickup test also
        // expects: 20, then 15. While it lasts, Trails shows and rear stiffness is 4; both reset
        // on release. Mouse button 1 boosts as well.
        Host.Button("L", true);
        Step();
        Assert.Equal(20, car.CarEnergy);
        Step();
        Assert.Equal(15, car.CarEnergy);
        Assert.True(Host.Active(Field<GameObject>(car, "Trails")));
        Assert.Equal(4, Wheel("RearLeft").forwardFriction.stiffness);
        Host.Button("L", false);
        Step();
        Assert.Equal(15, car.CarEnergy);
        Assert.False(Host.Active(Field<GameObject>(car, "Trails")));
        Assert.Equal(1, Wheel("RearLeft").forwardFriction.stiffness);
        Host.Mouse(1, true);
        Step();
        Assert.Equal(10, car.CarEnergy);
    }

    [Fact]
    public void NoBoostAtZeroEnergy()
    {
        // The first step spends the last 5. At 0 energy there is no boost, so Trails is off and
        // stiffness is 1.
        car.CarEnergy = 5;
        Host.Mouse(1, true);
        Step();
        Step();
        Assert.Equal(0, car.CarEnergy);
        Assert.False(Host.Active(Field<GameObject>(car, "Trails")));
        Assert.Equal(1, Wheel("FrontRight").forwardFriction.stiffness);
    }

    [Fact]
    public void SpaceOrUpDownDownTogglesTheCameraLockOncePerPush()
    {
        // Advance(0.1f) runs 5 frames. Holding Space through them toggles the lock once, UpDown at
        // −1 toggles it back once, and UpDown at +1 leaves it.
        Host.Key(KeyCode.Space, true);
        Host.Advance(0.1f);
        Assert.True(car.IsCamLock);
        Host.Key(KeyCode.Space, false);
        Host.Axis("UpDown", -1);
        Host.Advance(0.1f);
        Assert.False(car.IsCamLock);
        Host.Axis("UpDown", 0);
        Step();
        Host.Axis("UpDown", 1);
        Step();
        Assert.False(car.IsCamLock);
    }

    [Fact]
    public void SticksToSurfacesButNotToTheBall()
    {
        // On the ground the car turns its gravity off. Raised to y 1, nothing pulls it and gravity
        // is on again. With only the ball below it, gravity is turned back on.
        Step();
        Assert.False(body.useGravity);
        car.transform.position = new Vector3(0, 1, -4.63f);
        Assert.Equal(0, RiseInOneStep());
        Assert.True(body.useGravity);
        game.Ball.transform.position = new Vector3(0, 0.7f, -4.63f);
        body.useGravity = false;
        Step();
        Assert.True(body.useGravity);
    }

    [Fact]
    public void EngineSoundFollowsSpeed()
    {
        car.transform.position = new Vector3(0, 1, -4.63f);
        Host.Axis("Vertical", 1);
        // On the high sound, speed 5 gives a pitch of 1.5 and speed 10 gives 2; at 0.4 the low
        // sound takes over.
        body.velocity = new Vector3(0, 0, 5);
        Step();
        Assert.Equal(1.5f, car.highAcc.pitch, 3);
        Assert.True(car.highAcc.enabled);
        Assert.False(car.low.enabled);
        body.velocity = new Vector3(0, 0, 10);
        Step();
        Assert.Equal(2, car.highAcc.pitch);
        body.velocity = new Vector3(0, 0, 0.4f);
        Step();
        Assert.False(car.highAcc.enabled);
        Assert.True(car.low.enabled);
    }

    [Fact]
    public void HudShowsEnergy()
    {
        // 80 energy shows as "80" with a fill of 0.8, which is 80 / 100.
        car.CarEnergy = 80;
        Step();
        var hud = GameObject.FindGameObjectWithTag("UIPlayer").transform;
        Assert.Equal("80", HudText.text);
        Assert.Equal(0.8f, hud.GetChild(0).GetComponent<Image>().fillAmount, 3);
        Assert.Equal(Color.green, hud.GetChild(1).GetComponent<Image>().color);
    }

    /// <summary>
    /// The pairs 76/75 and 41/40 mark the edges of the yellow band.
    /// </summary>
    [Theory]
    [InlineData(76, "green")]
    [InlineData(75, "yellow")]
    [InlineData(41, "yellow")]
    [InlineData(40, "red")]
    public void HudColourBands(float energy, string band)
    {
        car.CarEnergy = energy;
        Step();
        var colour = band == "green" ? Color.green : band == "yellow" ? Color.yellow : Color.red;
        Assert.Equal(colour, HudText.color);
        Assert.Equal(colour, GameObject.FindGameObjectWithTag("UIPlayer").transform.GetChild(0).GetComponent<Image>().color);
    }

    [Fact]
    public void EnergyPickupFeedsCarsAndRecharges()
    {
        // A Ball-tagged collider leaves the player's 25 untouched. The car then goes from 25 to 50
        // and both pickup children hide, so a second touch adds nothing. After Advance(10), 500
        // frames, they show again and the CPU car gains 25.
        var pickup = Named("EnergyPickup");
        var cpu = game.Car2.GetComponent<CarCPUController>();
        Host.Send(pickup, "OnTriggerEnter", Host.Box(new GameObject { tag = "Ball" }, Vector3.zero));
        Assert.Equal(25, car.CarEnergy);
        Host.Send(pickup, "OnTriggerEnter", car.GetComponent<Collider>());
        Assert.Equal(50, car.CarEnergy);
        Assert.False(Host.Active(pickup.transform.GetChild(0).gameObject));
        Assert.False(Host.Active(pickup.transform.GetChild(1).gameObject));
        Host.Send(pickup, "OnTriggerEnter", car.GetComponent<Collider>());
        Assert.Equal(50, car.CarEnergy);

        Host.Advance(10);
        Assert.True(Host.Active(pickup.transform.GetChild(0).gameObject));
        Assert.True(Host.Active(pickup.transform.GetChild(1).gameObject));
        float before = cpu.CarEnergy;
        Host.Send(pickup, "OnTriggerEnter", cpu.GetComponent<Collider>());
        Assert.Equal(before + 25, cpu.CarEnergy);
    }

    [Theory]
    [InlineData(90, 100)]
    [InlineData(100, 100)]
    [InlineData(120, 120)]
    public void PickupCapsEnergyAt100(float energy, float after)
    {
        // 90 + 25 is held at 100 and 100 stays at 100, but 120 is left at 120: the cap limits what
        // a pickup adds and never lowers energy.
        car.CarEnergy = energy;
        Host.Send(Named("EnergyPickup"), "OnTriggerEnter", car.GetComponent<Collider>());
        Assert.Equal(after, car.CarEnergy);
    }

    [Fact]
    public void RayPointNearTheBallPushesItWithForwardSpeed()
    {
        var hits = car.GetComponent<CarRayHitBall>();
        var ball = game.Ball;
        // At a forward speed of 2, the collision plays no Hit1. The next step gives the ball 2 ×
        // 14000 × 0.02 = 560 forward and one step of −9.8 gravity, and plays Hit2. At speed 5 Hit1
        // plays, and Hit2 is not played again.
        ball.transform.position = new Vector3(0, 0.05f, -3.2f);
        body.velocity = new Vector3(0, 0, 2);
        Host.Send(car.gameObject, "OnCollisionEnter", new Collision());
        Assert.Equal(0, Host.Plays(hits.Hit1));
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Step();
        Assert.Equal(2 * 14000 * 0.02f, ball.GetComponent<Rigidbody>().velocity.z, 1);
        Assert.Equal(-9.8f * 0.02f, ball.GetComponent<Rigidbody>().velocity.y, 3);
        Assert.Equal(1, Host.Plays(hits.Hit2));

        body.velocity = new Vector3(0, 0, 5);
        Host.Send(car.gameObject, "OnCollisionEnter", new Collision());
        Assert.Equal(1, Host.Plays(hits.Hit1));
        Step();
        Assert.Equal(1, Host.Plays(hits.Hit2));
    }

    [Fact]
    public void AntiRollPushesOnlyTheGroundedWheel()
    {
        car.transform.position = new Vector3(0, 1, -4.63f);
        Assert.Equal(0, RiseInOneStep());
        // At y 1 no force acts. A 0.4 × 0.2 × 0.4 box placed at x −0.6 or +0.6 grounds one wheel
        // at a time, and each time that step's rise is 5000 × 0.02 = 100.
        var step = Host.Box(new GameObject(), new Vector3(0.4f, 0.2f, 0.4f));
        foreach (var x in new[] { -0.6f, 0.6f })
        {
            step.transform.position = new Vector3(x, 1, -3.93f);
            Assert.Equal(5000 * 0.02f, RiseInOneStep(), 3);
        }
    }
}
