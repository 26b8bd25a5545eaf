// Stand-in for the Unity engine: the host side, what the Player and the tests call.
//   Host.Init(resourcesPath, persistentPath, width, height)  Resources folder, Application.persistentDataPath, Screen size.
//   Host.SceneBuilder = name => ...    fills a scene after Application.LoadLevel; the default makes "Boot": one
//                                      GameObject "Boot" with the component class `Boot` (global namespace, found by
//                                      reflection in the loaded assemblies or the assembly "Game"); other scenes stay empty.
//   Host.LoadScene(name)               loads a scene now (destroys all but DontDestroyOnLoad, then SceneBuilder).
//   Host.Step(dt)                      one frame of dt seconds (unscaled): Start, FixedUpdate steps of Time.fixedDeltaTime
//                                      of scaled time, Update, coroutines, Invoke, LateUpdate, Destroy, end of frame, level load.
//   Host.RunFor(seconds, realtime)     frames of 1/30 s for that long; realtime = sleep to keep to the wall clock.
//   Host.RunUntil(cond, max, realtime) frames until cond() is true (at most max seconds); returns cond().
//                                      Network answers (WWW) take wall-clock time: use realtime = true to wait for them.
//   Host.TouchDown/TouchMove/TouchUp(x, y, finger)   screen pixels, origin bottom left; applied at the next frame.
//   Host.Tap(x, y)                     touch down, one frame, touch up, one frame.
//   Host.KeyDown/KeyUp(key)            keys for Input.GetKey*; applied at the next frame.
//   Host.Pause(paused)                 OnApplicationPause(paused) to all behaviours.
//   Host.Quit()                        OnApplicationQuit to all behaviours, PlayerPrefs saved.
//   Host.ListScreen()                  what would be drawn: lines "text @ (x,y)" for visible TextMesh texts and
//                                      "[sprite] @ (x,y)" for SpriteRenderer sprites, in screen pixels (origin bottom left),
//                                      through the deepest enabled camera whose cullingMask has the object's layer;
//                                      top to bottom, then left to right; off-screen and fully transparent ones left out.
//   Host.Reset()                       destroys everything and clears the engine's statics (between tests).
//   Host.LogToConsole                  Debug.Log/LogWarning also go to standard error (errors and exceptions always do).
//   Host.QuitRequested                 set by Application.Quit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        public static bool LogToConsole = true;
        public static bool QuitRequested;
        public static Action<string> SceneBuilder = BuildScene;

        public static void Init(string resourcesPath, string persistentPath, int width = 640, int height = 960)
        {
            Resources.Root = resourcesPath;
            Application.persistentDataPath = persistentPath;
            System.IO.Directory.CreateDirectory(persistentPath);
            Screen.width = width;
            Screen.height = height;
        }

        public static void BuildScene(string name)
        {
            if (name != "Boot")
            {
                return;
            }
            Type boot = Type.GetType("Boot, Game");
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                boot = boot ?? a.GetType("Boot");
            }
            GameObject go = new GameObject("Boot");
            if (boot != null && typeof(Component).IsAssignableFrom(boot))
            {
                go.AddComponent(boot);
            }
        }

        public static void LoadScene(string name)
        {
            Application.LoadLevel(name);
            Application.LoadPendingLevel();
        }

        public static void Step(float dt = FrameTime)
        {
            Engine.Frame(dt);
            PlayerPrefs.Save();
        }

        public static void RunFor(float seconds, bool realtime = false)
        {
            RunUntil(() => QuitRequested, seconds, realtime);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds, bool realtime = false)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (float t = 0f; t < maxSeconds - 1E-4f && !condition(); t += FrameTime)
            {
                Step(FrameTime);
                int ahead = (int)((t + FrameTime) * 1000f - clock.ElapsedMilliseconds);
                if (realtime && ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
            }
            return condition();
        }

        static void Touch(int finger, TouchPhase phase, float x, float y)
        {
            Input.Events.Enqueue(new Input.Event { Finger = finger, Phase = phase, Position = new Vector2(x, y) });
        }

        public static void TouchDown(float x, float y, int finger = 0) { Touch(finger, TouchPhase.Began, x, y); }
        public static void TouchMove(float x, float y, int finger = 0) { Touch(finger, TouchPhase.Moved, x, y); }
        public static void TouchUp(float x, float y, int finger = 0) { Touch(finger, TouchPhase.Ended, x, y); }

        public static void Tap(float x, float y)
        {
            TouchDown(x, y);
            Step();
            TouchUp(x, y);
            Step();
        }

        public static void KeyDown(KeyCode key) { Input.Events.Enqueue(new Input.Event { Key = key, Phase = TouchPhase.Began }); }
        public static void KeyUp(KeyCode key) { Input.Events.Enqueue(new Input.Event { Key = key, Phase = TouchPhase.Ended }); }

        public static void Pause(bool paused)
        {
            Engine.Broadcast("OnApplicationPause", paused);
            Engine.Broadcast("OnApplicationFocus", !paused);
            PlayerPrefs.Save();
        }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static List<string> ListScreen()
        {
            List<KeyValuePair<Vector3, string>> items = new List<KeyValuePair<Vector3, string>>();
            List<Camera> cameras = new List<Camera>(Camera.allCameras);
            cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                Camera cam = go.activeInHierarchy ? cameras.Find(c => c.Sees(go)) : null;
                TextMesh text = go.GetComponent<TextMesh>();
                SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
                MeshRenderer mesh = go.GetComponent<MeshRenderer>();
                string label = text != null && !string.IsNullOrEmpty(text.text) && (mesh == null || mesh.enabled) && text.color.a > 0f ? text.text.Replace("\n", " ")
                    : sprite != null && sprite.enabled && sprite.sprite != null && sprite.color.a > 0f ? "[" + sprite.sprite.name + "]" : null;
                if (cam == null || label == null)
                {
                    continue;
                }
                Renderer r = (Renderer)mesh ?? sprite;
                Vector3 p = cam.WorldToScreenPoint(r != null ? r.bounds.center : go.transform.position);
                if (p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height)
                {
                    items.Add(new KeyValuePair<Vector3, string>(p, label));
                }
            }
            items.Sort((a, b) => Mathf.RoundToInt(a.Key.y) != Mathf.RoundToInt(b.Key.y) ? b.Key.y.CompareTo(a.Key.y) : a.Key.x.CompareTo(b.Key.x));
            return items.ConvertAll(i => i.Value + " @ (" + Mathf.RoundToInt(i.Key.x) + "," + Mathf.RoundToInt(i.Key.y) + ")");
        }

        public static void Reset()
        {
            Engine.Reset();
            PhysicsWorld.Reset();
            Camera.All.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            QuitRequested = false;
            SceneBuilder = BuildScene;
        }
    }
}
