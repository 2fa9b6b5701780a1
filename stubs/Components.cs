// Stand-in for the Unity engine (not the real one): sound, particles, camera, UI, event system,
// scene loading and the navigation agent. They keep what is set; nothing is heard or drawn.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        internal int plays;
        public bool isPlaying { get; private set; }
        public float pitch { get; set; } = 1;

        public void Play()
        {
            isPlaying = true;
            plays++;
        }
    }

    public class ParticleSystem : Component
    {
        internal bool playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class Camera : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(0.196f, 0.196f, 0.196f, 1);
    }

    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float fillAmount { get; set; } = 1;
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class InputField : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        internal static bool pointerOver;
        public static EventSystem current { get; } = new EventSystem();
        public bool IsPointerOverGameObject() => pointerOver;
        public bool IsPointerOverGameObject(int pointerId) => pointerOver;
    }

    public class PointerEventData
    {
        public Vector3 position { get; set; }
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame; a name with no registered scene is an error at once.
        public static void LoadScene(string sceneName)
        {
            if (!Engine.scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not in the build");
            Engine.sceneToLoad = sceneName;
        }

        public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);
    }
}

namespace UnityEngine.AI
{
    // Moves its object straight toward the destination; no navigation mesh.
    public class NavMeshAgent : Behaviour
    {
        internal Vector3? destination;
        public float speed { get; set; } = 3.5f;
        public Vector3 velocity { get; set; }
        public bool isStopped { get; set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        private void Update()
        {
            if (isStopped || destination == null) return;
            Vector3 to = destination.Value - transform.position;
            float step = Math.Min(speed * Time.deltaTime, to.magnitude);
            transform.position += to.normalized * step;
            velocity = to.normalized * (step / Time.deltaTime);
        }
    }
}
