using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host: a fresh engine and game state, scenes and Resources registered, frames of time,
    /// input, button presses and the screen as text. The same entry for the console and the tests.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Wait turns seconds into a count of these steps, so 0.5 s is 30 frames.
        /// </summary>
        public const float Frame = 1f / 60f;

        /// <summary>Fresh start as a launch: scene 0 (intro), frames until scene 1 is up.</summary>
        public static void Boot(string language = "en")
        {
            Fresh(language);
            SceneManager.LoadScene(0);
            // Steps at most 600 frames, ten seconds of game time, until a ScreenManager exists; if
            // none appears it stops at the cap without error.
            for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<ScreenManager>() == null; i++)
            {
                EngineLoop.Step(Frame);
            }
            // One extra frame after the ScreenManager appears, matching the single frame StartGame
            // steps after loading scene 1.
            EngineLoop.Step(Frame);
        }

        /// <summary>Fresh start straight into scene 1 (tests), after its first frame.</summary>
        public static void StartGame(string language = "en")
        {
            Fresh(language);
            SceneManager.LoadScene(1);
            EngineLoop.Step(Frame);
        }

        public static void Wait(float seconds)
        {
            // Rounds to the nearest frame: 0.01 s gives 0.6, so 1 frame, while 0.005 s gives 0
            // frames, so a very short wait steps nothing.
            int frames = Mathf.RoundToInt(seconds / Frame);
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Step(Frame);
            }
        }

        public static void Press(KeyCode key)
        {
            // The key stays down until Release; neither call steps a frame, so the change is seen
            // at the next step.
            Input.SetKey(key, true);
        }

        public static void Release(KeyCode key)
        {
            Input.SetKey(key, false);
        }

        /// <summary>A button's onClick: "Type.Method" on the active component of that type.</summary>
        public static void Click(string typeAndMethod, int? arg = null)
        {
            // Splits at the last dot so a namespaced type keeps its own dots: "A.B.Open" gives
            // type "A.B" and method "Open"; dot > 0 rejects text without a dot or starting with
            // one.
            int dot = typeAndMethod.LastIndexOf('.');
            // Types are looked up only in the game assembly, the one that declares GameScreen.
            Type type = dot > 0 ? typeof(GameScreen).Assembly.GetType(typeAndMethod.Substring(0, dot)) : null;
            if (type == null)
            {
                throw new ArgumentException("no game type in " + typeAndMethod);
            }
            string name = typeAndMethod.Substring(dot + 1);
            // The overload is chosen by parameter count only: one when a number is given, none
            // otherwise; the first match wins.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (arg.HasValue ? 1 : 0));
            if (method == null)
            {
                throw new ArgumentException("no public method " + typeAndMethod + (arg.HasValue ? "(int)" : "()"));
            }
            // A button shown as not pressable takes no press.
            string label = typeAndMethod + (arg.HasValue ? " " + arg.Value : "");
            // Refuses only when a button with that name is shown and not interactable; with no
            // such button the call still goes ahead.
            if (Active(typeof(Button)).Cast<Button>().Any(b => b.name == label && !b.interactable))
            {
                throw new InvalidOperationException(label + " is not pressable");
            }
            // The first active component of the type in engine order receives the call.
            Component target = Active(type).FirstOrDefault();
            if (target == null)
            {
                throw new InvalidOperationException("no active " + type.Name);
            }
            try
            {
                method.Invoke(target, arg.HasValue ? new object[] { arg.Value } : null);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the game's own exception with its stack trace, so callers see it
                // instead of the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>A pointer drag on the active ScrollRect: Mouse0 held, its content moved by dy, let go.</summary>
        public static void Drag(float dy)
        {
            ScrollRect scroll = Active(typeof(ScrollRect)).Cast<ScrollRect>().FirstOrDefault();
            if (scroll == null)
            {
                throw new InvalidOperationException("no active ScrollRect");
            }
            // The mouse is held for one frame, the content is moved directly by dy, a second frame
            // runs while it is still held, then it is released with no frame stepped after.
            Input.SetMouseButton(0, true);
            EngineLoop.Step(Frame);
            scroll.content.anchoredPosition += new Vector2(0f, dy);
            EngineLoop.Step(Frame);
            Input.SetMouseButton(0, false);
        }

        /// <summary>One typed line; returns what it prints.</summary>
        public static string Run(string line)
        {
            // Splits on spaces and tabs with empty entries dropped, so "wait   2" reads like "wait
            // 2".
            string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            float seconds, dy;
            KeyCode key;
            int number = 0;
            // The number is read in invariant culture and must not be negative: "0.5" works, "-1"
            // falls through to the unknown-command reply.
            if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
            {
                Wait(seconds);
            }
            else if (w.Length == 2 && (w[0] == "press" || w[0] == "release") && Enum.TryParse(w[1], out key) && !char.IsDigit(w[1][0]))
            {
                // The leading-digit check stops Enum.TryParse from taking a bare number such as
                // "13" as a key; names must match KeyCode exactly, case included.
                Input.SetKey(key, w[0] == "press");
            }
            else if ((w.Length == 2 || w.Length == 3) && w[0] == "click" && (w.Length == 2 || int.TryParse(w[2], out number)))
            {
                // A third word must be an integer; otherwise the line falls through to the
                // unknown-command reply.
                Click(w[1], w.Length == 3 ? number : (int?)null);
            }
            else if (w.Length == 2 && w[0] == "drag" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
            {
                Drag(dy);
            }
            else
            {
                // An unrecognised line steps no frame and returns the usage text instead of the
                // screen.
                return "unknown command: " + line.Trim() + " (wait SECONDS | press KEY | release KEY | click TYPE.METHOD [NUMBER] | drag DY)\n";
            }
            // Every recognised command answers with the screen as it is right after that command.
            return Screen();
        }

        /// <summary>The screen as text: screen and modal, texts, buttons, GUI labels, world.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            ScreenManager sm = UnityEngine.Object.FindObjectOfType<ScreenManager>();
            // Each of the two slots prints "none" when there is no ScreenManager or the slot is
            // empty.
            string screen = sm != null && sm.currentScreen != null ? sm.currentScreen.screenType.ToString() : "none";
            string modal = sm != null && sm.currentModal != null ? sm.currentModal.screenType.ToString() : "none";
            sb.AppendFormat(CultureInfo.InvariantCulture, "--- t={0:0.00}s  screen: {1}  modal: {2}\n", Time.time, screen, modal);
            // While the splash is active, prints the alpha of its three images and whether its
            // logo sound is playing.
            foreach (IntroScreen intro in Active(typeof(IntroScreen)))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "intro: game logo {0:0.00}, studio logo {1:0.00}, background {2:0.00}, sound {3}\n",
                    Alpha(intro.logoGameImg), Alpha(intro.logoMMImg), Alpha(intro.bgImg), intro.logoSfx != null && intro.logoSfx.isPlaying ? "playing" : "off");
            }
            foreach (Text t in Active(typeof(Text)))
            {
                if (t.enabled)
                {
                    sb.Append("text ").Append(t.name).Append(": \"").Append(t.text).Append("\"\n");
                }
            }
            foreach (Button b in Active(typeof(Button)))
            {
                // The wording follows Button.interactable, the same flag Click checks before
                // pressing.
                sb.Append("button ").Append(b.name).Append(b.interactable && b.enabled ? ": pressable\n" : ": not pressable\n");
            }
            foreach (string label in GUI.LastFrameLabels)
            {
                // A label of several lines is printed on one line: "A\nB" becomes "A / B".
                sb.Append("gui: ").Append(label.Trim().Replace("\n", " / ")).Append('\n');
            }
            sb.Append("world:");
            foreach (Rigidbody r in Active(typeof(Rigidbody)))
            {
                Vector3 p = r.transform.position;
                // Position to one decimal per axis and speed as the velocity's magnitude, in
                // engine order.
                sb.AppendFormat(CultureInfo.InvariantCulture, " {0} ({1:0.0}, {2:0.0}, {3:0.0}) {4:0.0}m/s;", r.name, p.x, p.y, p.z, r.velocity.magnitude);
            }
            return sb.Append('\n').ToString();
        }

        private static float Alpha(Graphic g)
        {
            // A missing image reads as fully transparent.
            return g != null ? g.color.a : 0f;
        }

        /// <summary>Active scene components of a type (engine order).</summary>
        public static IEnumerable<Component> Active(Type type)
        {
            // The c != null test uses Unity's null comparison, so destroyed objects are dropped.
            // Components also need an object that is active in the hierarchy, and Behaviours must
            // be enabled. Non-Behaviours such as Rigidbody and Transform need only the active
            // object.
            return UnityEngine.Object.FindObjectsOfType(type).Cast<Component>()
                .Where(c => c != null && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled));
        }

        /// <summary>A fresh process: engine, game statics and the services' test state.</summary>
        private static void Fresh(string language)
        {
            // Tweens are killed first so none carry over into the reset state.
            DG.Tweening.DOTween.KillAll();
            EngineLoop.Reset();
            Statics.Reset();
            UnityEngine.Analytics.Analytics.Clear();
            UnityEngine.Advertisements.Advertisement.SetTestAnswers(false, UnityEngine.Advertisements.ShowResult.Failed);
            AppStore.Store.Reset();
            // A fixed seed makes Random give the same sequence on every start.
            UnityEngine.Random.InitState(1);
            I2.Loc.LocalizationManager.CurrentLanguageCode = language;
            // Scene builders are registered after all the resets, ready for the LoadScene that
            // Boot or StartGame makes next.
            SceneManager.RegisterScene(0, IntroScene.Build);
            SceneManager.RegisterScene(1, GameScene.Build);
        }

        /// <summary>
        /// Static fields of the game and of the third-party stand-ins back to their values at the
        /// first start: writable fields get their first value (a copy for collections), readonly
        /// collections get their first contents back. The engine resets its own.
        /// </summary>
        private static class Statics
        {
            /// <summary>
            /// Built once and replayed on each Reset; each entry puts one field back to its
            /// snapshot.
            /// </summary>
            private static List<Action> restore;

            public static void Reset()
            {
                // Values are captured only on the first call, so whatever the statics hold at that
                // moment is what every later Reset restores.
                if (restore == null)
                {
                    restore = new List<Action>();
                    foreach (Type t in Types())
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            // Constants are skipped because they cannot be set.
                            if (!f.IsLiteral)
                            {
                                Capture(f);
                            }
                        }
                    }
                }
                foreach (Action a in restore)
                {
                    a();
                }
            }

            private static IEnumerable<Type> Types()
            {
                var types = new HashSet<Type>();
                foreach (Type t in typeof(GameScreen).Assembly.GetTypes().Concat(typeof(DG.Tweening.DOTween).Assembly.GetTypes()
                    .Where(x => x.Namespace == null || !(x.Namespace == "UnityEngine" || x.Namespace.StartsWith("UnityEngine.")))))
                {
                    // Walking the base chain adds closed generic bases such as a Base<Foo>, whose
                    // statics exist per instantiation and are not returned by GetTypes. Open
                    // generic types are skipped, and only bases from the same assembly are kept.
                    // The set removes bases shared by several types.
                    for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    {
                        if (!b.ContainsGenericParameters && (b.Assembly == t.Assembly))
                        {
                            types.Add(b);
                        }
                    }
                }
                return types;
            }

            private static void Capture(FieldInfo f)
            {
                // The value the field holds at the first Reset is the baseline.
                object first = f.GetValue(null);
                // A readonly field keeps its object, and only its contents are copied back in
                // place. Readonly fields holding anything other than an array, dictionary or list
                // are left alone.
                if (f.IsInitOnly)
                {
                    if (first is Array)
                    {
                        Array copy = (Array)((Array)first).Clone();
                        // The clone is copied back into the same array, element by element.
                        restore.Add(() => Array.Copy(copy, (Array)first, copy.Length));
                    }
                    else if (first is IDictionary)
                    {
                        var copy = new List<DictionaryEntry>();
                        for (IDictionaryEnumerator e = ((IDictionary)first).GetEnumerator(); e.MoveNext();)
                        {
                            copy.Add(e.Entry);
                        }
                        // Dictionaries are cleared and their first entries are added back; lists
                        // are handled the same way.
                        restore.Add(() => { ((IDictionary)first).Clear(); foreach (var e in copy) { ((IDictionary)first).Add(e.Key, e.Value); } });
                    }
                    else if (first is IList)
                    {
                        var copy = ((IList)first).Cast<object>().ToList();
                        restore.Add(() => { ((IList)first).Clear(); foreach (var e in copy) { ((IList)first).Add(e); } });
                    }
                    return;
                }
                if (first is Array)
                {
                    Array copy = (Array)((Array)first).Clone();
                    // Each restore hands out a fresh clone, so writes to the restored array never
                    // reach the snapshot.
                    restore.Add(() => f.SetValue(null, copy.Clone()));
                }
                else if (first is IEnumerable && !(first is string)
                    && first.GetType().GetConstructors().Any(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(first)))
                {
                    Type type = first.GetType();
                    object copy = Activator.CreateInstance(type, first);
                    restore.Add(() => f.SetValue(null, Activator.CreateInstance(type, copy)));
                }
                else
                {
                    // Only the reference is put back, so changes made inside that object stay.
                    restore.Add(() => f.SetValue(null, first));
                }
            }
        }
    }
}
