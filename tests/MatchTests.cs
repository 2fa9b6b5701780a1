/*
 * Plays the offline arcade match started from the main menu, checking the countdown, the clock,
 * the goals, the result text and the return to the menu after the end. Goal fires a trigger entry
 * on a goal object, either with the real ball's collider or with a zero-size box on a new object
 * carrying another tag, so the tests can check which colliders score. Checks are placed on either
 * side of each whole second to pin the moment a count appears.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests : Play
{
    static void Goal(string goal, string tag = "Ball")
    {
        // Only the default tag "Ball" uses the match ball; any other tag gets a new collider so
        // that the tag alone decides.
        var other = tag == "Ball" ? Find<GameController>("GameCtrl").Ball.GetComponent<Collider>() : Host.Box(new GameObject { tag = tag }, Vector3.zero);
        Host.Send(Named(goal), "OnTriggerEnter", other);
    }

    [Fact]
    public void ArcadeMatchCountsDownScoresEndsAndGoesBackToTheMenu()
    {
        Load("MainMenu");
        var oldOnline = Find<OnlineManager>("OnlineManager");
        // The lobby is connected first so the end of the match can be seen to disconnect it.
        oldOnline.ConnectToMaster();
        Find<MainMenuController>("MenuController").BtnArcadeAction();
        // Arcade is pressed twice; the checks below expect a single countdown that still starts at
        // "3".
        Find<MainMenuController>("MenuController").BtnArcadeAction();
        Host.Advance(0.02f);
        var game = Find<GameController>("GameCtrl");
        var whistle = Field<AudioSource>(game, "RefereeWisthle");
        // 05:00 is the 300 s that TimeInSeconds still holds while "2" is shown.
        Assert.Equal("05:00", game.TextGameTime.text);
        Host.Advance(0.02f);
        Assert.Equal("3", game.TextTimer.text);
        foreach (var count in new[] { "2", "1", "0" })
        {
            // Each count appears exactly one second after the one before: not yet at 0.98 s, shown
            // at 1.00 s.
            Host.Advance(0.98f);
            Assert.NotEqual(count, game.TextTimer.text);
            Host.Advance(0.02f);
            Assert.Equal(count, game.TextTimer.text);
            if (count == "2") Assert.Equal(300, game.TimeInSeconds);
        }
        Assert.False(game.IsGameStarted);
        Host.Advance(0.5f);
        // The match starts within half a second of "0"; the countdown object is hidden and the
        // whistle has sounded once.
        Assert.True(game.IsGameStarted);
        Assert.False(Host.Active(game.Timer));
        Assert.Equal(1, Host.Plays(whistle));
        Assert.Equal(game.TextGameTime.text, game.TextGameTimeShadow.text);

        var ball = game.Ball;
        var cube = Named("Cube").transform;
        ball.transform.position = new Vector3(3, 1, 4);
        ball.GetComponent<Rigidbody>().velocity = new Vector3(1, 1, 1);
        game.Car1.transform.position = new Vector3(7, 0, 7);
        game.Car4.transform.eulerAngles = Vector3.zero;
        Host.Advance(0.02f);
        // One step later the Cube is expected to face the ball.
        Assert.Equal(1, Vector3.Dot(cube.forward, (ball.transform.position - cube.position).normalized), 3);
        // A ball in GoalA counts for team A and fires the blue effects and the vuvuzelas. It also
        // puts the ball at (0, 2, 0) at rest and returns the cars to their kick-off places.
        Goal("GoalA");
        Assert.Equal("1", game.TextTeamAPoints.text);
        Assert.True(Host.Playing(Field<ParticleSystem>(game, "ExplosionBlue")) && Host.Playing(Field<ParticleSystem>(game, "SparksBlue")) && Host.Playing(Field<ParticleSystem>(game, "TrailBlue")));
        Assert.False(Host.Playing(Field<ParticleSystem>(game, "ExplosionRed")));
        Assert.Equal(1, Host.Plays(Field<AudioSource>(game, "Vuvuzelas")));
        Assert.Equal(new Vector3(0, 2, 0), ball.transform.position);
        Assert.Equal(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
        Assert.Equal(new Vector3(0, 0.05f, -4.63f), game.Car1.transform.position);
        Assert.Equal(180, game.Car4.transform.eulerAngles.y, 3);
        Goal("GoalB");
        Assert.Equal("1", game.TextTeamBPoints.text);
        Assert.True(Host.Playing(Field<ParticleSystem>(game, "ExplosionRed")) && Host.Playing(Field<ParticleSystem>(game, "SparksRed")) && Host.Playing(Field<ParticleSystem>(game, "TrailRed")));
        // This third goal leaves A ahead by 2 to 1.
        Goal("GoalA");

        // The 300 s clock runs out, A has won, and the whistle count reaches 3; Photon is still
        // connected at this point.
        Host.Advance(300.5f);
        Assert.Equal("00:00", game.TextGameTime.text);
        Assert.Equal("WIN", game.TextResults.text);
        Assert.True(Host.Active(game.Results));
        Assert.Equal(3, Host.Plays(whistle));
        Assert.True(PhotonNetwork.IsConnected);

        // Fifteen seconds after the end the match disconnects and returns to the menu. The menu's
        // new OnlineManager is the only one tagged, and it is wired to the new menu.
        Host.Advance(15);
        Assert.False(PhotonNetwork.IsConnected);
        var menu = Find<MainMenuController>("MenuController");
        var online = Find<OnlineManager>("OnlineManager");
        Assert.Single(GameObject.FindGameObjectsWithTag("OnlineManager"));
        // Unity's == reports a destroyed object as null, so this confirms the old manager was
        // destroyed.
        Assert.True(oldOnline == null);
        Assert.Same(menu, online.MainMenuCtrl);
        Assert.Same(menu.OnlineStatus, online.OnlineStatus);

        menu.BtnArcadeAction();
        Host.Advance(1.04f);
        // A second match from the returned menu shows "2" after 1.04 s, so its countdown runs as
        // in the first match.
        Assert.Equal("2", Find<GameController>("GameCtrl").TextTimer.text);
    }

    [Theory]
    [InlineData(2, 1, "WIN", 185 / 255f)]
    [InlineData(0, 1, "LOSE", 185 / 255f)]
    [InlineData(1, 1, "DRAW", 1f)]
    public void ResultFollowsTheScoreForTheYellowPlayer(int a, int b, string result, float green)
    {
        var game = Arcade();
        Host.Advance(4);
        for (int i = 0; i < a; i++) Goal("GoalA");
        for (int i = 0; i < b; i++) Goal("GoalB");
        game.TimeInSeconds = 0.01f;
        Host.Advance(0.04f);
        Assert.Equal(result, game.TextResults.text);
        Assert.Equal(green, game.TextResults.color.g, 3);
    }

    [Fact]
    public void NothingScoresButTheBallOrAfterTheEnd()
    {
        var game = Arcade();
        Host.Advance(4);
        // Objects tagged Car or left untagged do not score.
        Goal("GoalA", "Car");
        Goal("GoalB", "Untagged");
        Assert.Equal(0, game.TeamAPoints + game.TeamBPoints);

        game.TimeInSeconds = 0.01f;
        Host.Advance(0.04f);
        // Goals after the clock has run out change neither score, nor the whistle count of 3, nor
        // the DRAW result.
        Goal("GoalA");
        Goal("GoalB");
        Host.Advance(0.5f);
        Assert.Equal("0", game.TextTeamAPoints.text);
        Assert.Equal("0", game.TextTeamBPoints.text);
        Assert.Equal(3, Host.Plays(Field<AudioSource>(game, "RefereeWisthle")));
        Assert.Equal("DRAW", game.TextResults.text);
    }
}
