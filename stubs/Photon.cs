// Stand-in for Photon PUN (not the real one): an in-process loopback server for one local client.
// Every other client is played by the host (Host). Callbacks are queued and delivered at the next
// frame to every active MonoBehaviourPunCallbacks. No networking.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public class RoomOptions
    {
        public byte MaxPlayers { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class RoomInfo
    {
        internal bool visible = true;
        public string Name { get; internal set; }
        public byte PlayerCount { get; internal set; }
        public byte MaxPlayers { get; internal set; }
        public bool RemovedFromList { get; internal set; }
    }

    public class Room : RoomInfo { }

    public class Player
    {
        public string NickName { get; internal set; }
    }
}

namespace Photon.Pun
{
    /// <summary>
    /// Real PUN also has other targets, such as Others and MasterClient; this stub offers only All.
    /// </summary>
    public enum RpcTarget { All }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }

    public class PhotonView : Component
    {
        // Set for network instantiated objects; a view placed in a scene belongs to the master.
        internal bool? mine;
        public bool IsMine => mine ?? PhotonNetwork.IsMasterClient;

        // Calls the [PunRPC] method of that name on this object, here; the other clients are played by the host.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            var scripts = gameObject.components.OfType<MonoBehaviour>()
                .Where(b => b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetCustomAttribute<PunRPC>() != null)
                .ToList();
            // Real PUN logs an error when no [PunRPC] method matches and sends the call to the
            // other clients; this stub throws and calls the method locally only.
            if (scripts.Count == 0) throw new MissingMethodException("No [PunRPC] method " + methodName + " on " + gameObject.name);
            foreach (var b in scripts) Engine.Call(b, methodName, parameters);
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
    }

    public static class PhotonNetwork
    {
        internal static List<Room> rooms = new List<Room>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static List<Action<MonoBehaviourPunCallbacks>> callbacks = new List<Action<MonoBehaviourPunCallbacks>>();
        private static bool inLobby;

        public static bool IsConnected { get; private set; }
        public static bool IsMasterClient { get; private set; }
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static bool AutomaticallySyncScene { get; set; }
        public static string GameVersion { get; set; }

        internal static void Reset()
        {
            rooms.Clear(); callbacks.Clear();
            inLobby = IsConnected = IsMasterClient = false;
            CurrentRoom = null;
        }

        internal static void Queue(Action<MonoBehaviourPunCallbacks> callback) => callbacks.Add(callback);

        // The lobby's room list: every visible room when the client joins it, later only the rooms
        // that changed, a room that is gone flagged RemovedFromList.
        internal static void QueueRoomList(params Room[] changed)
        {
            var list = new List<RoomInfo>((changed.Length > 0 ? changed : rooms.ToArray()).Where(r => r.visible));
            if (inLobby) Queue(c => c.OnRoomListUpdate(list));
        }

        internal static void Dispatch()
        {
            var due = callbacks;
            callbacks = new List<Action<MonoBehaviourPunCallbacks>>();
            foreach (var callback in due)
                foreach (var c in Engine.Behaviours(Engine.objects.ToList()).OfType<MonoBehaviourPunCallbacks>())
                {
                    try { callback(c); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
        }

        public static void ConnectUsingSettings()
        {
            IsConnected = true;
            Queue(c => c.OnConnectedToMaster());
        }

        public static void JoinLobby()
        {
            inLobby = true;
            Queue(c => c.OnJoinedLobby());
            QueueRoomList();
        }

        public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (rooms.Any(r => r.Name == roomName))
            {
                Queue(c => c.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                return;
            }
            var room = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers, visible = roomOptions.IsVisible };
            rooms.Add(room);
            // CurrentRoom and InRoom change at once here, before OnJoinedRoom is delivered,
            // whereas real PUN sets them only when the server replies. CreateRoom and JoinRoom
            // return nothing here, unlike PUN's bool.
            Enter(room, true);
            Queue(c => c.OnCreatedRoom());
            Queue(c => c.OnJoinedRoom());
        }

        public static void JoinRoom(string roomName)
        {
            var room = rooms.FirstOrDefault(r => r.Name == roomName);
            if (room == null || room.PlayerCount >= room.MaxPlayers)
            {
                string message = room == null ? "Game does not exist" : "Game full";
                Queue(c => c.OnJoinRoomFailed((short)(room == null ? 32758 : 32765), message));
                return;
            }
            Enter(room, false);
            Queue(c => c.OnJoinedRoom());
        }

        private static void Enter(Room room, bool master)
        {
            room.PlayerCount++;
            CurrentRoom = room;
            IsMasterClient = master;
            inLobby = false;
        }

        public static void LeaveRoom()
        {
            Leave();
            // Real PUN calls OnLeftRoom before OnConnectedToMaster; this stub queues only the
            // latter, and Disconnect queues no OnDisconnected.
            Queue(c => c.OnConnectedToMaster());
        }

        private static void Leave()
        {
            if (CurrentRoom != null && --CurrentRoom.PlayerCount == 0) rooms.Remove(CurrentRoom);
            CurrentRoom = null;
            IsMasterClient = false;
        }

        public static void Disconnect()
        {
            Leave();
            IsConnected = inLobby = false;
        }

        /// <summary>
        /// This stub only loads the scene locally and ignores AutomaticallySyncScene, while real
        /// PUN makes the other clients follow the master.
        /// </summary>
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        /// <summary>
        /// The group argument is ignored in this stub.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) =>
            Spawn(prefabName, position, rotation, true);

        internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, bool mine) =>
            Engine.Clone(prefabs[prefabName], null, g =>
            {
                g.transform.position = position;
                g.transform.rotation = rotation;
                foreach (var view in g.Tree().SelectMany(o => o.components.OfType<PhotonView>())) view.mine = mine;
            });
    }
}
