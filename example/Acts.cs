/*
 * Queues typed act lines and plays at most one of them at each frame's end against the live scene,
 * by sending pointer events, performing input actions, setting input-field, drop-down and slider
 * values, or turning the player. Next runs on the engine loop's frame-end event. It first releases
 * held inputs whose time has passed, then takes a line only once any wait is over, and Do splits
 * that line and dispatches it by its first word. Find turns the words of click, hover, choose and
 * look into a scene object. An engine-loop reset empties every piece of shared state, and Busy
 * reports whether anything is still queued, held or waiting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The player's acts, typed as lines, performed as the mouse, the keyboard and the event system would: one act at the end of
    /// a frame, the next once a wait is over; a held input stays performed meanwhile. The start takes them from the console; the
    /// tests use them too.
    /// <code>
    /// click what | hover what | press input [x,y] | hold input seconds [x,y] | type text | choose what option
    /// look x y z | look what | wait seconds
    /// </code>
    /// "what" is an active object's visible label or name, or, for an item image, its group's id or shown name.
    /// </summary>
    public static class Acts
    {
        /// <summary>
        /// Lines not yet performed. The queue is concurrent, so Add may run on another thread while
        /// Next dequeues on the frame loop.
        /// </summary>
        static readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();
        /// <summary>
        /// The target and its ancestors from the last hover. Hover compares the next chain with
        /// this one, so exit and enter events go only to objects that left or joined.
        /// </summary>
        static readonly List<GameObject> _hovered = new List<GameObject>();
        /// <summary>
        /// Each held action, mapped to the unscaled time after which Next releases it. A press
        /// stores the current time, so it stays performed until the first later frame end whose
        /// time has moved past it.
        /// </summary>
        static readonly Dictionary<InputAction, float> _held = new Dictionary<InputAction, float>();
        /// <summary>
        /// Unscaled time before which Next takes no new line; "wait" and every look set it. At
        /// zero, lines run at once.
        /// </summary>
        static float _waitUntil;

        /// <summary>
        /// Runs once, on first use of Acts, so the frame-end hook exists before the first Add or
        /// Busy. The reset handler stops the state of one run or test leaking into the next.
        /// </summary>
        static Acts()
        {
            EngineLoop.OnFrameEnd += Next;
            EngineLoop.OnReset += () =>
            {
                _lines.Clear();
                _hovered.Clear();
                _held.Clear();
                _waitUntil = 0f;
            };
        }

        public static void Add(string line) => _lines.Enqueue(line);

        /// <summary>
        /// A caller that steps frames until this turns false lets every queued act finish,
        /// including the release of the last held input.
        /// </summary>
        public static bool Busy => !_lines.IsEmpty || _held.Count > 0 || Time.unscaledTime < _waitUntil;

        static void Next()
        {
            // The expired keys are copied with ToList before removal, because removing from a
            // Dictionary while enumerating it throws. The strict comparison keeps even a
            // zero-second press performed for at least one frame.
            foreach (InputAction action in _held.Where(held => Time.unscaledTime > held.Value).Select(held => held.Key).ToList())
            {
                action.Release();
                _held.Remove(action);
            }
            // The wait is checked before TryDequeue, so no line leaves the queue while waiting. A
            // blank line is dequeued and dropped, which costs a frame.
            if (Time.unscaledTime >= _waitUntil && _lines.TryDequeue(out string line) && line.Trim().Length > 0)
            {
                // A bad number, or too few words for the verb (such as "hold Jump" with no
                // seconds, where words[2] is out of range), prints "? " with the line, and the
                // line is dropped. Any other exception goes on to the frame-end caller.
                try
                {
                    Do(line.Trim());
                }
                catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + line);
                }
            }
        }

        static void Do(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Empty pieces are removed, so repeated spaces add no words. A verb with no argument
            // is reported as unknown.
            if (words.Length < 2)
            {
                Console.WriteLine("? " + line);
                return;
            }
            // rest is everything after the first space, so the inner spacing of names and typed
            // text is kept: "type hello  world" gives "hello  world".
            string rest = line.Substring(line.IndexOf(' ') + 1).Trim();
            switch (words[0])
            {
                case "click": Click(rest); break;
                case "hover": Hover(rest); break;
                // The optional third word is an "x,y" vector. A duration of 0 means release on the
                // next frame end whose time is later.
                case "press": Hold(words[1], 0f, words.Length > 2 ? words[2] : null); break;
                case "hold": Hold(words[1], Number(words[2]), words.Length > 3 ? words[3] : null); break;
                case "type": TypeText(rest); break;
                case "choose": Choose(words); break;
                case "look": Look(words, rest); break;
                // Only the deadline moves. Held inputs are still released while waiting.
                case "wait": _waitUntil = Time.unscaledTime + Number(words[1]); break;
                default: Console.WriteLine("? " + line); break;
            }
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same in every locale. A malformed word
        /// throws FormatException, which Next catches.
        /// </summary>
        static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        static void NotFound(string act, string what) => Console.WriteLine("Nothing to " + act + ": " + what);

        /// <summary>
        /// The active object that the words name: a visible label, a name, or an item image's group, in that order; the first that
        /// can take the act's event, else the first; "what#2" the second in that order.
        /// </summary>
        static GameObject Find(string what, Func<GameObject, bool> takes, bool labels = true)
        {
            // "Apply#2" gives skip 1 and what "Apply". Because mark must be above 0, a name that
            // starts with '#' stays whole, and a suffix that is not a positive number stays part
            // of the name.
            int skip = 0, mark = what.LastIndexOf('#');
            if (mark > 0 && int.TryParse(what.Substring(mark + 1), out int nth) && nth > 0)
            {
                skip = nth - 1;
                what = what.Substring(0, mark);
            }
            // This overload leaves out inactive objects, and its order is unsorted.
            List<GameObject> active = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Select(transform => transform.gameObject).ToList();
            // Texts are trimmed and compared case-insensitively. A null text never matches.
            bool Same(string text) => string.Equals(text?.Trim(), what, StringComparison.OrdinalIgnoreCase);
            // Label matches come first, then name matches, then group matches. Distinct keeps each
            // object at its first place. With labels false, as look passes, labels are skipped.
            List<GameObject> named = (labels ? active.Where(o => Same(o.GetComponent<TMP_Text>()?.text) || Same(o.GetComponent<Text>()?.text)) : Enumerable.Empty<GameObject>())
                .Concat(active.Where(o => Same(o.name)))
                .Concat(active.Where(o => GroupOf(o) is Group group && (Same(group.GetId()) || Same(Readable.GetGroupName(group))))).Distinct().ToList();
            // Objects that take the event come before those that don't, each part keeping the
            // order above. The skip counts in this combined list, and the result is null when too
            // few objects match.
            return named.Where(takes).Concat(named.Where(o => !takes(o))).Skip(skip).FirstOrDefault();
        }

        /// <summary>The group that an item image or a world object stands for.</summary>
        static Group GroupOf(GameObject target)
        {
            // Components are checked in order. A WorldObjectAssociated ends the search with its
            // world object's group, even when that group is null.
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is WorldObjectAssociated associated)
                {
                    return associated.GetWorldObject()?.GetGroup();
                }
                // Otherwise the first instance field, public or not, whose type is Group or
                // derives from it, supplies the group when it is set. A null value moves on to the
                // next component.
                FieldInfo field = component.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault(f => typeof(Group).IsAssignableFrom(f.FieldType));
                if (field?.GetValue(component) is Group group)
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>Sends the event to the first object, from the target up, that handles it, as the event system does.</summary>
        static bool Send<T>(GameObject target, Action<T> handle) where T : class, IEventSystemHandler
        {
            // Climbs from the target to the root. The first object holding any handler that is
            // active and enabled (or any handler that is not a Behaviour) gets the event on all of
            // those handlers, and then the climb stops, as event-system bubbling does.
            for (Transform transform = target.transform; transform != null; transform = transform.parent)
            {
                T[] handlers = transform.gameObject.GetComponents<T>().Where(handler => handler is not Behaviour behaviour || behaviour.isActiveAndEnabled).ToArray();
                if (handlers.Length > 0)
                {
                    foreach (T handler in handlers)
                    {
                        // Each handler's exception is logged and the remaining handlers still run,
                        // so one failing handler does not abort the act.
                        try
                        {
                            handle(handler);
                        }
                        catch (Exception exception)
                        {
                            Debug.LogException(exception);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A fresh left-button event on each call, with no position set.
        /// </summary>
        static PointerEventData Pointer() => new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };

        static void Click(string what)
        {
            // Objects with a down or click handler on themselves or a parent are preferred.
            GameObject target = Find(what, o => o.GetComponentInParent<IPointerDownHandler>() != null || o.GetComponentInParent<IPointerClickHandler>() != null);
            if (target == null)
            {
                NotFound("click", what);
                return;
            }
            Selectable selectable = target.GetComponentInParent<Selectable>();
            // An interactable selectable is selected first, as a real click focuses it; a later
            // "type" finds its input field through this selection.
            if (selectable != null && selectable.IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(selectable.gameObject);
            }
            // Down, then click, each bubbling separately. |= counts the act as handled if either
            // event was. A selectable that handles neither still counts, because it was selected.
            bool handled = Send<IPointerDownHandler>(target, handler => handler.OnPointerDown(Pointer()));
            handled |= Send<IPointerClickHandler>(target, handler => handler.OnPointerClick(Pointer()));
            if (!handled && selectable == null)
            {
                NotFound("click", what);
            }
        }

        static void Hover(string what)
        {
            GameObject target = Find(what, o => o.GetComponentInParent<IPointerEnterHandler>() != null);
            if (target == null)
            {
                NotFound("hover", what);
                return;
            }
            // GetComponentsInParent includes the target itself, so the chain runs from the target
            // up to its root.
            List<GameObject> chain = target.GetComponentsInParent<Transform>(false).Select(transform => transform.gameObject).ToList();
            // Unlike Send, every object on the chain gets the handlers' calls, not just the first.
            // Objects destroyed since the last hover are skipped. Hovering A under P and then B
            // under P sends exit to A and enter to B, and nothing to P.
            foreach (GameObject left in _hovered.Where(o => o != null && !chain.Contains(o)))
            {
                foreach (IPointerExitHandler handler in left.GetComponents<IPointerExitHandler>())
                {
                    handler.OnPointerExit(Pointer());
                }
            }
            foreach (GameObject entered in chain.Where(o => !_hovered.Contains(o)))
            {
                foreach (IPointerEnterHandler handler in entered.GetComponents<IPointerEnterHandler>())
                {
                    handler.OnPointerEnter(Pointer());
                }
            }
            _hovered.Clear();
            _hovered.AddRange(chain);
        }

        static void Hold(string input, float seconds, string vector)
        {
            // Looked up by name in the action asset that Controls.Build installs. An unknown name
            // is reported and nothing is held.
            InputAction action = Controls.Get(input);
            if (action == null)
            {
                NotFound("press", input);
                return;
            }
            object value = null;
            if (vector != null)
            {
                // "0,1" gives Vector2(0, 1). Without a comma, xy[1] throws
                // IndexOutOfRangeException, which Next catches.
                string[] xy = vector.Split(',');
                value = new Vector2(Number(xy[0]), Number(xy[1]));
            }
            action.Perform(value);
            // Pressing an action that is already held only replaces its release time.
            _held[action] = Time.unscaledTime + seconds;
        }

        static void TypeText(string text)
        {
            // Takes the selected active object's input field, as a click leaves it; failing that,
            // the scene's only input field. With several fields and none selected, nothing is
            // typed. The text is assigned directly.
            GameObject selected = EventSystem.current?.currentSelectedGameObject;
            TMP_InputField field = selected != null && selected.activeInHierarchy ? selected.GetComponent<TMP_InputField>() : null;
            TMP_InputField[] fields = UnityEngine.Object.FindObjectsByType<TMP_InputField>(FindObjectsSortMode.None);
            field ??= fields.Length == 1 ? fields[0] : null;
            if (field == null)
            {
                NotFound("type into", text);
                return;
            }
            field.text = text;
        }

        /// <summary>Picks the option, by its text or number, of the drop-down that the first words name, or drags the slider to the value.</summary>
        static void Choose(string[] words)
        {
            // Tries the longest name first. For "choose Drop Down Planet Mars", split 4 tries
            // "Drop Down Planet" with option "Mars", then split 3 tries "Drop Down" with "Planet
            // Mars". Because split stays above 1, both parts always have at least one word.
            for (int split = words.Length - 1; split > 1; split--)
            {
                GameObject target = Find(string.Join(" ", words.Skip(1).Take(split - 1)), o => o.GetComponentInParent<TMP_Dropdown>() != null || o.GetComponentInParent<Slider>() != null);
                // Searched upward first, then downward, so naming a wrapper above its control,
                // such as a drop-down's root object, also works.
                TMP_Dropdown dropdown = target == null ? null : target.GetComponentInParent<TMP_Dropdown>() ?? target.GetComponentInChildren<TMP_Dropdown>();
                Slider slider = target == null ? null : target.GetComponentInParent<Slider>() ?? target.GetComponentInChildren<Slider>();
                string option = string.Join(" ", words.Skip(split));
                // A control that matches but is not interactable ends the act silently, with no
                // shorter names tried and nothing reported.
                if ((dropdown != null && !dropdown.IsInteractable()) || (slider != null && !slider.IsInteractable()))
                {
                    return;
                }
                if (dropdown != null)
                {
                    // The option text matches case-insensitively. Failing that, a whole number is
                    // taken as the index, else the value is left unchanged.
                    int index = dropdown.options.FindIndex(data => string.Equals(data.text, option, StringComparison.OrdinalIgnoreCase));
                    dropdown.value = index >= 0 ? index : int.TryParse(option, out int number) ? number : dropdown.value;
                    return;
                }
                // If the option does not parse as a number, the loop goes on to a shorter name.
                if (slider != null && float.TryParse(option, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                {
                    slider.value = value;
                    return;
                }
            }
            NotFound("choose in", string.Join(" ", words.Skip(1)));
        }

        /// <summary>Turns the player towards the point and its camera onto it, as the mouse does.</summary>
        static void Look(string[] words, string what)
        {
            PlayerMainController player = Managers.GetManager<PlayersManager>()?.GetActivePlayerController();
            Vector3 point;
            // Exactly three words whose first parses as a number are coordinates. Otherwise the
            // words are a name, matched without labels, whose object or a child needs a collider.
            // A later coordinate that does not parse throws FormatException, which Next catches.
            if (words.Length == 4 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
            {
                point = new Vector3(x, Number(words[2]), Number(words[3]));
            }
            else if (Find(what, o => o.GetComponentInChildren<Collider>() != null, false) is GameObject target)
            {
                point = target.transform.position;
            }
            else
            {
                NotFound("look at", what);
                return;
            }
            // The player is checked after the point, so a missing target is reported first.
            if (player == null)
            {
                NotFound("look with", "no player");
                return;
            }
            Transform camera = player.GetComponentInChildren<Camera>().transform;
            // The body turns only about the vertical axis. With the player at the origin and the
            // point at (3,5,4), the body faces (3,0,4) and the camera pitches up towards the
            // point. A point straight above or below gives a zero offset and keeps the body's
            // rotation.
            Vector3 flat = new Vector3(point.x - player.transform.position.x, 0, point.z - player.transform.position.z);
            if (flat != Vector3.zero)
            {
                player.transform.rotation = Quaternion.LookRotation(flat);
            }
            camera.rotation = Quaternion.LookRotation(point - camera.position);
            // A turn of the mouse takes a moment, in which the aim follows.
            _waitUntil = Time.unscaledTime + 0.1f;
        }
    }
}
