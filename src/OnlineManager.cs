/*
 * Drives the Photon networking flow for the main menu: connect to the master server, join the
 * lobby, create or join a named room, then load the match scene. The menu controller calls public
 * methods like ConnectToMaster, CreateRoom and JoinGame, and Photon answers through the overridden
 * callbacks, which write a status text and update the menu. One instance is kept across scene
 * loads, and on Awake any other tagged copy is removed. The cached room list is the state shared
 * between lobby joins and room list updates.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;

public class OnlineManager : MonoBehaviourPunCallbacks
{
    public MainMenuController MainMenuCtrl;
    public Text OnlineStatus;
    [SerializeField]
    private int MaxPlayersPerRoom = 6;
    // The lobby's rooms by name; each room list update brings only the rooms that changed.
    private Dictionary<string, RoomInfo> CachedRoomList = new Dictionary<string, RoomInfo>();
    private string RoomToJoin;

    private void Awake()
    {
        // Every object tagged OnlineManager is found, so this instance can tell whether a copy
        // already exists.
        GameObject[] _goOM = GameObject.FindGameObjectsWithTag("OnlineManager");

        if(_goOM.Length > 1)
        {
            foreach(GameObject _go in _goOM)
            {
                // The running instance destroys every other tagged copy, then takes the menu
                // references from the scene's MenuController-tagged object.
                if(_go != gameObject)
                {
                    Destroy(_go);
                }
            }

            MainMenuCtrl = GameObject.FindGameObjectWithTag("MenuController").GetComponent<MainMenuController>();
            OnlineStatus = MainMenuCtrl.OnlineStatus;
        }
    }

    void Start()
    {
        // Keeps this manager alive across scene loads, such as the load of the match scene.
        DontDestroyOnLoad(this);
    }

    private void ShowStatus(string message)
    {
        // The status text is optional, so status messages are dropped when none is set.
        if(OnlineStatus != null)
        {
            OnlineStatus.text = message;
        }
    }

    public void DisconnectMaster()
    {
        PhotonNetwork.Disconnect();
    }

    public void ConnectToMaster()
    {
        // When already connected, no new connection is made and the create and join buttons are
        // enabled at once.
        if (!PhotonNetwork.IsConnected)
        {
            ShowStatus("Connecting to Master");
            PhotonNetwork.ConnectUsingSettings();
            // With scene sync on, clients in the room follow the master's LoadLevel, and the game
            // version keeps builds of different versions apart.
            PhotonNetwork.AutomaticallySyncScene = true;
            PhotonNetwork.GameVersion = Application.version;
        }
        else
        {
            MainMenuCtrl.ActivateBtnsCreateJoinRoom();
        }
    }

    public byte GetPlayersInActualRoom()
    {
        // Returns 0 when the local client is in no room.
        if(PhotonNetwork.CurrentRoom != null)
        {
            return PhotonNetwork.CurrentRoom.PlayerCount;
        }

        return 0;
    }

    public void CreateRoom()
    {
        // Being in a room blocks creation, so the room is left and the user must try again; no
        // room is created on this call.
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
            ShowStatus("Try create room again!.");
        }
        else
        {
            string nameRoom = MainMenuCtrl.InputRoomName.text;
            Debug.Log(nameRoom);
            // An empty name does nothing, not even a status message.
            if(!string.IsNullOrEmpty(nameRoom))
            {
                ShowStatus(string.Format("Creating room: {0}", nameRoom));
                RoomOptions roomOptions = new RoomOptions
                {
                    MaxPlayers = byte.Parse(MaxPlayersPerRoom.ToString()),
                    IsVisible = true
                };

                PhotonNetwork.CreateRoom(nameRoom, roomOptions, TypedLobby.Default);
            }
        }
    }

    public void StartGame()
    {
        PhotonNetwork.LoadLevel("Match");
    }

    public void JoinGame(string roomName)
    {
        Debug.Log(roomName);
        if (!string.IsNullOrEmpty(roomName))
        {
            // The name is kept so a failed join can report which room it was.
            RoomToJoin = roomName;
            PhotonNetwork.JoinRoom(roomName);
        }
    }

    /* VIRTUAL METHODS */

    public override void OnConnectedToMaster()
    {
        ShowStatus("Connected to Master");
        // The lobby must be joined, or no room list updates arrive.
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby()
    {
        ShowStatus("Connected to Lobby");
        // Joining the lobby brings the whole list again.
        CachedRoomList.Clear();
        MainMenuCtrl.ActivateBtnsCreateJoinRoom();
    }

    public override void OnCreatedRoom()
    {
        ShowStatus("Room Created");
        // The shown name is read from the input field, not from the created room.
        MainMenuCtrl.ShowRoomCreated(MainMenuCtrl.InputRoomName.text, PhotonNetwork.CurrentRoom.PlayerCount, MaxPlayersPerRoom);
        MainMenuCtrl.HideInputAndBtnCreateRoom();
        MainMenuCtrl.ShowUIRoomCreated();
    }

    public override void OnJoinedRoom()
    {
        ShowStatus(string.Format("Joined in Room {0}", PhotonNetwork.CurrentRoom.Name));
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        ShowStatus(string.Format("Fail creating room:  {0}", MainMenuCtrl.InputRoomName.text));
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.Log("Message: " + message);
        ShowStatus(string.Format("Fail joining room:  {0}", RoomToJoin));
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        // The whole list is rebuilt from the cached rooms, updated with the changed and removed
        // rooms of each update that arrives.
        MainMenuCtrl.CleanListRooms();
        
        // Removed rooms leave the cache and others are added or replaced, so a cache of A and B
        // with an update of B removed and C gives A and C.
        foreach(RoomInfo room in roomList)
        {
            if (room.RemovedFromList)
                CachedRoomList.Remove(room.Name);
            else
                CachedRoomList[room.Name] = room;
        }

        // Items are added in the dictionary's enumeration order.
        foreach(RoomInfo room in CachedRoomList.Values)
        {
            MainMenuCtrl.AddItemListRooms(new ItemInfo
            {
                MaxPlayers = room.MaxPlayers,
                PlayerCount = room.PlayerCount,
                Name = room.Name
            });
        }

        MainMenuCtrl.ShowListRooms();
    }

    //Player Enter Room
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        Debug.Log(string.Format("Player {0} has entered in the room: {1}", newPlayer.NickName, PhotonNetwork.CurrentRoom.Name));
        ShowStatus(string.Format("Player {0} has entered in the room: {1}", newPlayer.NickName, PhotonNetwork.CurrentRoom.Name));
    }
}
