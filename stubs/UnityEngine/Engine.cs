// Stand-in for the Unity engine, not Unity itself: the frame loop behind the objects of Objects.cs,
// and the few calls (RegisterScene, Step, PressKey, pointer, Click) that a host uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// The scene that is loaded, and whether Application.Quit was called.
        /// </summary>
        public static string sceneName;
        public static bool quit;

        /// <summary>
        /// Where the mouse pointer is, in world units.
        /// </summary>
        public static Vector2 pointer = new Vector2(-100, -100);

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static string sceneToLoad;

        private class Routine
        {
            public IEnumerator body;
            public float wait;
            public int frame;
        }

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static List<MonoBehaviour> awaking;
        private static GameObject hovered;
        private static bool clicked;
        private static int frame;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void PressKey(KeyCode key)
        {
            keysPressed.Add(key);
        }

        public static void Click()
        {
            clicked = true;
        }

        /// <summary>
        /// One frame: Start, trigger contacts, mouse messages, Update, coroutines, then destroyed
        /// objects leave and a requested scene is built.
        /// </summary>
        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Triggers();
            Mouse();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Send(behaviour, "Update");
            }
            foreach (Routine routine in routines.Where(r => r.frame < frame).ToList())
            {
                routine.wait -= Time.deltaTime;
                if (routine.wait <= 0)
                {
                    Resume(routine);
                }
            }

            objects.RemoveAll(destroyed.Contains);
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                Load();
            }
        }

        internal static void Created(MonoBehaviour behaviour)
        {
            // Awake waits until the scene's builder has set every value, as a scene load does.
            if (awaking != null)
            {
                awaking.Add(behaviour);
            }
            else
            {
                Send(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Runs to the first yield at once; null waits a frame, WaitForSeconds counts scaled time.
        /// </summary>
        internal static void StartCoroutine(IEnumerator body)
        {
            Routine routine = new Routine { body = body };
            routines.Add(routine);
            Resume(routine);
        }

        private static void Resume(Routine routine)
        {
            routine.frame = frame;
            bool more = false;
            Guard(() => more = routine.body.MoveNext());
            if (more)
            {
                routine.wait = routine.body.Current is WaitForSeconds wait ? wait.seconds : 0;
            }
            else
            {
                routines.Remove(routine);
            }
        }

        private static void Load()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            objects.Clear();
            routines.Clear();
            touching.Clear();
            hovered = null;
            sceneName = name;

            awaking = new List<MonoBehaviour>();
            scenes[name]();
            List<MonoBehaviour> built = awaking;
            awaking = null;
            foreach (MonoBehaviour behaviour in built)
            {
                Send(behaviour, "Awake");
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        private static List<BoxCollider2D> Boxes()
        {
            return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<BoxCollider2D>()).Where(b => b.enabled).ToList();
        }

        /// <summary>
        /// Every enabled box is a trigger: both objects hear of it when two boxes begin to overlap.
        /// </summary>
        private static void Triggers()
        {
            List<BoxCollider2D> boxes = Boxes();
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (Overlap(a.transform.position, a.size, b.transform.position, b.size))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            SendAll(a.gameObject, "OnTriggerEnter2D", b);
                            SendAll(b.gameObject, "OnTriggerEnter2D", a);
                        }
                    }
                }
            }
            touching = now;
        }

        /// <summary>
        /// The topmost object whose enabled box holds the pointer gets the mouse messages.
        /// </summary>
        private static void Mouse()
        {
            BoxCollider2D hit = Boxes().LastOrDefault(b => Overlap(pointer, new Vector2(0, 0), b.transform.position, b.size));
            GameObject over = hit?.gameObject;
            if (hovered != null && hovered != over && objects.Contains(hovered))
            {
                SendAll(hovered, "OnMouseExit");
            }
            hovered = over;
            if (over != null)
            {
                SendAll(over, "OnMouseOver");
                if (clicked)
                {
                    SendAll(over, "OnMouseDown");
                }
            }
            clicked = false;
        }

        /// <summary>
        /// Whether two boxes, each given by its centre and size, overlap; touching edges do not.
        /// </summary>
        private static bool Overlap(Vector2 centreA, Vector2 sizeA, Vector2 centreB, Vector2 sizeB)
        {
            return Math.Abs(centreA.x - centreB.x) < (sizeA.x + sizeB.x) / 2 && Math.Abs(centreA.y - centreB.y) < (sizeA.y + sizeB.y) / 2;
        }

        private static void SendAll(GameObject target, string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, message, args);
            }
        }

        /// <summary>
        /// Messages are found by name, private ones too; an exception is printed, as the editor's
        /// console does, and the frame goes on.
        /// </summary>
        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                Guard(() => method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null));
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
