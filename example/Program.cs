// Plays one session as a player would, through the game's own scripts, and prints what the screen
// shows: the scene, the countdown, the clock, the score, the result, the online status and rooms.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Run(0.1f);

        Say("Arcade pressed");
        Find<MainMenuController>("MenuController").BtnArcadeAction();
        Run(4);

        var game = Find<GameController>("GameCtrl");
        var car = game.PlayerCar.GetComponent<CarController>();
        Say("Throttle and boost held");
        Host.Axis("Vertical", 1);
        Host.Button("L", true);
        Run(0.1f);
        Say("Energy HUD: " + Hud());
        Host.Button("L", false);
        // No contacts here: the pull toward the surface adds up in the velocity, so the jump shows
        // as the change it makes beside a step without it.
        var body = car.GetComponent<Rigidbody>();
        float before = body.velocity.y;
        Run(0.02f);
        float pull = body.velocity.y - before;
        Host.Key(KeyCode.LeftControl, true);
        Run(0.02f);
        Host.Key(KeyCode.LeftControl, false);
        Say("Jump: " + (body.velocity.y - before - 2 * pull).ToString("+0.0") + " m/s upward");
        Host.Send(Scenes.Named["EnergyPickup"], "OnTriggerEnter", car.GetComponent<Collider>());
        Run(0.02f);
        Say("Energy pickup taken, HUD: " + Hud());
        Host.Axis("Vertical", 0);

        var ball = game.Ball.GetComponent<Collider>();
        Say("The ball enters goal A");
        Host.Send(Scenes.Named["GoalA"], "OnTriggerEnter", ball);
        Run(10);
        Say("The ball enters goal A");
        Host.Send(Scenes.Named["GoalA"], "OnTriggerEnter", ball);
        Run(1);
        Say("The ball enters goal B");
        Host.Send(Scenes.Named["GoalB"], "OnTriggerEnter", ball);
        Run(0.02f);
        while (!game.IsGameOver)
        {
            Run(Math.Min(60, game.TimeInSeconds + 0.1f));
            Say("Clock " + game.TextGameTime.text);
        }
        Run(15.1f);

        Say("Online pressed");
        var menu = Find<MainMenuController>("MenuController");
        var online = Find<OnlineManager>("OnlineManager");
        Host.OpenRoom("Friday", 6, 3);
        menu.BtnOnlineAction();
        online.ConnectToMaster();
        Run(0.1f);
        Say("Join game");
        menu.BtnJoinGameAction();
        Run(0.02f);
        Rooms();
        Say("Create game: room Arena");
        menu.BtnCreateGameAction();
        menu.InputRoomName.text = "Arena";
        online.CreateRoom();
        Run(0.1f);
        Rooms();
        Host.AddPlayer("Rival");
        Run(0.1f);
        Rooms();
        Say("Start pressed");
        FindAll<RoomItemController>().First(r => r.MyItemInfo.TypeItem == TypeItemInfo.CREATE).StartGame();
        Run(0.02f);
        Say("Rival's car comes in");
        Host.InstantiateOther("CarBlue", new Vector3(0, 0.05f, 4.63f), Quaternion.Euler(new Vector3(0, 180, 0)));
        Run(4);
        Say("The ball enters goal A");
        Host.Send(Scenes.Named["GoalA"], "OnTriggerEnter", GameObject.FindGameObjectWithTag("Ball").GetComponent<Collider>());
        Run(0.02f);
    }

    static void Say(string line)
    {
        Console.WriteLine("> " + line);
        Show();
    }

    static T Find<T>(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<T>();

    static IEnumerable<T> FindAll<T>() => GameObject.FindGameObjectsWithTag("Untagged").Select(o => o.GetComponent<T>()).Where(c => c != null);

    static string Hud()
    {
        var text = GameObject.FindGameObjectWithTag("UIPlayer").transform.GetChild(1).GetChild(0).GetComponent<Text>();
        return text.text + (text.color.Equals(Color.green) ? " (green)" : text.color.Equals(Color.yellow) ? " (yellow)" : " (red)");
    }

    static void Rooms()
    {
        foreach (var item in FindAll<RoomItemController>())
            Console.WriteLine("  room {0}: {1}  [{2}]", item.transform.GetChild(0).GetComponent<Text>().text, item.transform.GetChild(1).GetComponent<Text>().text,
                string.Join(" ", Enumerable.Range(2, 4).Select(i => item.transform.GetChild(i)).Where(b => Host.Active(b.gameObject)).Select(b => b.name)));
    }

    // Runs frame by frame and prints each text on the screen when it changes.
    static void Run(float seconds)
    {
        Show();
        for (float t = 0; t < seconds - 0.001f; t += 0.02f)
        {
            Host.Advance(0.02f);
            Show();
        }
    }

    static void Show()
    {
        var game = GameObject.FindGameObjectWithTag("GameCtrl")?.GetComponent<GameController>();
        var menu = GameObject.FindGameObjectWithTag("MenuController")?.GetComponent<MainMenuController>();
        Show("Scene", game ? (game.IsOnlineGame ? "Match" : "Main") : menu ? "MainMenu" : "");
        if (game && game.TextTimer != null && Host.Active(game.Timer)) Show("Timer", game.TextTimer.text);
        if (game) Show("Score", game.TextTeamAPoints.text + " - " + game.TextTeamBPoints.text);
        if (game && game.TextResults != null && Host.Active(game.Results)) Show("Result", game.TextResults.text);
        var status = GameObject.FindGameObjectWithTag("OnlineManager")?.GetComponent<OnlineManager>().OnlineStatus;
        if (status) Show("Online status", status.text);
    }

    static void Show(string what, string value)
    {
        if (shown.TryGetValue(what, out var old) && old == value) return;
        shown[what] = value;
        if (value != "") Console.WriteLine("{0}: {1}", what, value);
    }
}
