// Stand-in for UnityEngine.Resources and the serialisation behind prefabs, assets and Instantiate.
//
// The game's assets are JSON documents under Resources/ beside the game assembly; this comment fixes
// their format, which every view and asset follows:
// - A prefab: {"name": "HomeScreen", "active": true, "components": [{"type": "UIHomeScreen", "fields": {...}}],
//   "children": [ <prefab objects of the same form> ]}. A component "RectTransform" makes the object's
//   transform a RectTransform; "Transform"/"RectTransform" fields set its position, scale and layout.
//   A child {"prefab": "Cars/Car", "name": "Car 1", "components": [...]} is a copy of that prefab, and
//   its components set fields of the copy's root components of those types (nested prefabs).
// - An asset: {"type": "CardLibrary", "fields": {...}}: a ScriptableObject; it gets Awake and OnEnable
//   once loaded. The same path always gives the same object.
// - Fields follow Unity's rules (public or [SerializeField], not static, readonly or [NonSerialized]);
//   a name that is no such field may name a public settable property. Values: numbers, strings, bools,
//   enums by name, arrays and lists, nested [Serializable] classes and structs as objects, and structs
//   such as Vector3 or Color also as arrays of their fields in order ([1, 2, 3]).
// - References: {"ref": "Panel/RaceButton"} is an object of the same document by its path from the root
//   ("" is the root), with "component": "TypeName" for one of its components (without it, the component of
//   the field's type); {"asset": "Data/CardLibrary"} is another document by its Resources path (for a
//   component field, the component of the prefab's root); a plain string for an art field (Sprite,
//   Texture, Material, Mesh, RuntimeAnimatorController…) is a blank placeholder of that name, while an
//   object for it is an inline instance with those fields (a Mesh's vertices and colours), of the
//   subclass its "type" names if it has one (a RenderTexture in a RawImage's Texture field).
// - A UnityEvent (a Button's onClick…) is an array of persistent calls:
//   [{"target": {"ref": "", "component": "UIHomeScreen"}, "method": "ClickRaceButton", "arg": 1}],
//   where "arg" is optional and may itself be a reference.
// A view holds just the objects and fields its code looks up or binds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void ClearCache()
        {
            s_cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// A document under Resources, or a blank placeholder when art that has no document is asked for.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (!s_cache.TryGetValue(path, out Object asset))
            {
                string file = Path.Combine(Root, path + ".json");
                if (File.Exists(file))
                {
                    asset = AssetLoader.LoadDocument(path, file);
                }
                else if (AssetLoader.IsArt(type))
                {
                    return AssetLoader.Placeholder(type, path);
                }
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        internal static void Cache(string path, Object asset)
        {
            s_cache[path] = asset;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest { asset = Load(path), isDone = true };
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }

    /// <summary>
    /// Reads the JSON documents into prefabs and assets (the format is in this file's header).
    /// </summary>
    internal static class AssetLoader
    {
        static readonly Dictionary<(Type, string), Object> s_placeholders = new Dictionary<(Type, string), Object>();
        static Dictionary<string, Type> s_types;

        class Document
        {
            public readonly Dictionary<string, GameObject> m_objects = new Dictionary<string, GameObject>();
            public readonly HashSet<GameObject> m_prefabCopies = new HashSet<GameObject>();
        }

        internal static bool IsArt(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type)
                && type != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        internal static Object Placeholder(Type type, string name)
        {
            if (!s_placeholders.TryGetValue((type, name), out Object art))
            {
                art = (Object)Activator.CreateInstance(type, true);
                art.name = name;
                s_placeholders[(type, name)] = art;
            }
            return art;
        }

        internal static Type FindType(string name)
        {
            if (s_types == null)
            {
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(f => Path.GetFileName(f) == "Game.dll"))
                {
                    Assembly.LoadFrom(dll);
                }
                s_types = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game" || a == typeof(Object).Assembly))
                {
                    foreach (Type t in a.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                    {
                        s_types[t.Name] = t;
                        s_types[t.FullName] = t;
                    }
                }
            }
            if (!s_types.TryGetValue(name, out Type type))
            {
                throw new UnityException("Unknown type " + name);
            }
            return type;
        }

        internal static Object LoadDocument(string path, string file)
        {
            JObject json = JObject.Parse(File.ReadAllText(file));
            if (json["components"] == null && json["type"] != null)
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(FindType((string)json["type"]), true);
                so.name = Path.GetFileName(path);
                Resources.Cache(path, so);
                Populate(so, (JObject)json["fields"], null);
                Messages.Send(so, "Awake");
                Messages.Send(so, "OnEnable");
                return so;
            }
            Document doc = new Document();
            GameObject root = CreateObject(json, null, "", doc, Path.GetFileName(path));
            Resources.Cache(path, root);
            foreach (KeyValuePair<string, GameObject> entry in doc.m_objects)
            {
                JObject node = Node(json, entry.Key);
                int i = 0;
                foreach (JObject comp in (node["components"] as JArray ?? new JArray()).Cast<JObject>())
                {
                    Type type = FindType((string)comp["type"]);
                    Component c = type == typeof(Transform) || type == typeof(RectTransform) ? entry.Value.transform
                        : doc.m_prefabCopies.Contains(entry.Value) ? entry.Value.GetComponent(type)
                        : entry.Value.m_components.Where(x => !(x is Transform)).ElementAt(i++);
                    Populate(c, comp["fields"] as JObject, doc);
                }
            }
            return root;
        }

        static JObject Node(JObject root, string path)
        {
            JObject node = root;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                node = node["children"].Cast<JObject>().First(c => (string)c["name"] == part);
            }
            return node;
        }

        static GameObject CreateObject(JObject json, Transform parent, string path, Document doc, string defaultName)
        {
            GameObject go;
            if (json["prefab"] != null)
            {
                // A copy of another prefab; its listed components override fields of that copy.
                go = Cloner.Copy(Resources.Load<GameObject>((string)json["prefab"]), out _);
                go.name = (string)json["name"] ?? go.name;
                doc.m_prefabCopies.Add(go);
            }
            else
            {
                go = new GameObject((string)json["name"] ?? defaultName, true);
            }
            go.SetActiveSilently((bool?)json["active"] ?? go.activeSelf);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (!doc.m_objects.ContainsKey(path))
            {
                doc.m_objects[path] = go;
            }
            if (json["prefab"] != null)
            {
                return go;
            }
            foreach (JObject comp in (json["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Type type = FindType((string)comp["type"]);
                if (type != typeof(Transform))
                {
                    go.AddComponent(type);
                }
            }
            foreach (JObject child in (json["children"] as JArray ?? new JArray()).Cast<JObject>())
            {
                string name = (string)child["name"];
                CreateObject(child, go.transform, path.Length == 0 ? name : path + "/" + name, doc, name);
            }
            return go;
        }

        static void Populate(object target, JObject fields, Document doc)
        {
            if (fields == null)
            {
                return;
            }
            Type type = target.GetType();
            foreach (JProperty p in fields.Properties())
            {
                FieldInfo f = SerializationRules.Fields(type).FirstOrDefault(x => x.Name == p.Name);
                if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, doc));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, doc));
                    continue;
                }
                Debug.LogWarning("No field " + p.Name + " on " + type.Name);
            }
        }

        internal static object ConvertJson(string json, Type type)
        {
            return Convert(JToken.Parse(json), type, null);
        }

        static object Convert(JToken token, Type type, Document doc)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return (string)token;
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return token.ToObject(type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                JToken[] items = token.ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Convert(items[i], element, doc), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in token)
                {
                    list.Add(Convert(item, type.GetGenericArguments()[0], doc));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(token, type, doc);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                UnityEventBase ev = (UnityEventBase)Activator.CreateInstance(type, true);
                foreach (JObject call in token.Cast<JObject>())
                {
                    JToken arg = call["arg"];
                    ev.m_PersistentCalls.Add(new PersistentCall
                    {
                        target = Reference(call["target"], typeof(Object), doc),
                        method = (string)call["method"],
                        objectArgument = arg is JObject ? Reference(arg, typeof(Object), doc) : null,
                        argument = arg == null || arg is JObject ? null : arg.ToString(Newtonsoft.Json.Formatting.None),
                    });
                }
                return ev;
            }
            MethodInfo fromString = type.GetMethod("op_Implicit", new[] { typeof(string) });
            if (token.Type == JTokenType.String && fromString != null)
            {
                return fromString.Invoke(null, new object[] { (string)token });
            }
            object value = SerializationRules.New(type);
            if (token is JArray values)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                for (int i = 0; i < values.Count; i++)
                {
                    fields[i].SetValue(value, Convert(values[i], fields[i].FieldType, doc));
                }
                return value;
            }
            Populate(value, (JObject)token, doc);
            return value;
        }

        static Object Reference(JToken token, Type type, Document doc)
        {
            if (token.Type == JTokenType.String)
            {
                return Placeholder(type, (string)token);
            }
            JObject json = (JObject)token;
            if (json["ref"] != null)
            {
                string path = ((string)json["ref"]).Trim('.', '/');
                if (doc == null || !doc.m_objects.TryGetValue(path, out GameObject go))
                {
                    throw new UnityException("No object at " + path);
                }
                return Pick(go, json["component"] != null ? FindType((string)json["component"]) : type);
            }
            if (json["asset"] != null)
            {
                Object asset = Resources.Load((string)json["asset"]);
                if (asset == null)
                {
                    throw new UnityException("No asset at " + json["asset"]);
                }
                return asset is GameObject prefab ? Pick(prefab, type) : asset;
            }
            // An inline instance of the field's type, or of the subclass "type" names.
            JObject fields = (JObject)json.DeepClone();
            string subclass = (string)fields["type"];
            fields.Remove("type");
            Object inline = (Object)Activator.CreateInstance(subclass != null ? FindType(subclass) : type, true);
            Populate(inline, fields, doc);
            return inline;
        }

        static Object Pick(GameObject go, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return go;
            }
            return go.GetComponent(type) ?? throw new UnityException("No " + type.Name + " on " + go.name);
        }
    }

    /// <summary>
    /// Unity's serialisation rules, shared by the loader and by Instantiate.
    /// </summary>
    internal static class SerializationRules
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && CanSerialize(f.FieldType)));
                }
                fields = s_fields[type] = list.ToArray();
            }
            return fields;
        }

        static bool CanSerialize(Type type)
        {
            if (type.IsArray)
            {
                return CanSerialize(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && CanSerialize(type.GetGenericArguments()[0]);
            }
            // Unity's own structs and classes (Vector3, Color, AnimationCurve…) serialise without the attribute.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || ((type.IsDefined(typeof(SerializableAttribute)) || type.Assembly == typeof(Object).Assembly) && !typeof(Delegate).IsAssignableFrom(type));
        }

        internal static object New(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    /// <summary>
    /// Instantiate: a deep copy of the serialised state; references inside the original point into the copy.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
                return copy;
            }
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            GameObject clone = Copy(source, out Dictionary<Object, Object> map);
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                t.SetPositionAndRotation(position.Value, rotation.Value);
            }
            MarkLive(clone);
            Lifecycle.ActiveChanged(clone, false);
            return map[original];
        }

        static void MarkLive(GameObject go)
        {
            go.m_isAsset = false;
            EngineLoop.Register(go);
            foreach (Transform child in go.transform.m_children)
            {
                MarkLive(child.gameObject);
            }
        }

        /// <summary>
        /// A copy that is not yet live (an asset's copy, as a prefab placed inside another document).
        /// </summary>
        internal static GameObject Copy(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            foreach (Component c in source.m_components)
            {
                if (c is RectTransform)
                {
                    map[c] = go.ReplaceTransform(new RectTransform());
                }
                else if (c is Transform)
                {
                    map[c] = go.transform;
                }
                else
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_gameObject = go;
                    go.m_components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.m_children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializationRules.Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Copy(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            object copy = SerializationRules.New(type);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
