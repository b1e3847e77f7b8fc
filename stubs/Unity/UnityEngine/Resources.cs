// Stand-in for UnityEngine.Resources: a blank prefab in place of each prefab file, built from the type its path names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, Type> typesByName;

        /// <summary>Prefab names that differ from the type they carry (e.g. "SettingsPrefab" -> Settings), filled by the start.</summary>
        public static readonly Dictionary<string, Type> TypeNames = new Dictionary<string, Type>();

        /// <summary>What a prefab file holds that its types don't tell, by component type and field name: filled by the start.</summary>
        public static readonly Dictionary<(Type, string), PrefabFact> Facts = new Dictionary<(Type, string), PrefabFact>();

        /// <summary>Stand-in types to use for a serialized field of an abstract engine type.</summary>
        public static readonly Dictionary<Type, Type> ConcreteTypes = new Dictionary<Type, Type>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(Sprite)) return Blank(type, path);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Blank(typeof(Texture2D), path);
            if (type == typeof(Font) || type == typeof(AudioClip) || type == typeof(Material)) return Blank(type, path);
            if (loaded.TryGetValue(path, out Object prefab) && prefab) return prefab;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Type component = FindType(name);
            if (component == null) return null;
            prefab = BuildPrefab(component, name);
            loaded[path] = prefab;
            return prefab;
        }

        static Object Blank(Type type, string path)
        {
            Object o = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            return o;
        }

        /// <summary>The MonoBehaviour type a prefab name stands for.</summary>
        public static Type FindType(string name)
        {
            if (TypeNames.TryGetValue(name, out Type t)) return t;
            if (typesByName == null)
            {
                typesByName = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    foreach (Type x in types)
                        if (typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition && !typesByName.ContainsKey(x.Name)) typesByName[x.Name] = x;
                }
            }
            return typesByName.TryGetValue(name, out t) ? t : null;
        }

        /// <summary>A blank prefab: a GameObject carrying the component, each serialized object field filled with a child of its own.</summary>
        public static GameObject BuildPrefab(Type component, string name = null)
        {
            bool was = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try
            {
                GameObject go = new GameObject(name ?? component.Name);
                if (!typeof(Transform).IsAssignableFrom(component)) AddBlank(go, component);
                if (!was) Share(go);
                return go;
            }
            finally { Engine.BuildingAsset = was; }
        }

        /// <summary>Adds a component to a blank prefab, filling its serialized object fields as BuildPrefab does.</summary>
        public static Component AddBlank(GameObject prefab, Type component)
        {
            bool was = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try
            {
                Component c = prefab.AddComponent(component);
                Fill(c, new HashSet<Type> { component });
                if (FactFor(component, "") is PrefabFact own) Apply(own, c);
                if (!was) Share(prefab);
                return c;
            }
            finally { Engine.BuildingAsset = was; }
        }

        static void Fill(Component c, HashSet<Type> chain, Dictionary<string, PrefabFact> inner = null)
        {
            List<FieldInfo> fields = Engine.Fields(c.GetType()).Where(Engine.Serialized).ToList();
            foreach (FieldInfo f in fields)
            {
                if (f.GetValue(c) is Object existing && existing) continue;
                PrefabFact fact = inner != null && inner.TryGetValue(f.Name, out PrefabFact given) ? given : FactFor(c.GetType(), f.Name);
                if (fact?.Shared == true && typeof(Component).IsAssignableFrom(f.FieldType)) continue;
                object value = fact?.Path != null ? Engine.FindChildByPath(c.gameObject, fact.Path)?.GetComponent(f.FieldType)
                    : fact?.Value ?? Make(f.FieldType, f.Name, c.gameObject, chain, fact);
                if (value != null) f.SetValue(c, value);
                if (fact != null) Apply(fact, value);
                if (fact?.Calls != null && value is Component held)
                    (Engine.Fields(held.GetType()).Where(Engine.Serialized).Select(e => e.GetValue(held)).OfType<Events.UnityEventBase>().FirstOrDefault())?.Persistent.Add((c, fact.Calls));
            }
            foreach (FieldInfo f in fields)
                if (FactFor(c.GetType(), f.Name)?.Holds is string[] holds && f.GetValue(c) is IList list)
                    foreach (string name in holds)
                        list.Add(fields.First(x => x.Name == name).GetValue(c) is Component held ? held.transform : null);
            foreach (FieldInfo f in fields)
            {
                PrefabFact fact = FactFor(c.GetType(), f.Name);
                if (fact?.SameAs != null && f.GetValue(c) is IList same)
                {
                    Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                    same.Clear();
                    foreach (Component other in ((IEnumerable)f.DeclaringType.GetField(fact.SameAs, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c)).OfType<Component>())
                        same.Add(element == typeof(GameObject) ? other.gameObject : (object)other.gameObject.GetComponent(element));
                }
                if (fact?.Under == null) continue;
                string[] under = fact.Under.Split('[', ']'); // "field" or "listField[index]"; a list without an index: its first element
                object held = f.DeclaringType.GetField(under[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c);
                Transform holder = fact.Under == ".." ? c.transform.parent // beside the component's own object, on its owner
                    : (held is IList heldList && heldList.Count > 0 ? heldList[under.Length > 1 ? int.Parse(under[1]) : 0] : held) switch { GameObject g => g.transform, Component k => k.transform, _ => null };
                object value = f.GetValue(c);
                foreach (Object o in value is IEnumerable list ? list.OfType<Object>() : new[] { value as Object })
                    (o is GameObject g ? g.transform : (o as Component)?.transform)?.SetParent(holder, false);
            }
        }

        static PrefabFact FactFor(Type owner, string field)
        {
            for (Type t = owner; t != null; t = t.BaseType)
                if (Facts.TryGetValue((t, field), out PrefabFact fact)) return fact;
            return null;
        }

        /// <summary>The prefab's state that no code sets: hidden objects, default texts, positions.</summary>
        static void Apply(PrefabFact fact, object value)
        {
            IEnumerable<Object> objects = value is IEnumerable list && !(value is string) && !(value is Transform) ? list.OfType<Object>() : new[] { value as Object };
            foreach (Object o in objects.Where(x => x != null))
            {
                GameObject go = o is GameObject g ? g : (o as Component)?.gameObject;
                if (go == null) continue;
                if (fact.Hidden) go.SetActive(false);
                if (fact.Triggers != null && o is Component owner)
                {
                    EventSystems.EventTrigger trigger = go.GetComponent<EventSystems.EventTrigger>() ?? go.AddComponent<EventSystems.EventTrigger>();
                    foreach (KeyValuePair<EventSystems.EventTriggerType, string> wired in fact.Triggers)
                    {
                        EventSystems.EventTrigger.Entry entry = new EventSystems.EventTrigger.Entry { eventID = wired.Key };
                        entry.callback.Persistent.Add((owner, wired.Value));
                        trigger.triggers.Add(entry);
                    }
                }
                if (fact.With != null && go.GetComponent(fact.With) == null) go.AddComponent(fact.With);
                if (fact.Position.HasValue) go.transform.localPosition = fact.Position.Value;
                if (fact.Size.HasValue) ((RectTransform)go.transform).sizeDelta = fact.Size.Value;
                if (fact.On && go.GetComponent<UI.Toggle>() is UI.Toggle toggle) toggle.SetIsOnWithoutNotify(true);
                if (fact.Input && go.GetComponent<UI.Text>() is UI.Text shown)
                {
                    Component input = go.AddComponent(typeof(UI.InputField));
                    typeof(UI.InputField).GetField("m_TextComponent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(input, shown);
                    Fill(input, new HashSet<Type> { typeof(UI.InputField) });
                }
                if (fact.Text != null)
                {
                    if (go.GetComponent<UI.Text>() is UI.Text text) text.text = fact.Text;
                    else if (go.GetComponent<TMPro.TMP_Text>() is TMPro.TMP_Text tmp) tmp.text = fact.Text;
                    else ((UI.Text)Make(typeof(UI.Text), "label", go, new HashSet<Type>())).text = fact.Text; // a button's label, in a child
                }
            }
        }

        /// <summary>Fields that the prefab file points at one object of the prefab: each gets the first of its type there.</summary>
        static void Share(GameObject prefab)
        {
            foreach (Component c in prefab.GetComponentsInChildren<Component>(true).ToList())
                foreach (FieldInfo f in Engine.Fields(c.GetType()).Where(Engine.Serialized))
                    if (FactFor(c.GetType(), f.Name)?.Shared == true && typeof(Component).IsAssignableFrom(f.FieldType) && !(f.GetValue(c) is Object o && o))
                        f.SetValue(c, prefab.GetComponentInChildren(f.FieldType, true));
        }

        static Type Concrete(Type t)
        {
            if (ConcreteTypes.TryGetValue(t, out Type c)) return c;
            return t.IsAbstract ? null : t;
        }

        static object Make(Type type, string fieldName, GameObject owner, HashSet<Type> chain, PrefabFact fact = null)
        {
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null && fact != null && fact.Elements > 0)
            {
                IList items = type.IsArray ? Array.CreateInstance(element, fact.Elements) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < fact.Elements; i++)
                {
                    object item = Make(element, fieldName, owner, chain, new PrefabFact { Carries = fact.Carries });
                    if (type.IsArray) items[i] = item; else items.Add(item);
                }
                return items;
            }
            if (type == typeof(GameObject) || (type == typeof(RectTransform) && fact?.Carries != null))
            {
                GameObject child = new GameObject(fieldName);
                child.transform.SetParent(owner.transform, false);
                if (fact?.Carries != null && !chain.Contains(fact.Carries))
                {
                    chain.Add(fact.Carries);
                    Fill(child.AddComponent(fact.Carries), chain);
                    chain.Remove(fact.Carries);
                }
                return type == typeof(GameObject) ? (object)child : child.transform;
            }
            if (typeof(Component).IsAssignableFrom(type) || (type == typeof(Object) && fact?.Carries != null)) // an optional reference typed Object, where the prefab sets one
            {
                Type concrete = fact?.Carries ?? Concrete(type);
                if (concrete == null || chain.Contains(concrete)) return null;
                GameObject child = new GameObject(fieldName);
                child.transform.SetParent(fact?.Holder != null ? Make(typeof(GameObject), fact.Holder, owner, chain) is GameObject holder ? holder.transform : null : owner.transform, false);
                if (typeof(Transform).IsAssignableFrom(concrete)) return child.transform;
                Component c = child.AddComponent(concrete);
                chain.Add(concrete);
                Fill(c, chain, fact?.Inner);
                chain.Remove(concrete);
                return c;
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Font) || type == typeof(AudioClip) || type == typeof(Material))
                return Blank(type == typeof(Texture) ? typeof(Texture2D) : type, fieldName);
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Object).IsAssignableFrom(type))
                return Activator.CreateInstance(type);
            return null;
        }
    }

    /// <summary>One fact of a prefab file about a serialized field (see Resources.Facts).</summary>
    public class PrefabFact
    {
        /// <summary>The component the field's object carries (a row prototype typed GameObject or RectTransform).</summary>
        public Type Carries;
        /// <summary>How many built elements a serialized list or array holds.</summary>
        public int Elements;
        /// <summary>The object's EventTrigger calls these public methods of the component (field name "" stands for the prefab's own component).</summary>
        public Dictionary<EventSystems.EventTriggerType, string> Triggers;
        /// <summary>The object starts inactive.</summary>
        public bool Hidden;
        /// <summary>The label's text as the prefab stores it (a child label's on an object that is no label itself).</summary>
        public string Text;
        /// <summary>Where the object sits in its parent.</summary>
        public Vector3? Position;
        /// <summary>The toggle starts on.</summary>
        public bool On;
        /// <summary>The object's size (its RectTransform's sizeDelta).</summary>
        public Vector2? Size;
        /// <summary>A plain field's stored value.</summary>
        public object Value;
        /// <summary>The field points at the prefab's one object of its type, not an object of its own.</summary>
        public bool Shared;
        /// <summary>A list of Transforms holding the objects of these other fields of the component (e.g. a popup's tab panels).</summary>
        public string[] Holds;
        /// <summary>Facts for the fields of the component this field builds, by field name (e.g. the row prototype of a list view in it).</summary>
        public Dictionary<string, PrefabFact> Inner;
        /// <summary>The label is the text of an InputField on its object, where a person types.</summary>
        public bool Input;
        /// <summary>The object sits under the object of this other field of the component (a template row in its holder), or of its list's element ("list[1]"; the first without an index), or ".." the component's owner.</summary>
        public string Under;
        /// <summary>Another component the field's object carries beside its own (e.g. an Outline on a label).</summary>
        public Type With;
        /// <summary>The field's object sits alone in a child object of this name (a list whose rows are the holder's children).</summary>
        public string Holder;
        /// <summary>The field points at the object at this path under the owner, built for an earlier field (e.g. "scrollRect/m_Content").</summary>
        public string Path;
        /// <summary>The event of the field's component (its first) calls this public method of the owner, as the prefab file wires it.</summary>
        public string Calls;
        /// <summary>The list holds the objects of this other list field of the component (its transforms, say), not objects of its own.</summary>
        public string SameAs;
    }
}
