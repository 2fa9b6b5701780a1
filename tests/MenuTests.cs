/*
 * Loads MainMenu before each test and drives the menu panels, the Photon lobby and room flow
 * through OnlineManager, the room list entries, the car showroom and a few smaller menu parts.
 * Connect opens the online panel and runs 0.04 s, so the master connection and then the lobby both
 * complete. Create opens the create panel, types a name and creates the room in one step. Rooms
 * and players belonging to others come from Host.OpenRoom, CloseRoom and AddPlayer. Results are
 * read mostly from the menu's OnlineStatus text and from which objects are active.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    readonly MainMenuController menu;
    readonly OnlineManager online;

    /// <summary>
    /// xUnit builds the class again for each test, so every test starts from a freshly loaded menu.
    /// </summary>
    public MenuTests()
    {
        Load("MainMenu");
        menu = Find<MainMenuController>("MenuController");
        online = Find<OnlineManager>("OnlineManager");
    }

    string Status => menu.OnlineStatus.text;

    void Connect()
    {
        menu.BtnOnlineAction();
        online.ConnectToMaster();
        Host.Advance(0.04f);
    }

    void Create(string name)
    {
        menu.BtnCreateGameAction();
        menu.InputRoomName.text = name;
        online.CreateRoom();
        Step();
    }

    /// <summary>
    /// Child 0 of a room entry holds the room name and child 1 the count as "players / max".
    /// </summary>
    static string Text(Transform item, int child) => item.GetChild(child).GetComponent<Text>().text;

    /// <summary>
    /// Reads the named button object from a room entry's controller and reports whether it is
    /// active.
    /// </summary>
    static bool Shown(Transform item, string button) => Host.Active(Field<GameObject>(item.GetComponent<RoomItemController>(), button));

    [Fact]
    public void ButtonsSwitchPanelsAndReloadDisconnects()
    {
        menu.BtnOnlineAction();
        Assert.True(Host.Active(menu.UIGames));
        Assert.False(Host.Active(menu.UIMainMenu));
        menu.BtnCreateGameAction();
        Assert.True(Host.Active(menu.UICreateGame) && Host.Active(menu.UIInputRoomName) && Host.Active(menu.UIBtnCreateRoom));
        // The create panel shows its input and button but hides the join panel and the
        // created-room panel.
        Assert.False(Host.Active(menu.UIJoinGame) || Host.Active(menu.UIPanelRoomCreated));
        menu.BtnJoinGameAction();
        Assert.True(Host.Active(menu.UIJoinGame));
        Assert.False(Host.Active(menu.UICreateGame));

        Connect();
        // Reloading disconnects at once; the old menu is gone one step later and a new one has
        // taken its place.
        menu.BtnReloadScene();
        Assert.False(PhotonNetwork.IsConnected);
        Step();
        Assert.True(menu == null);
        Assert.NotNull(Find<MainMenuController>("MenuController"));
    }

    [Fact]
    public void ConnectReachesTheLobbyAndEnablesTheRoomButtons()
    {
        online.ConnectToMaster();
        Assert.Equal("Connecting to Master", Status);
        Step();
        Assert.Equal("Connected to Master", Status);
        // Connection advances one stage per step, and the room buttons stay disabled until the
        // lobby is reached.
        Assert.False(menu.BtnCreateRoom.interactable);
        Step();
        Assert.Equal("Connected to Lobby", Status);
        Assert.True(menu.BtnCreateRoom.interactable && menu.BtnJoinRoom.interactable);
        menu.DeactivateBtnsCreateJoinRoom();
        online.ConnectToMaster();
        // Connecting again while already in the lobby re-enables the buttons at once.
        Assert.True(menu.BtnCreateRoom.interactable && menu.BtnJoinRoom.interactable);
    }

    [Fact]
    public void CreateRoomShowsTheCreatedRoom()
    {
        Connect();
        menu.BtnCreateGameAction();
        menu.InputRoomName.text = "Arena";
        online.CreateRoom();
        Assert.Equal("Creating room: Arena", Status);
        Step();
        // The created room's entry is the first child of the created-room panel.
        var item = menu.UIPanelRoomCreated.transform.GetChild(0);
        Assert.Equal("Arena", Text(item, 0));
        // The local player alone makes "1 / 2".
        Assert.Equal("1 / 2", Text(item, 1));
        Assert.False(Host.Active(menu.UIInputRoomName) || Host.Active(menu.UIBtnCreateRoom));
        Assert.True(Host.Active(menu.UIPanelRoomCreated));
        Assert.Equal("Joined in Room Arena", Status);
    }

    [Fact]
    public void RoomListIsRebuiltAndAnEntryJoinsItsRoom()
    {
        Host.OpenRoom("Friday", 6, 3);
        Connect();
        var first = menu.RoomItemList.Single();
        Assert.Equal("Friday", Text(first.transform, 0));
        Assert.Equal("3 / 6", Text(first.transform, 1));
        Host.OpenRoom("Later", 4, 1);
        Step();
        // A room list update rebuilds every entry, so the earlier entry has been destroyed.
        Assert.True(first == null);
        // Unity's bool conversion drops destroyed entries that remain in RoomItemList.
        var entries = menu.RoomItemList.Where(i => i).ToList();
        Assert.Equal(new[] { "Friday", "Later" }, entries.Select(i => Text(i.transform, 0)));
        Host.CloseRoom("Later");
        Step();
        entries = menu.RoomItemList.Where(i => i).ToList();
        Assert.Equal("Friday", Text(entries.Single().transform, 0));

        menu.BtnJoinGameAction();
        Step();
        entries[0].GetComponent<RoomItemController>().JoinGame();
        Step();
        Assert.Equal("Joined in Room Friday", Status);
        // The room held 3 players, and joining it makes 4.
        Assert.Equal(4, PhotonNetwork.CurrentRoom.PlayerCount);
        Host.AddPlayer("Rival");
        Step();
        Assert.Equal("Player Rival has entered in the room: Friday", Status);
    }

    [Fact]
    public void RoomItemButtonsFollowTheLocalRoomAndStartLoadsTheMatch()
    {
        Host.OpenRoom("Other", 2, 1);
        Connect();
        var join = menu.RoomItemList.Single().transform;
        menu.BtnJoinGameAction();
        Step();
        // A room with space shows BtnJoin.
        Assert.True(Shown(join, "BtnJoin") && !Shown(join, "BtnJoinRed") && !Shown(join, "BtnStart"));
        Create("Arena");
        Step();
        var created = menu.UIPanelRoomCreated.transform.GetChild(0);
        // The room created here shows BtnStartRed while it waits for a second player, and BtnStart
        // once that player arrives.
        Assert.True(Shown(created, "BtnStartRed") && !Shown(created, "BtnStart") && !Shown(created, "BtnJoin"));
        Host.AddPlayer("Rival");
        Step();
        Assert.True(Shown(created, "BtnStart") && !Shown(created, "BtnStartRed"));
        Assert.Equal("2 / 2", Text(created, 1));
        menu.BtnJoinGameAction();
        Step();
        // The test expects this entry to show as full with BtnJoinRed after the join panel
        // refreshes.
        Assert.True(Shown(join, "BtnJoinRed") && !Shown(join, "BtnJoin"));
        Assert.Equal("2 / 2", Text(join, 1));

        created.GetComponent<RoomItemController>().StartGame();
        // StartGame is called twice; the match that loads is still an online game.
        created.GetComponent<RoomItemController>().StartGame();
        Step();
        Assert.True(Find<GameController>("GameCtrl").IsOnlineGame);
    }

    [Fact]
    public void ShowroomCyclesCarsAndHidesButtonsWhilePressedOutsideTheUI()
    {
        var showroom = Named("Showroom").GetComponent<CarsMenu>();
        // Builds one character per showroom car, "1" when it is shown. With three cars NextCar
        // wraps back to the first and PreviousCar from the first goes to the last.
        string Shown() => string.Concat(showroom.Cars.Select(c => Host.Active(c) ? "1" : "0"));
        Assert.Equal("100", Shown());
        showroom.NextCar();
        Assert.Equal("010", Shown());
        showroom.NextCar();
        showroom.NextCar();
        Assert.Equal("100", Shown());
        showroom.PreviousCar();
        Assert.Equal("001", Shown());

        Host.PointerOverUI(true);
        Host.Mouse(0, true);
        Step();
        // A press over the UI leaves the buttons shown.
        Assert.True(Host.Active(showroom.Buttons));
        Host.Mouse(0, false);
        Host.PointerOverUI(false);
        Host.Mouse(0, true);
        Host.Advance(0.1f);
        // A press outside the UI hides the buttons within 0.1 s.
        Assert.False(Host.Active(showroom.Buttons));
        Host.Mouse(0, false);
        Host.Touches(new Touch { phase = TouchPhase.Began });
        Step();
        Assert.False(Host.Active(showroom.Buttons));
        Host.Touches();
        Step();
        // A began touch also hides the buttons, and they come back once no touches remain.
        Assert.True(Host.Active(showroom.Buttons));
    }

    [Fact]
    public void MenuPlaysOneMusicAtRandom() =>
        Assert.Single(Field<AudioSource[]>(Named("MenuSound").GetComponent<MenuSound>(), "Musics"), m => m.isPlaying);

    [Fact]
    public void ScreenGoesToTheOptionsResolution() => Assert.Equal((704, 448, true), Host.Resolution);

    [Fact]
    public void KeyboardFollowsTheDrag()
    {
        var keyboard = Named("Keyboard").GetComponent<KeyboardDragHandler>();
        keyboard.OnDrag(new PointerEventData { position = new Vector3(100, 50, 0) });
        // OnDrag moves the keyboard to the pointer position.
        Assert.Equal(new Vector3(100, 50, 0), keyboard.transform.position);
    }

    [Fact]
    public void CreateRoomRules()
    {
        Connect();
        // An empty name creates no room and leaves the lobby status unchanged.
        Create("");
        Assert.Equal("Connected to Lobby", Status);
        Assert.False(PhotonNetwork.InRoom);

        Host.OpenRoom("Taken", 6, 1);
        Create("Taken");
        // An existing name fails with this message, which has two spaces before the name.
        Assert.Equal("Fail creating room:  Taken", Status);

        Create("Arena");
        Assert.True(PhotonNetwork.InRoom);
        // Creating again while in a room leaves that room and asks for a retry; within 0.04 s the
        // status is back at the lobby.
        online.CreateRoom();
        Assert.Equal("Try create room again!.", Status);
        Assert.False(PhotonNetwork.InRoom);
        Host.Advance(0.04f);
        Assert.Equal("Connected to Lobby", Status);
    }

    [Fact]
    public void JoinFailsForMissingOrFullRooms()
    {
        Host.OpenRoom("Full", 2, 2);
        Connect();
        menu.InputRoomName.text = "typed";
        foreach (var name in new[] { "Full", "Gone" })
        {
            // The room name comes from the argument and not from the typed text; both the full
            // 2-of-2 room and a missing room fail.
            online.JoinGame(name);
            Step();
            Assert.Equal("Fail joining room:  " + name, Status);
            Assert.False(PhotonNetwork.InRoom);
        }
    }
}
