// Stand-in for the Unity engine (not rebuilt): the player loop (scene load, Start/FixedUpdate/Update/LateUpdate/OnGUI
// by name, coroutines, Invoke, destruction at the end of a frame) and Time. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;
        internal static int Loading;
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        static readonly List<(Object, float)> PendingDestroy = new List<(Object, float)>();
        static float FixedAccumulator;

        internal static void Register(MonoBehaviour b) { Behaviours.Add(b); }

        // Destroys whatever a previous scene left, then builds the scene with Awake held back: every Awake runs
        // first, then every OnEnable, in the order the objects were made; Start comes before the first Update.
        public static void LoadScene(Action build)
        {
            foreach (var go in GameObject.All.ToArray()) DestroyNow(go);
            GameObject.All.Clear(); Behaviours.Clear(); Routines.Clear(); PendingDestroy.Clear();
            Time.Reset(); FixedAccumulator = 0f;
            Application.QuitRequested = false;
            PlayerPrefs.Reload();
            Input.Reset();
            Loading++;
            try { build(); } finally { Loading--; }
            var awake = Behaviours.Where(b => b.gameObject != null && b.gameObject.activeInHierarchy && !b.Awoken).ToList();
            foreach (var b in awake) if (!b.Awoken && !b.Destroyed) { b.Awoken = true; b.Message("Awake"); }
            foreach (var b in awake) if (b.enabled && !b.Destroyed && b.gameObject.activeInHierarchy) b.Message("OnEnable");
        }

        static List<MonoBehaviour> Live()
        {
            Behaviours.RemoveAll(b => b.Destroyed);
            return Behaviours.Where(b => b.Awoken && b.isActiveAndEnabled).ToList();
        }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (var b in Live()) if (!b.Started && b.isActiveAndEnabled) { b.Started = true; b.Message("Start"); }
            if (Time.timeScale > 0f)
            {
                FixedAccumulator += Time.deltaTime;
                while (FixedAccumulator >= Time.fixedDeltaTime)
                {
                    FixedAccumulator -= Time.fixedDeltaTime;
                    Time.InFixedStep = true;
                    foreach (var b in Live()) if (b.Started && b.isActiveAndEnabled) b.Message("FixedUpdate");
                    Physics.FixedStep(Time.fixedDeltaTime);
                    Time.InFixedStep = false;
                    ResumeRoutines(c => c.Waiting is WaitForFixedUpdate);
                }
            }
            foreach (var b in Live()) if (b.Started && b.isActiveAndEnabled) b.Message("Update");
            ResumeRoutines(c => c.Ready());
            foreach (var b in Live()) if (b.Started && b.isActiveAndEnabled) b.Message("LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs once per frame here. Unity calls it once per GUI event, so at least twice
            // a frame (layout and repaint).
            foreach (var b in Live()) if (b.Started && b.isActiveAndEnabled && MonoBehaviour.FindMethod(b.GetType(), "OnGUI") != null) b.Message("OnGUI");
            ResumeRoutines(c => c.Waiting is WaitForEndOfFrame);
            foreach (var d in PendingDestroy.Where(d => d.Item2 <= Time.time).ToList()) { PendingDestroy.Remove(d); DestroyNow(d.Item1); }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = Mathf.RoundToInt(seconds / FrameTime); i < n && !Application.QuitRequested; i++) Frame();
        }

        static void ResumeRoutines(Func<Coroutine, bool> due)
        {
            Routines.RemoveAll(c => c.Done);
            foreach (var c in Routines.ToList()) if (!c.Done && due(c)) c.Step();
        }

        internal static void ScheduleDestroy(Object obj, float time) { PendingDestroy.Add((obj, time)); }

        // OnDisable and OnDestroy, then the object counts as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.Destroyed) return;
            if (obj is GameObject go)
            {
                var all = GameObject.BehavioursInTree(go).ToList();
                if (go.activeInHierarchy) go.Deactivate();
                foreach (var b in all) if (b.Awoken) b.Message("OnDestroy");
                MarkDestroyed(go);
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    b.StopAllCoroutines();
                    if (b.Awoken && b.enabled && b.gameObject.activeInHierarchy) b.Message("OnDisable");
                    if (b.Awoken) b.Message("OnDestroy");
                }
                c.gameObject.Components.Remove(c);
                c.Destroyed = true;
            }
            else obj.Destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.Destroyed = true;
            GameObject.All.Remove(go);
            foreach (var c in go.Components) { c.Destroyed = true; if (c is MonoBehaviour b) b.StopAllCoroutines(); }
            foreach (var child in go.transform.Children.ToArray()) MarkDestroyed(child.gameObject);
        }

        // Application.Quit: OnApplicationQuit to every live behaviour, then PlayerPrefs are written.
        internal static void Quit()
        {
            foreach (var b in Behaviours.Where(b => !b.Destroyed && b.Awoken).ToList()) b.Message("OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    public static class Time
    {
        static float Delta;
        internal static bool InFixedStep;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// This value is stored but never read by this loop, since frames always advance by
        /// FrameTime. Unity caps deltaTime and the catch-up of fixed steps with it.
        /// </summary>
        public static float maximumDeltaTime = 1f / 3f;
        public static float maximumParticleDeltaTime = 0.03f;
        /// <summary>
        /// Inside a fixed step this still reads the frame's time, whereas Unity returns
        /// Time.fixedTime there.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This advances only when a frame is simulated, so it stands still within a frame; Unity's
        /// real-time clock keeps running.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : Delta; } }

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            Delta = frame * timeScale;
            time += Delta;
        }
        internal static void Reset()
        {
            time = unscaledTime = Delta = unscaledDeltaTime = 0f; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f; InFixedStep = false;
        }
    }

    public static partial class Physics
    {
        static partial void OnFixedStep(float dt);
        internal static void FixedStep(float dt) { OnFixedStep(dt); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour Owner;
        readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        float WaitUntilTime;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Stack.Push(routine); }

        internal bool Ready()
        {
            switch (Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= WaitUntilTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.Done;
                // Any other yielded value, such as yield return 0, leaves the routine waiting
                // forever. WaitForFixedUpdate and WaitForEndOfFrame are resumed by the loop
                // itself. Unity resumes such plain values after the next Update.
                default: return false;
            }
        }

        // Runs to the next yield; nested routines run at once, as in Unity.
        internal void Step()
        {
            Waiting = null;
            while (!Done && Stack.Count > 0)
            {
                if (Owner == null) { Done = true; break; }
                bool moved;
                try { moved = Stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Done = true; break; }
                if (!moved) { Stack.Pop(); continue; }
                var current = Stack.Peek().Current;
                if (current is IEnumerator nested) { Stack.Push(nested); continue; }
                if (current is WaitForSeconds w) WaitUntilTime = Time.time + w.Seconds;
                Waiting = current;
                if (current is Coroutine c && c.Done) continue;
                return;
            }
            Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float End;
        public WaitForSecondsRealtime(float time) { End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < End; } }
    }
}
