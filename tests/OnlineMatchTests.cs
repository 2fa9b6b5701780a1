/*
 * Plays networked matches through Photon from both sides: as the master who created the room, and
 * as a client joining a room where other players' cars and the master's ball appear through
 * Host.InstantiateOther. Slot reads the GameController's CarsPositions array, so expected
 * positions follow the scene's layout. Lobby loads the menu and reaches the lobby in 0.04 s. Join
 * builds on Lobby, loads "Match" itself and adds the ball before the cars, then gives the client
 * one more step.
 */
using Photon.Pun;
using UnityEngine;
using Xunit;

public class OnlineMatchTests : Play
{
    /// <summary>
    /// The ball's spawn point in an online match.
    /// </summary>
    static readonly Vector3 Ball = new Vector3(0, 0.25f, 0);

    static Vector3 Slot(int index) => Field<Vector3[]>(Find<GameController>("GameCtrl"), "CarsPositions")[index];

    static OnlineManager Lobby()
    {
        Load("MainMenu");
        var online = Find<OnlineManager>("OnlineManager");
        online.ConnectToMaster();
        Host.Advance(0.04f);
        return online;
    }

    // A client that joins a room of maxPlayers where cars already stand in slots 0 to cars - 1;
    // the master's ball is there before the client's GameController starts.
    static GameController Join(byte maxPlayers, int cars)
    {
        var online = Lobby();
        // The room reports at least one player even when no car is placed, and the count is
        // narrowed to a byte.
        Host.OpenRoom("Room", maxPlayers, (byte)System.Math.Max(cars, 1));
        online.JoinGame("Room");
        Host.Advance(0.02f);
        PhotonNetwork.LoadLevel("Match");
        Host.Advance(0.02f);
        Host.InstantiateOther("NetworkBall", Ball, Quaternion.identity);
        // The first half of the slots hold yellow cars and the rest blue: with 6 players, 6 / 2 =
        // 3 makes slots 0 to 2 yellow and 3 to 5 blue.
        for (int i = 0; i < cars; i++) Host.InstantiateOther(i < maxPlayers / 2 ? "CarYellow" : "CarBlue", Slot(i), Quaternion.identity);
        Host.Advance(0.02f);
        return Find<GameController>("GameCtrl");
    }

    [Fact]
    public void MasterSpawnsWaitsForTheRoomCountsDownAndScoresThroughTheRpc()
    {
        var online = Lobby();
        Find<MainMenuController>("MenuController").InputRoomName.text = "Arena";
        online.CreateRoom();
        Host.AddPlayer("Rival");
        Host.Advance(0.04f);
        online.StartGame();
        Host.Advance(0.04f);
        var game = Find<GameController>("GameCtrl");
        var mine = game.Car1.GetComponent<CarController>();
        // The master's own car is Car1, yellow, at slot 0 and owned locally.
        Assert.Equal(Slot(0), game.Car1.transform.position);
        Assert.Equal(Team.YELLOW, mine.MyTeam);
        Assert.True(mine.photonView.IsMine);
        Assert.Equal(Ball, game.Ball.transform.position);

        // The other player's blue car stands at slot 3 facing 180°.
        var other = Host.InstantiateOther("CarBlue", Slot(3), Quaternion.Euler(new Vector3(0, 180, 0))).GetComponent<CarController>();
        Host.Axis("Horizontal", 1);
        Host.Advance(4.8f);
        // Cameras stay off on the other player's car, its wheels ignore local steering and its
        // gravity is off; only the local car steers to 10 on full Horizontal input.
        Assert.False(Host.Active(Field<GameObject>(other, "FPCamera")) || Host.Active(Field<GameObject>(other, "BallCamera")));
        Assert.True(Host.Active(Field<GameObject>(mine, "FPCamera")));
        Assert.Equal(0, Field<WheelCollider>(other, "FrontLeftWheelCollider").steerAngle);
        Assert.Equal(10, Field<WheelCollider>(mine, "FrontLeftWheelCollider").steerAngle);
        Assert.False(other.GetComponent<Rigidbody>().useGravity);
        Assert.Equal("", game.TextTimer.text);
        Host.Advance(0.2f);
        // The countdown has not begun at 4.8 s and shows "3" by 5.0 s.
        Assert.Equal("3", game.TextTimer.text);
        Host.Advance(3.5f);
        Assert.True(game.IsGameStarted);

        game.Ball.transform.position = new Vector3(1, 1, 1);
        // The master's goal scores for team A and resets the ball to (0, 2, 0).
        Host.Send(Named("GoalA"), "OnTriggerEnter", game.Ball.GetComponent<Collider>());
        Assert.Equal("1", game.TextTeamAPoints.text);
        Assert.True(Host.Playing(Field<ParticleSystem>(game, "ExplosionBlue")));
        Assert.Equal(new Vector3(0, 2, 0), game.Ball.transform.position);

        game.TimeInSeconds = 0.01f;
        // Fifteen seconds after the clock runs out, the master is disconnected and back at the
        // menu.
        Host.Advance(15.1f);
        Assert.NotNull(Find<MainMenuController>("MenuController"));
        Assert.False(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void JoiningClientRetriesUntilACarExistsThenTakesTheNextSlot()
    {
        var game = Join(6, 0);
        var ball = GameObject.FindGameObjectWithTag("Ball");
        // With no car in the room, the client places none of its own yet and keeps the master's
        // ball as its match ball.
        Host.Advance(0.48f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Car"));
        Assert.Same(ball, game.Ball);

        Host.InstantiateOther("CarYellow", Slot(0), Quaternion.identity);
        Host.Advance(0.6f);
        // Once the car at slot 0 exists, the client places its own car, Car2, at slot 1 within 0.6
        // s.
        Assert.NotNull(game.Car2);
        Assert.True(game.Car2.GetComponent<PhotonView>().IsMine);
        Assert.Equal(Slot(1), game.Car2.transform.position);

        game.Car2.transform.position = new Vector3(9, 9, 9);
        // On the client, a goal adds no point and leaves the ball at its spawn point, but puts the
        // client's car back on its slot.
        Host.Send(Named("GoalB"), "OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.Equal("0", game.TextTeamBPoints.text);
        Assert.Equal(Ball, ball.transform.position);
        Assert.Equal(Slot(1), game.Car2.transform.position);
    }

    [Theory]
    [InlineData(6, 2, Team.YELLOW, 2, 2)]
    [InlineData(6, 3, Team.BLUE, 3, 3)]
    [InlineData(6, 5, Team.BLUE, 5, 5)]
    [InlineData(4, 1, Team.YELLOW, 1, 1)]
    [InlineData(4, 2, Team.BLUE, 3, 3)]
    [InlineData(2, 1, Team.BLUE, 3, 3)]
    public void JoiningClientsTeamAndSlot(byte maxPlayers, int cars, Team team, int slot, int held)
    {
        var game = Join(maxPlayers, cars);
        var car = (GameObject)Scenes.Field(game, "Car" + (held + 1));
        Assert.Equal(team, car.GetComponent<CarController>().MyTeam);
        Assert.Equal(Slot(slot), car.transform.position);
        // Blue cars face 180° and yellow cars 0°.
        Assert.Equal(team == Team.BLUE ? 180 : 0, car.transform.eulerAngles.y, 3);
    }
}
