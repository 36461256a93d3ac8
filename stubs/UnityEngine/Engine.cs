// The stand-in's own frame loop, doing what the Unity player does between frames: Awake on first
// activation, Start, Update, coroutines, tweens, LateUpdate, the UI rebuild, then destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using DG.Tweening;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object target, double due)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double time;
        internal static int frame;

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Tick(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            frame++;
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (Alive(b) && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (Alive(b) && b.started) Call(b, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.stopped) continue;
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy) coroutines.Remove(coroutine);
                else if (coroutine.Ready) coroutine.Step();
            }
            Tween.UpdateAll(Time.deltaTime, seconds);
            foreach (MonoBehaviour b in behaviours)
                if (Alive(b) && b.started) Call(b, "LateUpdate");
            foreach (Graphic graphic in behaviours.OfType<Graphic>())
                if (Alive(graphic)) graphic.Rebuild();
            AudioSource.FrameEnd();
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.due > time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            Input.Clear();
        }

        /// <summary>Ends the scene: every object is destroyed and the clocks start again.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            coroutines.Clear();
            destroyQueue.Clear();
            Tween.active.Clear();
            time = 0;
            frame = 0;
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
            Application.quitRequested = false;
            Input.Clear();
        }

        static bool Alive(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Wake(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            foreach (Transform child in go.transform.children.ToArray())
                Wake(child.gameObject);
        }

        /// <summary>Calls a message by name, private ones and overrides included.</summary>
        internal static void Call(object target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            // A message returning IEnumerator never runs its body here; Unity runs such a Start as
            // a coroutine.
            try { method?.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static void DestroyNow(Object target)
        {
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (target is Component component)
                component.gameObject.components.Remove(component);
            target.destroyed = true;
        }
    }
}
