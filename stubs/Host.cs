// Host side of the Unity engine and Photon PUN stand-ins (not the real ones): what Unity's player,
// its scene files and the other Photon clients do. The example and the tests call these.
using System;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        // A new player process: no objects, no time, no input, a new loopback server.
        public static void Reset()
        {
            Engine.Reset();
            Input.axes.Clear(); Input.held.Clear(); Input.touches = new Touch[0];
            EventSystem.pointerOver = false;
            PhotonNetwork.Reset();
        }

        // Registers a scene builder under its name, as a scene in the build.
        public static void Scene(string name, Action build) => Engine.scenes[name] = build;

        // Makes a built hierarchy a prefab asset, out of the scene, registered under its name.
        public static GameObject Prefab(GameObject root)
        {
            foreach (var o in root.Tree()) Engine.objects.Remove(o);
            PhotonNetwork.prefabs[root.name] = root;
            return root;
        }

        // Gives an object a box collider of this size, as its scene file would.
        public static Collider Box(GameObject target, Vector3 size)
        {
            var box = target.AddComponent<Collider>();
            box.size = size;
            return box;
        }

        // Runs frames of 0.02 s until this much simulated time has passed.
        public static void Advance(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Engine.FixedStep); i > 0; i--) Engine.Frame(Engine.FixedStep);
        }

        // Input as the player gives it, from the next frame on.
        public static void Axis(string name, float value) => Input.axes[name] = value;
        public static void Button(string name, bool held) => Input.Set("button " + name, held);
        public static void Key(KeyCode key, bool held) => Input.Set("key " + key, held);
        public static void Mouse(int button, bool held) => Input.Set("mouse " + button, held);
        public static void Touches(params Touch[] touches) => Input.touches = touches;
        public static void PointerOverUI(bool over) => EventSystem.pointerOver = over;

        // Sends a message by name to an object's scripts, as the physics engine does for triggers and collisions.
        public static void Send(GameObject target, string message, object argument) => Engine.Send(target, message, argument);

        // What the code set where no member reads it back.
        public static (int width, int height, bool fullScreen) Resolution => (Screen.width, Screen.height, Screen.fullScreen);
        public static bool Active(GameObject target) => target.active;
        public static int Plays(AudioSource source) => source.plays;
        public static Vector3? Destination(UnityEngine.AI.NavMeshAgent agent) => agent.destination;
        public static bool Playing(ParticleSystem particles) => particles.playing;

        // Photon's other clients: a room opened on or closed off the server's list, a player entering
        // the current room, and an object instantiated by another player.
        public static void OpenRoom(string name, byte maxPlayers, byte players)
        {
            var room = new Room { Name = name, MaxPlayers = maxPlayers, PlayerCount = players };
            PhotonNetwork.rooms.Add(room);
            PhotonNetwork.QueueRoomList(room);
        }

        public static void CloseRoom(string name)
        {
            var room = PhotonNetwork.rooms.Find(r => r.Name == name);
            PhotonNetwork.rooms.Remove(room);
            room.RemovedFromList = true;
            PhotonNetwork.QueueRoomList(room);
        }

        public static void AddPlayer(string nickName)
        {
            PhotonNetwork.CurrentRoom.PlayerCount++;
            PhotonNetwork.Queue(c => c.OnPlayerEnteredRoom(new Player { NickName = nickName }));
        }

        public static GameObject InstantiateOther(string prefabName, Vector3 position, Quaternion rotation) =>
            PhotonNetwork.Spawn(prefabName, position, rotation, false);
    }
}
