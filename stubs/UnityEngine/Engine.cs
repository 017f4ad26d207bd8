// Stand-in for Unity's engine: the one host-side class, which plays the frame loop, runs coroutines and passes input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static int frame;

        public static IReadOnlyList<GameObject> Objects => objects;

        public static bool Waiting => UnityWebRequest.InFlight > 0;

        public static IReadOnlyList<string> Screen => GUI.record.Concat(objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Text>()).Select(t => "Text: " + t.text)).ToList();

        public static void Frame(float dt)
        {
            frame++;
            Time.deltaTime = Time.unscaledDeltaTime = dt;
            Time.time += dt;
            foreach (var s in Running())
            {
                if (!s.started)
                {
                    s.started = true;
                    s.Call("Start");
                }
                if (s) s.Call("Update");
            }
            foreach (var ps in objects.ToArray().SelectMany(o => o.components.OfType<ParticleSystem>())) ps.Age(dt);
            foreach (var c in coroutines.ToArray())
            {
                // A coroutine is dropped here only once its owner is destroyed; in Unity,
                // deactivating the owner's GameObject also stops it.
                if (!c.owner) coroutines.Remove(c);
                else if (!c.done && Ready(c)) Step(c);
            }
            GUI.BeginPass();
            // OnGUI runs once per frame here, unlike Unity, which calls it for several events per
            // frame, such as layout and repaint.
            foreach (var s in Running()) s.Call("OnGUI");
            GUI.EndPass();
            Input.keys.Clear();
            Input.mouse = Vector2.zero;
        }

        static IEnumerable<MonoBehaviour> Running() => scripts.ToArray().Where(s => s && s.enabled && s.gameObject.activeInHierarchy);

        public static void Click(string text)
        {
            var button = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Button>())
                .FirstOrDefault(b => b.interactable && Raycast(b.transform) && b.transform.children.Any(c => c.GetComponent<Text>()?.text.Contains(text) == true));
            if (button != null) button.onClick.Invoke();
            else GUI.click = text;
        }

        public static void Type(string name, string text)
        {
            GUI.focus = name;
            GUI.typed = text;
            var target = objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && Raycast(o.transform));
            var input = target?.GetComponent<InputField>();
            var slider = target?.GetComponent<Slider>();
            if (input != null) input.text = text;
            if (slider != null) slider.value = float.Parse(text, CultureInfo.InvariantCulture);
        }

        // The UI gets pointer input only under a Canvas that has a GraphicRaycaster.
        static bool Raycast(Transform t) =>
            t != null && (t.GetComponent<Canvas>() != null && t.GetComponent<GraphicRaycaster>() != null || Raycast(t.parent));

        public static void Press(KeyCode key) => Input.keys.Add(key);

        public static void Move(float dx, float dy) => Input.mouse = new Vector2(dx, dy);

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds w => Time.time >= c.since + w.seconds,
            Coroutine other => other.done,
            AsyncOperation op => op.isDone,
            _ => frame > c.sinceFrame,
        };

        static void Step(Coroutine c)
        {
            while (true)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    c.stack.Clear();
                    moved = false;
                }
                if (!moved)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    StopCoroutine(c);
                    return;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = top.Current;
                c.since = Time.time;
                c.sinceFrame = frame;
                return;
            }
        }
    }
}
