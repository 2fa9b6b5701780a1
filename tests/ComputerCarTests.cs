/*
 * Runs the offline arcade match and watches the computer car on Car4 through its CarCPUController
 * and NavMeshAgent. The tests cover where the agent is sent, when the agent is switched off for a
 * jump, how nitro spends energy and how the car halts at the end of the match. Each test gets its
 * own instance, so the constructor loads a fresh match every time.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class ComputerCarTests : Play
{
    readonly GameController game;

    public ComputerCarTests() => game = Arcade();

    /// <summary>
    /// Both properties look the component up again on each access.
    /// </summary>
    CarCPUController Cpu => game.Car4.GetComponent<CarCPUController>();
    NavMeshAgent Agent => game.Car4.GetComponent<NavMeshAgent>();

    [Fact]
    public void ChasesTheBallJumpsAtItThenHeadsForGoal()
    {
        var ball = game.Ball.transform;
        Assert.Equal(new Vector3(0, 0, 0), Host.Destination(Agent));
        Assert.Equal(10, Field<WheelCollider>(Cpu, "FrontLeftWheelCollider").motorTorque);
        ball.position = new Vector3(2, 1, 1);
        Step();
        // The destination follows the ball with its height dropped to 0.
        Assert.Equal(new Vector3(2, 0, 1), Host.Destination(Agent));
        Assert.Equal(1, Vector3.Dot(Agent.velocity.normalized, (new Vector3(2, 0, 1) - Cpu.transform.position).normalized), 3);

        // Now 0.2 from the ball, the car is expected to switch the agent off and jump with
        // velocity (0, 10, -5), sending the agent toward (0, 0, -10).
        Cpu.transform.position = new Vector3(2.2f, 1, 1);
        Step();
        Assert.Equal(new Vector3(0, 0, -10), Host.Destination(Agent));
        Assert.False(Agent.enabled);
        Near(new Vector3(0, 10, -5), Cpu.GetComponent<Rigidbody>().velocity);

        ball.position = new Vector3(5, 0.25f, 5);
        // The agent stays off through 0.48 s and is back on by 0.52 s; the step after that sends
        // it to the new ball position.
        Host.Advance(0.48f);
        Assert.False(Agent.enabled);
        Host.Advance(0.04f);
        Assert.True(Agent.enabled);
        Step();
        Assert.Equal(new Vector3(5, 0, 5), Host.Destination(Agent));
    }

    [Fact]
    public void ClosingInOnTheBallTurnsForTheGoalAsItJumps()
    {
        game.Ball.transform.position = new Vector3(2, 0, 1);
        Cpu.transform.position = new Vector3(2.7f, 0, 1);
        while (Agent.enabled) Step();
        Assert.Equal(new Vector3(0, 0, -10), Host.Destination(Agent));
    }

    [Fact]
    public void NitroRunsWhileEnergyLastsAndAddEnergyCaps()
    {
        Cpu.CarEnergy = 10;
        Step();
        // One step spends 5 of the 10 energy and raises the agent speed to 4; after three steps
        // the energy is 0 and the speed falls back to 2.
        Assert.Equal(5, Cpu.CarEnergy);
        Assert.Equal(4, Agent.speed);
        Step();
        Step();
        Assert.Equal(0, Cpu.CarEnergy);
        Assert.Equal(2, Agent.speed);
        Cpu.AddEnergy(95);
        Assert.Equal(95, Cpu.CarEnergy);
        Cpu.AddEnergy(10);
        // AddEnergy caps the total at 100: 95 + 10 gives 100, not 105.
        Assert.Equal(100, Cpu.CarEnergy);
    }

    [Fact]
    public void StopsWhenTheMatchEnds()
    {
        // The ball is put far away, and 4 s passes the countdown; a clock of 0.01 s then runs out
        // within the next 0.06 s.
        game.Ball.transform.position = new Vector3(50, 0, 50);
        Host.Advance(4);
        game.TimeInSeconds = 0.01f;
        Host.Advance(0.06f);
        Assert.True(game.IsGameOver);
        Assert.True(Agent.isStopped);
        Assert.Equal(Vector3.zero, Agent.velocity);
        Assert.Null(Cpu.Target);
    }
}
