/*
 * Checks single components (the arcade car, the gravity orbits and ForceTest) on hand-built
 * objects with no scene loaded, and reads their physics after each Step of 0.02 s. ArcadeCar
 * builds a ground box on the field layer and a car with a child Rigidbody sphere wired into its RB
 * field. It then runs one Step so the car has started before any test reads it. Expected values
 * are written as a force or rate times 0.02 s, so each number shows where it comes from.
 */
using UnityEngine;
using Xunit;

// Components of no named scene, each on an object of its own as a scene would hold it.
public class ComponentTests : Play
{
    static CarArcadeController ArcadeCar(out Rigidbody body)
    {
        var ground = new GameObject { layer = Scenes.FieldLayer };
        // A box 20 × 1 × 20 centred at y = -0.5 has its top at y = 0, so the car starts 0.3 above
        // the surface.
        Host.Box(ground, new Vector3(20, 1, 20)).transform.position = new Vector3(0, -0.5f, 0);
        var car = Scenes.Obj("ArcadeCar", null, "Untagged", new Vector3(0, 0.3f, 0)).AddComponent<CarArcadeController>();
        body = Scenes.Obj("Sphere", car.transform, "Untagged", car.transform.position).AddComponent<Rigidbody>();
        Scenes.Set(car, "RB", body);
        car.GroundRayPoint = car.transform;
        // The ground mask holds only the bit of the ground's layer, so the car's ground test sees
        // this box and nothing else.
        car.Driveable = 1 << Scenes.FieldLayer;
        Step();
        return car;
    }

    [Fact]
    public void ArcadeCarDrivesADetachedBodyAndTogglesTheCamera()
    {
        var car = ArcadeCar(out var body);
        Assert.Null(body.transform.parent);
        Host.Axis("Vertical", 1);
        Host.Advance(0.1f);
        // The test expects 4 × 8000 × 0.02 = 640 after five steps of full throttle.
        Assert.Equal(4 * 8000 * 0.02f, body.velocity.z, 1);
        Host.Axis("Vertical", 0);
        Host.Advance(0.04f);
        // The test expects 800 after two more steps with the throttle released, one more push of
        // 160 than before.
        Assert.Equal(5 * 8000 * 0.02f, body.velocity.z, 1);
        Host.Axis("Vertical", 1);
        Host.Axis("Horizontal", 1);
        Host.Advance(0.1f);
        // Half a second of full throttle plus 0.1 s of full steering is expected to yaw the car to
        // 18°.
        Assert.Equal(18, car.transform.eulerAngles.y, 2);
        body.transform.position = new Vector3(1, 0.3f, 2);
        Step();
        // After one step the car is expected to sit on the body's new position, so the car follows
        // the detached body.
        Assert.Equal(body.transform.position, car.transform.position);

        // Holding mouse button 1 for 0.1 s locks the camera, and an UpDown axis of -1 unlocks it.
        Host.Mouse(1, true);
        Host.Advance(0.1f);
        Assert.True(car.IsCamLock);
        Host.Axis("UpDown", -1);
        Host.Advance(0.1f);
        Assert.False(car.IsCamLock);
    }

    [Fact]
    public void ArcadeCarOnTheGroundOrInTheAir()
    {
        var car = ArcadeCar(out var body);
        // Tilted 10° about z, the car should be back to world up within 0.001 after one step on
        // the ground, with drag 3 and a fall of 10 × 0.02 = 0.2.
        car.transform.Rotate(0, 0, 10);
        body.velocity = Vector3.zero;
        Step();
        Assert.Equal(3, body.drag);
        Assert.Equal(0, Vector3.Distance(Vector3.up, car.transform.up), 3);
        Assert.Equal(-10 * 0.02f, body.velocity.y, 3);

        // At y = 5 the car counts as airborne: drag drops to 0.1 and one step adds 1000 × 0.02 =
        // 20 of downward speed.
        car.transform.position = body.transform.position = new Vector3(0, 5, 0);
        body.velocity = Vector3.zero;
        Step();
        Assert.Equal(0.1f, body.drag);
        Assert.Equal(-1000 * 0.02f, body.velocity.y, 3);
    }

    [Fact]
    public void OrbitsPullBodiesTheyCatch()
    {
        var centre = new GameObject().AddComponent<GravityOrbit>();
        centre.Gravity = 10;
        var floor = Scenes.Obj("Floor", null, "Untagged", new Vector3(0, -50, 0)).AddComponent<GravityOrbit>();
        floor.Gravity = 5;
        floor.FixedDirection = true;
        // Turning 90° about x points the floor's up along +z, while the floor itself lies below at
        // y = -50. The later checks therefore show that a fixed-direction orbit pulls along its
        // rotation and not toward its position.
        floor.transform.Rotate(90, 0, 0);
        var body = Scenes.Obj("Body", null, "Untagged", new Vector3(3, 0, 0)).AddComponent<Rigidbody>();
        body.mass = 2;
        var falling = body.gameObject.AddComponent<GravityController>();

        // The zero-size box gives the body a collider to hand to the trigger call; the centre
        // orbit catches the body first.
        Host.Send(centre.gameObject, "OnTriggerEnter", Host.Box(body.gameObject, Vector3.zero));
        Step();
        Assert.Same(centre, falling.Gravity);
        Near(new Vector3(1, 0, 0), body.transform.up);
        // The body at (3, 0, 0) turns its up away from the centre and gains 10 × 0.02 = 0.2 toward
        // it; the expected speed ignores the mass of 2.
        Near(new Vector3(-10 * 0.02f, 0, 0), body.velocity);

        // The last orbit entered takes over, so the floor now holds the body.
        Host.Send(floor.gameObject, "OnTriggerEnter", body.GetComponent<Collider>());
        body.velocity = Vector3.zero;
        Host.Advance(0.1f);
        Assert.Same(floor, falling.Gravity);
        Near(floor.transform.up, body.transform.up);
        // After 0.1 s the body is expected to move at 5 × 0.1 = 0.5 against floor.up, that is
        // along -z.
        Near(floor.transform.up * (-5 * 0.1f), body.velocity);
    }

    [Fact]
    public void ForceTestTurnsOnlyWhileUIsHeld()
    {
        var cube = new GameObject().AddComponent<ForceTest>();
        Step();
        Near(Vector3.zero, cube.transform.eulerAngles);
        Host.Key(KeyCode.U, true);
        Step();
        // Each step with U held adds 1.8° about x, and the angle stays where it was once U is
        // released.
        Assert.Equal(1.8f, cube.transform.eulerAngles.x, 2);
        Host.Key(KeyCode.U, false);
        Step();
        Assert.Equal(1.8f, cube.transform.eulerAngles.x, 2);
    }
}
