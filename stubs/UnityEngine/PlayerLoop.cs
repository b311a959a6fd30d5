// Stand-in for the Unity engine: the player loop that sends the messages in Unity's frame order,
// runs coroutines and deferred destruction, and the device state (Time, Input, Screen, Cursor, Debug).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The host drives the game through this class: it sets the devices and runs frames of 1/60 s,
    /// with a FixedUpdate every 0.02 s of game time.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static int frameCount, fixedSteps;
        static MonoBehaviour hovered;

        /// <summary>
        /// Destroys the whole scene at once and sets time and devices back to their start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                DestroyNow(root);
            roots.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            frameCount = fixedSteps = 0;
            Time.time = 0f;
            hovered = null;
            Physics.touching.Clear();
            Input.Reset();
            Random.Reset();
            Cursor.visible = true;
        }

        public static void MoveMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0f);

        public static void SetMouseButton(bool pressed)
        {
            Input.buttonDown = pressed && !Input.button;
            Input.buttonUp = !pressed && Input.button;
            Input.button = pressed;
        }

        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount / 60f;
            RunStarts();
            // A fixed step falls due every 0.02 s: step n runs once n * 0.02 <= frameCount / 60.
            while ((fixedSteps + 1) * 6 <= frameCount * 5)
            {
                fixedSteps++;
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                Physics.SendTriggers();
            }
            Time.deltaTime = 1f / 60f;
            UpdatePointer();
            RunStarts();
            SendAll("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && coroutine.frame < frameCount && Time.time + 1e-6 >= coroutine.resumeAt)
                    Step(coroutine);
            }
            SendAll("LateUpdate");
            foreach (HorizontalLayoutGroup layout in Live<HorizontalLayoutGroup>())
                layout.Arrange();
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            Input.buttonDown = Input.buttonUp = false;
            Input.keysDown.Clear();
        }

        internal static void Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frameCount;
            coroutine.resumeAt = Time.time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }

        /// <summary>
        /// Sends Awake the first time a behaviour's object is active, and OnEnable or OnDisable when it
        /// becomes active and enabled or stops being so. Deactivating its object stops its coroutines.
        /// </summary>
        internal static void Refresh(GameObject root)
        {
            foreach (GameObject go in Objects(root))
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                        Refresh(behaviour);
                }
            }
        }

        internal static void Refresh(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            bool active = !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
            if (!active)
                coroutines.RemoveAll(c => c.owner == behaviour);
            bool live = active && behaviour.enabled;
            if (live == behaviour.live)
                return;
            behaviour.live = live;
            behaviour.Send(live ? "OnEnable" : "OnDisable");
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> objects = Objects(go);
                foreach (GameObject each in objects)
                    each.destroyed = true;
                Refresh(go);
                foreach (GameObject each in objects)
                {
                    foreach (Component component in each.components)
                    {
                        component.destroyed = true;
                        if (component is MonoBehaviour behaviour && behaviour.awoken)
                            behaviour.Send("OnDestroy");
                    }
                }
                go.transform.Reparent(null, true);
                roots.Remove(go);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                if (component is MonoBehaviour behaviour)
                {
                    Refresh(behaviour);
                    if (behaviour.awoken)
                        behaviour.Send("OnDestroy");
                }
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.live)
                    behaviour.Send(message);
            }
        }

        /// <summary>
        /// The EventSystem's part: the topmost Image under the pointer (drawn last) gets the pointer.
        /// </summary>
        static void UpdatePointer()
        {
            Image top = null;
            foreach (Image image in Live<Image>())
            {
                if (image.enabled && image.raycastTarget && image.Contains(Input.mousePosition))
                    top = image;
            }
            MonoBehaviour target = top == null ? null : top.GetComponent<IPointerEnterHandler>() as MonoBehaviour;
            if (target == hovered)
                return;
            (hovered as IPointerExitHandler)?.OnPointerExit(new PointerEventData());
            hovered = target;
            (target as IPointerEnterHandler)?.OnPointerEnter(new PointerEventData());
        }

        /// <summary>
        /// Every object in hierarchy order (a parent before its children, earlier siblings first).
        /// </summary>
        internal static List<GameObject> Objects(GameObject root = null)
        {
            var objects = new List<GameObject>();
            var pending = new Stack<Transform>();
            if (root != null)
                pending.Push(root.transform);
            for (int i = roots.Count - 1; root == null && i >= 0; i--)
                pending.Push(roots[i].transform);
            while (pending.Count > 0)
            {
                Transform transform = pending.Pop();
                objects.Add(transform.gameObject);
                for (int i = transform.children.Count - 1; i >= 0; i--)
                    pending.Push(transform.children[i]);
            }
            return objects;
        }

        /// <summary>
        /// The components of type T on active objects, in hierarchy order.
        /// </summary>
        internal static List<T> Live<T>()
        {
            var found = new List<T>();
            foreach (GameObject go in Objects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component component in go.components)
                {
                    if (component is T each)
                        found.Add(each);
                }
            }
            return found;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        R,
    }

    public static class Input
    {
        internal static bool button, buttonDown, buttonUp;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Pixels from the bottom-left corner of the screen.
        /// </summary>
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button) => button == 0 && Input.button;
        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Reset()
        {
            button = buttonDown = buttonUp = false;
            keysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}
