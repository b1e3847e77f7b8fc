// Stand-in for the screen and the input device: the engine loop reads typed commands between frames and prints what a person would see.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineConsole
    {
        /// <summary>Runs frames in real time, one typed command at a time, until `quit` or the end of the input.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            float waitUntil = 0f;
            while (!Application.quitting)
            {
                DateTime frameStart = DateTime.UtcNow;
                Engine.Frame();
                if (Time.time >= waitUntil)
                {
                    if (lines.IsCompleted) break;
                    if (lines.TryTake(out string line))
                    {
                        float wait = Execute(line, output);
                        if (wait > 0f) waitUntil = Time.time + wait;
                    }
                }
                int left = (int)(Time.deltaTime * 1000 - (DateTime.UtcNow - frameStart).TotalMilliseconds);
                if (left > 0) Thread.Sleep(left);
            }
            Engine.Broadcast("OnApplicationQuit");
            output.Flush();
        }

        /// <summary>Carries out one command; returns the seconds to wait before the next one.</summary>
        public static float Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return 0f;
            try
            {
                switch (words[0])
                {
                    case "show": Show(output); return 0f;
                    case "wait": return float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                    case "quit": Application.Quit(); return 0f;
                    case "click": Click(Target(words)); break;
                    case "where": output.WriteLine(words[1] + " at " + Middle(Target(words))); break;
                    case "drag": Drag(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); break;
                    case "type": Type(Target(words), words.Length > 2 ? words[2] : ""); break;
                    case "toggle": Toggle(Target(words)); break;
                    case "select": Select(Target(words), int.Parse(words[2])); break;
                    case "call": Call(Target(words), words.Length > 2 ? words[2] : ""); break;
                    default: output.WriteLine("? unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
            {
                output.WriteLine("? " + e.Message);
            }
            output.Flush();
            return 0f;
        }

        static GameObject Target(string[] words)
        {
            if (words.Length < 2) throw new ArgumentException("a path is needed");
            GameObject go = Engine.Find(words[1]);
            if (go == null) throw new ArgumentException("no object at " + words[1]);
            if (!go.activeInHierarchy) throw new ArgumentException(words[1] + " is not active");
            return go;
        }

        public static void Show(TextWriter output)
        {
            output.WriteLine("--- screen ---");
            foreach (GameObject go in Engine.ActiveObjects())
            {
                string state = Describe(go);
                output.WriteLine(Engine.PathOf(go) + (state.Length > 0 ? "  " + state : ""));
            }
            output.WriteLine("--- end ---");
            output.Flush();
        }

        static string Describe(GameObject go)
        {
            List<string> parts = new List<string>();
            foreach (Component c in go.components)
            {
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    case Text t: parts.Add(Quoted(t.text)); break;
                    case TMPro.TMP_Text t: parts.Add(Quoted(t.text)); break;
                    case InputField f: parts.Add("[input " + Quoted(f.text) + "]"); break;
                    case TMPro.TMP_InputField f: parts.Add("[input " + Quoted(f.text) + "]"); break;
                    case UI.Toggle t: parts.Add(t.isOn ? "[x]" : "[ ]"); break;
                    case Dropdown d: parts.Add("[select " + d.value + "]"); break;
                    case TMPro.TMP_Dropdown d: parts.Add("[select " + d.value + "]"); break;
                    case Button bt: parts.Add(bt.interactable ? "[button]" : "[button, disabled]"); break;
                    case Video.VideoPlayer v: parts.Add("[video " + (v.isPlaying ? "playing" : v.isPaused ? "paused" : "stopped") + ", volume " + v.GetDirectAudioVolume(0).ToString(System.Globalization.CultureInfo.InvariantCulture) + "]"); break;
                }
            }
            return string.Join(" ", parts);
        }

        static string Quoted(string text) { return "\"" + text.Replace("\n", "\\n") + "\""; }

        /// <summary>The middle of the object's rectangle on the screen, where a finger presses it.</summary>
        static Vector3 Middle(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            Rect r = rt == null ? new Rect() : rt.rect;
            // The rectangle's local centre is added to the world position without the object's
            // rotation or scale, which Unity applies through the RectTransform; an object with no
            // RectTransform gives just its position.
            return go.transform.position + new Vector3(r.x + r.width / 2, r.y + r.height / 2);
        }

        /// <summary>A press at the object's middle: down in one frame, up and click in the next, as the code reads them in Update.</summary>
        static void Click(GameObject go)
        {
            // Only the event system is set on this PointerEventData, so handlers read a zero
            // position and no pressed object, where Unity's input module fills these in before
            // sending the events.
            PointerEventData data = new PointerEventData(EventSystem.current);
            Input.mousePosition = Middle(go);
            Input.Press(0);
            // The events go straight to the named object's hierarchy; Unity's event system
            // raycasts at the pointer position, so an object covered by another gets no press
            // there, while here it still does.
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            Engine.Frame();
            Input.Release();
            pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler) ?? pressed;
            pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler) ?? pressed;
            Engine.Frame();
            if (pressed == null) throw new ArgumentException(go.name + " takes no click");
        }

        /// <summary>`drag FROM TO [right]`: presses at FROM's middle, moves over the frames to TO's middle and releases there.</summary>
        static void Drag(string[] words)
        {
            if (words.Length < 3) throw new ArgumentException("drag takes two paths");
            GameObject from = Target(words), to = Target(new[] { "", words[2] });
            int button = words.Length > 3 && words[3] == "right" ? 1 : 0;
            PointerEventData data = new PointerEventData(EventSystem.current) { button = (PointerEventData.InputButton)button };
            Vector3 start = Middle(from), end = Middle(to);
            Input.mousePosition = start;
            Input.Press(button);
            ExecuteEvents.ExecuteHierarchy(from, data, ExecuteEvents.pointerDownHandler);
            // Begin-drag is sent at once with the press, where Unity sends it only after the
            // pointer has moved past the event system's drag threshold.
            ExecuteEvents.ExecuteHierarchy(from, data, ExecuteEvents.beginDragHandler);
            Engine.Frame();
            const int steps = 4;
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = start + (end - start) * (i / (float)steps);
                ExecuteEvents.ExecuteHierarchy(from, data, ExecuteEvents.dragHandler);
                Engine.Frame();
            }
            Input.Release();
            ExecuteEvents.ExecuteHierarchy(from, data, ExecuteEvents.pointerUpHandler);
            // No drop event is sent to the object under TO, where Unity's input module sends
            // OnDrop to the object under the pointer at release.
            ExecuteEvents.ExecuteHierarchy(from, data, ExecuteEvents.endDragHandler);
            Engine.Frame();
        }

        static void Type(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>();
            TMPro.TMP_InputField tmp = go.GetComponent<TMPro.TMP_InputField>();
            if (field != null) { field.text = text; field.onEndEdit.Invoke(text); }
            else if (tmp != null) { tmp.text = text; tmp.onEndEdit.Invoke(text); }
            else throw new ArgumentException(go.name + " takes no text");
        }

        static void Toggle(GameObject go)
        {
            UI.Toggle toggle = go.GetComponent<UI.Toggle>();
            if (toggle == null) throw new ArgumentException(go.name + " is no toggle");
            toggle.isOn = !toggle.isOn;
        }

        static void Select(GameObject go, int index)
        {
            Dropdown d = go.GetComponent<Dropdown>();
            TMPro.TMP_Dropdown t = go.GetComponent<TMPro.TMP_Dropdown>();
            if (d != null) d.value = index;
            else if (t != null) t.value = index;
            else throw new ArgumentException(go.name + " is no dropdown");
        }

        static void Call(GameObject go, string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) throw new ArgumentException("a method is needed");
            foreach (Component c in go.components)
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == parts[0] && x.GetParameters().Length == parts.Length - 1);
                if (m == null) continue;
                object[] args = m.GetParameters().Select((p, i) => Convert(parts[i + 1], p.ParameterType)).ToArray();
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
            throw new ArgumentException("no public method " + parts[0] + " with " + (parts.Length - 1) + " arguments at " + go.name);
        }

        static object Convert(string value, System.Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, value);
            // An object argument of a wired button (e.g. the label it passes): the object at that path
            if (typeof(Component).IsAssignableFrom(type)) return Engine.Find(value)?.GetComponent(type);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
