// Small helpers for the scene builders: objects under a parent, and the UI controls the scenes use.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

        /// <summary>Sets a serialized field by name (private [SerializeField] ones too), as a scene file's value does.</summary>
        public static T SetField<T>(T target, string field, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return target; }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A button whose first child is its label; onClick is the listener a scene file would hold.</summary>
        public static Button Button(string name, Transform parent, string label = "", UnityAction onClick = null)
        {
            Button button = Add<Button>(name, parent);
            Label("Text", button.transform, label);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }
    }
}
