/*
 * Builds in code the scene content the game expects. Root objects start inactive, so components
 * added to them, or to children made under them, wake only when the root is activated. Fill gives
 * blank UI objects, sounds and buttons to empty view fields, and Auto sets [AssignAutomatically]
 * fields from the same object or a named descendant. Button names follow the "Type.Method [arg]"
 * form that Host.Click looks for.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What a scene file holds, made in code: objects whose components wake with their scene, blank
    /// art for view references, and the [AssignAutomatically] fields the editor would set.
    /// </summary>
    internal static class Parts
    {
        /// <summary>A root object, inactive until the scene is built.</summary>
        public static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name);
            // Deactivated before any component is added, so none of them wakes until the scene
            // builder activates the root.
            go.SetActive(false);
            return Add(go, components);
        }

        /// <summary>A child, parented before its components are added.</summary>
        public static GameObject Obj(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            // SetParent with false keeps the child's local position, rotation and scale.
            go.transform.SetParent(parent, false);
            return Add(go, components);
        }

        /// <summary>A UI child (RectTransform).</summary>
        public static GameObject Ui(Transform parent, string name, params Type[] components)
        {
            // The RectTransform is given to the constructor so the object is a UI object from the
            // start.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return Add(go, components);
        }

        public static GameObject Add(GameObject go, params Type[] components)
        {
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        public static T Ui<T>(Transform parent, string name) where T : Component
        {
            return Ui(parent, name, typeof(T)).GetComponent<T>();
        }

        /// <summary>A button named after the call its onClick makes ("Type.Method [arg]").</summary>
        public static Button Button(Transform parent, string onClick)
        {
            // The name is the only tie to the call Host.Click makes; a Button plus an Image is
            // created.
            return Ui(parent, onClick, typeof(Image), typeof(Button)).GetComponent<Button>();
        }

        public static Material Material(string name, Color color)
        {
            return new Material(Shader.Find("Standard")) { name = name, color = color };
        }

        public static AudioClip Clip(string name)
        {
            // One second of mono audio: 44100 samples at 44100 Hz, not streamed.
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }

        public static Sprite Sprite(string name)
        {
            // A 1x1 texture with its pivot at the bottom-left corner.
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Blank placeholder children for the empty view references of a component (labels,
        /// images, buttons, sounds, panels), named after the field; arrays get `length` of them.
        /// </summary>
        public static void Fill(Component c, int length = 3)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                // Only public or [SerializeField] fields are filled, the ones the editor would
                // assign.
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))
                {
                    continue;
                }
                // For arrays the element type decides whether the field is a view.
                Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (!IsView(type))
                {
                    continue;
                }
                if (f.FieldType.IsArray)
                {
                    var old = (Array)f.GetValue(c);
                    // A non-empty array is kept; an empty or null Image[] "icons" becomes icons0,
                    // icons1 and icons2 with the default length of 3.
                    if (old == null || old.Length == 0)
                    {
                        Array a = Array.CreateInstance(type, length);
                        for (int i = 0; i < length; i++)
                        {
                            a.SetValue(Blank(c.transform, f.Name + i, type), i);
                        }
                        f.SetValue(c, a);
                    }
                }
                else if ((f.GetValue(c) as UnityEngine.Object) == null)
                {
                    // Unity's null comparison makes a destroyed reference count as empty too.
                    f.SetValue(c, Blank(c.transform, f.Name, type));
                }
            }
        }

        private static bool IsView(Type t)
        {
            return t == typeof(Text) || t == typeof(Image) || t == typeof(Button) || t == typeof(AudioSource)
                || t == typeof(CanvasGroup) || t == typeof(ScrollRect) || t == typeof(Scrollbar)
                || t == typeof(RectTransform) || t == typeof(Transform) || t == typeof(GameObject);
        }

        private static object Blank(Transform parent, string name, Type type)
        {
            // A sound gets a plain child object without a RectTransform.
            if (type == typeof(AudioSource))
            {
                return Obj(parent, name, type).GetComponent<AudioSource>();
            }
            if (type == typeof(GameObject))
            {
                // A GameObject field gets a UI child carrying an Image.
                return Ui(parent, name, typeof(Image));
            }
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                // Both Transform kinds get the RectTransform of a bare UI child.
                return Ui(parent, name).transform;
            }
            if (type == typeof(Button))
            {
                return Button(parent, name);
            }
            GameObject go = Ui(parent, name, type);
            if (type == typeof(ScrollRect))
            {
                // A ScrollRect gets a "Content" child, so Host.Drag has content to move.
                go.GetComponent<ScrollRect>().content = (RectTransform)Ui(go.transform, "Content").transform;
            }
            return go.GetComponent(type);
        }

        /// <summary>Sets the [AssignAutomatically] fields of a component, as the editor does.</summary>
        public static void Auto(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                // Inherited attributes count as well, since inherit is true.
                var a = (AssignAutomatically)f.GetCustomAttributes(typeof(AssignAutomatically), true).FirstOrDefault();
                if (a == null)
                {
                    continue;
                }
                Transform from = c.transform;
                if (a.searchIn == AssignAutomatically.SearchIn.Children)
                {
                    // For Children the search runs from the named descendant; otherwise the
                    // component's own object is used.
                    from = Find(c.transform, a.childName);
                }
                // Looks up a component of the field's declared type, which is null when there is
                // none.
                f.SetValue(c, from.GetComponent(f.FieldType));
            }
        }

        /// <summary>A descendant by name.</summary>
        public static Transform Find(Transform t, string name)
        {
            // Depth-first: each child's name is checked before its subtree is searched, so the
            // first match in that order wins. The starting transform itself is never matched, and
            // null is returned when nothing matches.
            for (int i = 0; i < t.childCount; i++)
            {
                Transform found = t.GetChild(i).name == name ? t.GetChild(i) : Find(t.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
