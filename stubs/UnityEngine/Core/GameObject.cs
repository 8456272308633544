// Stand-in for Unity's GameObject: components, active state, layer, tag and the hierarchy through its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true)
        {
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public int layer { get; set; }

        public string tag
        {
            get => tagValue;
            // Any string is stored, unlike Unity, which throws when the tag is not defined in the
            // Tag Manager.
            set => tagValue = value;
        }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || isAsset)
                    return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue)
                        return false;
                return true;
            }
        }

        public bool CompareTag(string tag) => tagValue == tag;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive && !value)
                Engine.Deactivate(this);
            else if (!wasActive && activeInHierarchy)
                PropagateActivation();
        }

        internal void PropagateActivation() => Engine.Activate(this);

        internal Transform ReplaceTransformWithRect()
        {
            RectTransform rt = new RectTransform();
            rt.gameObject = this;
            components[0] = rt;
            return rt;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                Transform old = transform;
                RectTransform rt = (RectTransform)ReplaceTransformWithRect();
                rt.TakeHierarchyFrom(old);
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            FillSerializedDefaults(c);
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in req.requiredTypes)
                    if (GetComponent(needed) == null)
                        AddComponent(needed);
            if (activeInHierarchy)
                Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();

        public Component GetComponent(Type type) => transform.GetComponent(type);

        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);

        public T[] GetComponents<T>() => transform.GetComponents<T>();

        public static GameObject Find(string name)
        {
            // Only an exact name of an active object matches here, unlike Unity, where a name
            // containing '/' is followed as a path down the hierarchy.
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }
}
