using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Water.Player
{
    /// <summary>
    /// What a scene or prefab builder uses: objects, UI rectangles and texts, and the filling of the null
    /// serialized references of a component with blank placeholder objects named after their fields.
    /// </summary>
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static RectTransform Ui(string name, Transform parent = null, float x = 0, float y = 0)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            if (parent != null) rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(x, y);
            return rect;
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            var t = Ui(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        /// <summary>
        /// Makes the object of the component a button whose onClick calls the handler and, as the scene files wire every
        /// button, the click sound and punch on the button's own transform.
        /// </summary>
        public static Button OnClick(Component holder, UnityAction handler)
        {
            var button = holder.GetComponent<Button>() ?? holder.gameObject.AddComponent<Button>();
            button.onClick.AddListener(handler);
            button.onClick.AddListener(button.transform.Clicked);
            return button;
        }

        /// <summary>A button of its own, named after its handler, on the panel or object that holds it.</summary>
        public static Button Button(Transform parent, UnityAction handler)
        {
            return OnClick(Ui(handler.Method.Name, parent), handler);
        }

        private static void Clicked(this Transform button) { AppController.Instance.OnButtonExClicked(button); }

        /// <summary>Adds the component to a new object and fills its null references.</summary>
        public static T Component<T>(string name, Transform parent = null) where T : Component
        {
            var go = typeof(MonoBehaviour).IsAssignableFrom(typeof(T)) && parent is RectTransform ? Ui(name, parent).gameObject : Object(name, parent);
            return Fill(go.AddComponent<T>());
        }

        /// <summary>
        /// Gives every null serialized reference of the component a blank placeholder: a child object carrying the
        /// field's component type (itself filled, for the game's own types), a blank sprite, texture or clip, an
        /// empty array, or an event with no listeners (as the engine's serializer makes). What a job needs is set by
        /// hand afterwards.
        /// </summary>
        public static T Fill<T>(T component, int depth = 0) where T : Component
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsNotSerialized) continue;
                    var value = f.GetValue(component);
                    if (f.FieldType.IsArray && value == null) f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    if (value == null && typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) f.SetValue(component, Activator.CreateInstance(f.FieldType));
                    if (value is Object o && o != null || !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(component, Placeholder(f.FieldType, f.Name, component.transform, depth));
                }
            }

            return component;
        }

        private static Object Placeholder(Type type, string name, Transform parent, int depth)
        {
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip))
            {
                return (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type);
            }

            var ui = parent is RectTransform || type == typeof(RectTransform);
            var go = ui ? Ui(name, parent).gameObject : Object(name, parent);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            var c = go.AddComponent(type);
            if (depth < 2 && type.Namespace != null && type.Namespace.StartsWith("Water")) Fill(c, depth + 1);
            return c;
        }
    }
}
