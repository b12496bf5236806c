// Stand-in of the Unity engine: scene objects, components, input, time, physics, UI, navigation and scene loading,
// written from what the scripts in src/Assets call. It renders nothing; the host (example/) builds the scene and runs its frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SerializeFieldAttribute : Attribute { }

    public class GameObject
    {
        // the objects of the loaded scene, in the order they were made
        public static readonly List<GameObject> scene = new List<GameObject>();

        public string name, tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public readonly List<Component> components = new List<Component>();
        public Transform transform => GetComponent<Transform>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => scene.FirstOrDefault(o => o.activeSelf && o.name == name);
        /// <summary>
        /// In this stub a tag that is not defined gives null, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(o => o.activeSelf && o.tag == tag).ToArray();
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        public Vector3 forward => rotation * Vector3.forward;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }
    public class AudioSource : Behaviour { }

    // a box around its object's position, as big as size
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public enum KeyCode { E, F }

    public static class Input
    {
        // the keys that the host says went down or up in this frame
        public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Fixed at 1/60 s per frame, scaled by timeScale, unlike Unity, which measures the real
        /// frame time.
        /// </summary>
        public static float deltaTime => timeScale / 60f;
    }

    public static class Physics
    {
        // whether the ray hits the box of an active Collider on one of the mask's layers within maxDistance
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            foreach (var box in GameObject.scene.Where(o => o.activeSelf && (layerMask & 1 << o.layer) != 0).SelectMany(o => o.components.OfType<Collider>()))
            {
                float near = 0, far = maxDistance;
                var p = box.transform.position;
                foreach (var (o, v, c, half) in new[] { (origin.x, d.x, p.x, box.size.x / 2), (origin.y, d.y, p.y, box.size.y / 2), (origin.z, d.z, p.z, box.size.z / 2) })
                {
                    if (v == 0) { if (Math.Abs(o - c) > half) far = -1; continue; }
                    float t1 = (c - half - o) / v, t2 = (c + half - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }
    }

    public class Mesh
    {
        public Vector3[] vertices;
        public int[] triangles;
        public void RecalculateNormals() { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Application
    {
        // the host stops when this is called
        public static Action quit;
        public static void Quit() => quit();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // the host builds the named scene anew in the emptied scene list and starts its scripts
        public static Action<string> build;

        public static void LoadScene(string sceneName)
        {
            GameObject.scene.Clear();
            // Builds the new scene at once, inside this call, unlike Unity, which completes the
            // load in the next frame.
            build(sceneName);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0, 1); }
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.AI
{
    // keeps its destination and moves its object straight toward it each frame (there is no nav mesh)
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3? destination;

        public void SetDestination(Vector3 target) => destination = target;

        void Update()
        {
            if (destination is not Vector3 target) return;
            var to = target - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = to.magnitude <= step ? target : transform.position + to.normalized * step;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
