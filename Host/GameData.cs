/*
 * Loads a JSON game-data file into engine objects and sets their fields by reflection. Load makes
 * three passes over "assets". The first creates and names every TextAsset, ScriptableObject and
 * prefab GameObject in m_Assets, with prefabs placed under an inactive, persistent "Prefabs" root.
 * The second sets fields and components from the JSON. The third has the SceneBuilder complete
 * unset fields, then sends Awake and OnEnable. Convert is the recursive core that turns one token
 * into a value of the target type. FindType's static cache is shared with SceneBuilder. The
 * builder field must be set before Load, because the third pass calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The data loader: reads Data/GameData.json (beside the program) as Unity would deserialize the
    /// project's assets. Each entry of "assets" becomes a ScriptableObject (CreateInstance of its
    /// "$type"), a TextAsset ("text") or a prefab (an inactive-parented GameObject template built from
    /// "components" and per-component field objects). Fields are set by reflection from JSON: numbers,
    /// strings, bools, enums by name, [Serializable] classes and structs as objects, lists/arrays,
    /// Vector/Color/Quaternion/Rect by their x/y/z/w or r/g/b/a, AnimationCurve {"keys":[...]};
    /// "@Name" is a reference to another asset, "blank:Name" a blank art
    /// placeholder, "/root/child" a GameObject (or one of its components) of the scene. A JSON object
    /// given for a component field creates a child GameObject named after the field holding that
    /// component (arrays: one child per element, named field0, field1, ...).
    /// </summary>
    public sealed class GameData
    {
        /// <summary>
        /// DeclaredOnly makes each GetField or GetMethod call look at one type only, so FindField
        /// and Message walk the base types themselves.
        /// </summary>
        private const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Caches name to Type lookups, including null results, so an unknown name is not
        /// rescanned. Because the field is static, the cache is shared by every instance.
        /// </summary>
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        private readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        /// <summary>
        /// Starts as an empty object so that scene is never null before Load runs.
        /// </summary>
        private JObject m_Scene = new JObject();
        private GameObject m_PrefabRoot;

        public JObject scene { get { return m_Scene; } }
        public GameObject prefabRoot { get { return m_PrefabRoot; } }

        /// <summary>The scene builder, for "/path" references and the filler of created components.</summary>
        public SceneBuilder builder;

        /// <summary>Loads the file: creates every asset first, then fills their fields (so references resolve in any order).</summary>
        public void Load(string path)
        {
            // The root is inactive, so every template parented under it is inactive in the
            // hierarchy. DontDestroyOnLoad keeps the root across scene loads.
            m_PrefabRoot = new GameObject("Prefabs");
            m_PrefabRoot.SetActive(false);
            Object.DontDestroyOnLoad(m_PrefabRoot);
            JObject root = JObject.Parse(File.ReadAllText(path));
            // A missing or non-object "scene" or "assets" entry becomes an empty object, so the
            // load proceeds instead of throwing.
            m_Scene = root["scene"] as JObject ?? new JObject();
            JObject assets = root["assets"] as JObject ?? new JObject();
            // Pass one only creates and names objects, so pass two can resolve "@Name" references
            // regardless of their order in the file.
            foreach (JProperty p in assets.Properties())
            {
                JObject o = (JObject)p.Value;
                string typeName = (string)o["$type"];
                if (typeName == "TextAsset")
                {
                    // TextAsset is built through its constructor that takes the text, whether that
                    // constructor is public or not. A missing "text" does not throw.
                    TextAsset ta = (TextAsset)Activator.CreateInstance(typeof(TextAsset), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { (string)o["text"] ?? "" }, null);
                    ta.name = p.Name;
                    m_Assets[p.Name] = ta;
                    continue;
                }
                if (typeName == "GameObject")
                {
                    // A prefab starts as a bare GameObject under the inactive root. Its components
                    // are added in pass two, after every asset exists.
                    GameObject go = new GameObject(p.Name);
                    go.transform.SetParent(m_PrefabRoot.transform, false);
                    m_Assets[p.Name] = go;
                    continue;
                }
                Type t = FindType(typeName);
                // An unknown or non-ScriptableObject type is reported and skipped. A later "@Name"
                // reference to that asset logs as missing and resolves to null.
                if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    Console.Error.WriteLine("Asset " + p.Name + ": unknown ScriptableObject type " + typeName);
                    continue;
                }
                // The object is created through Activator rather than the engine's factory. Its
                // Awake and OnEnable are invoked by reflection in pass three.
                Object so = (Object)Activator.CreateInstance(t, true);
                so.name = p.Name;
                m_Assets[p.Name] = so;
            }
            foreach (JProperty p in assets.Properties())
            {
                Object asset;
                // Entries that failed in pass one are skipped here, and so are TextAssets, which
                // have nothing more to set.
                if (!m_Assets.TryGetValue(p.Name, out asset) || asset is TextAsset)
                {
                    continue;
                }
                JObject o = (JObject)p.Value;
                GameObject go = asset as GameObject;
                if (go != null)
                {
                    // The names in "components" are added before any field values are applied, so
                    // a component can exist without a field object. ApplyComponents then skips
                    // this key.
                    foreach (JToken c in (o["components"] as JArray) ?? new JArray())
                    {
                        AddComponent(go, (string)c);
                    }
                    ApplyComponents(go, o);
                    continue;
                }
                // The owner is null, so a JSON object given for a component field of a data asset
                // becomes a new root GameObject. The exception is a field whose name contains
                // "prefab".
                Populate(asset, o, null);
            }
            // This pass runs only after every asset is populated, so Awake and OnEnable see
            // complete data. FillFields gets a null owner, so the filler creates no GameObjects
            // for assets.
            foreach (Object asset in m_Assets.Values)
            {
                if (asset is ScriptableObject)
                {
                    builder.FillFields(asset, null);
                    Message(asset, "Awake");
                    Message(asset, "OnEnable");
                }
            }
        }

        /// <summary>Applies { "ComponentType": { fields } } to a GameObject, adding missing components; "GameObject" sets tag, layer, active.</summary>
        public void ApplyComponents(GameObject go, JObject components)
        {
            // Components are added and filled in the JSON's property order.
            foreach (JProperty c in components.Properties())
            {
                if (c.Name == "$type" || c.Name == "components")
                {
                    continue;
                }
                if (c.Name == "GameObject")
                {
                    JObject g = (JObject)c.Value;
                    if (g["tag"] != null) go.tag = (string)g["tag"];
                    if (g["layer"] != null) go.layer = (int)g["layer"];
                    if (g["active"] != null) go.SetActive((bool)g["active"]);
                    continue;
                }
                // SceneBuilder.Add returns an existing component of that type, so reapplying
                // entries fills it in place instead of duplicating it. An unknown type yields null
                // and its fields are skipped.
                Component comp = AddComponent(go, c.Name);
                // A non-object value, such as true, only ensures that the component exists.
                if (comp != null && c.Value is JObject)
                {
                    Populate(comp, (JObject)c.Value, go);
                }
            }
        }

        /// <summary>
        /// Adding through SceneBuilder.Add also adds the companion components listed for that
        /// script.
        /// </summary>
        public Component AddComponent(GameObject go, string typeName)
        {
            Type t = FindType(typeName);
            if (t == null || !typeof(Component).IsAssignableFrom(t))
            {
                Console.Error.WriteLine("Unknown component type " + typeName + " on " + go.name);
                return null;
            }
            return SceneBuilder.Add(go, t);
        }

        public Object Asset(string name)
        {
            Object o;
            // An unknown name is logged and yields null rather than throwing.
            if (!m_Assets.TryGetValue(name, out o))
            {
                Console.Error.WriteLine("Missing asset @" + name);
            }
            return o;
        }

        /// <summary>The only asset of exactly this type, or null.</summary>
        public Object OnlyAssetOf(Type t)
        {
            // Only exact type matches count, not subclasses. Zero matches or several matches both
            // give null, so an ambiguous data field stays unset.
            Object[] found = m_Assets.Values.Where(a => a.GetType() == t).ToArray();
            return found.Length == 1 ? found[0] : null;
        }

        /// <summary>Sets target's fields (or settable properties) from the JSON object; owner is the GameObject that children go under.</summary>
        public void Populate(object target, JObject obj, GameObject owner)
        {
            // Fields are tried first, then public writable properties. A name that matches neither
            // is logged and skipped.
            foreach (JProperty p in obj.Properties())
            {
                if (p.Name == "$type")
                {
                    continue;
                }
                FieldInfo f = FindField(target.GetType(), p.Name);
                if (f != null)
                {
                    // The field's present value is passed in, so a nested serializable object or
                    // struct is filled in place rather than replaced.
                    f.SetValue(target, Convert(p.Value, f.FieldType, p.Name, owner, f.GetValue(target)));
                    continue;
                }
                PropertyInfo pi = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (pi != null && pi.CanWrite)
                {
                    // A property with no getter passes null as its present value, so any nested
                    // value is created fresh.
                    pi.SetValue(target, Convert(p.Value, pi.PropertyType, p.Name, owner, pi.CanRead ? pi.GetValue(target) : null));
                    continue;
                }
                Console.Error.WriteLine("No field " + p.Name + " on " + target.GetType().Name);
            }
        }

        public static FieldInfo FindField(Type type, string name)
        {
            // Walks from the runtime type up to object, so private fields declared in base classes
            // are found. When names repeat, the most-derived declaration wins.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, k_Fields);
                if (f != null && !f.IsStatic)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>The value of token as type; current is the field's present value (populated in place for objects).</summary>
        public object Convert(JToken tok, Type type, string name, GameObject owner, object current)
        {
            if (tok.Type == JTokenType.String)
            {
                string s = (string)tok;
                // For string fields, text beginning with "@" is kept as written. Cast turns a
                // GameObject asset into its component when the field wants a component. A type
                // mismatch gives null.
                if (s.StartsWith("@") && !(type == typeof(string)))
                {
                    return Cast(Asset(s.Substring(1)), type);
                }
                if (s.StartsWith("blank:") && typeof(Object).IsAssignableFrom(type))
                {
                    // The placeholder is named after the text that follows the six-character
                    // "blank:" prefix.
                    return SceneBuilder.Blank(type, s.Substring(6));
                }
                if (s.StartsWith("/") && (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)))
                {
                    GameObject go = Engine.Find(s.Substring(1));
                    if (go == null)
                    {
                        Console.Error.WriteLine("No scene object " + s);
                    }
                    return Cast(go, type);
                }
                if (type.IsEnum)
                {
                    // Enum names match regardless of case, and Enum.Parse throws on an unknown
                    // name.
                    return Enum.Parse(type, s, true);
                }
            }
            if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
            {
                // ToObject performs the numeric or boolean conversion; for example, 3 in a float
                // field becomes 3f.
                return tok.ToObject(type);
            }
            if (type == typeof(AnimationCurve))
            {
                return Curve((JArray)tok["keys"]);
            }
            // Lets an integer token set a type that has an implicit conversion from int. Because
            // the conversion must return the target type, the reverse operator is never picked.
            MethodInfo implicitOp = type.GetMethods(BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType == typeof(int));
            if (implicitOp != null && tok.Type == JTokenType.Integer)
            {
                return implicitOp.Invoke(null, new object[] { (int)tok });
            }
            // Only arrays and List<T> are handled as collections.
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                JArray arr = (JArray)tok;
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, arr.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < arr.Count; i++)
                {
                    // Elements get a null present value, so the collection is always rebuilt. Each
                    // element's name gets its index appended, giving field0, field1 and so on as
                    // child names.
                    object v = Convert(arr[i], element, name + i, owner, null);
                    if (type.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            // Any token that reaches this point must be a JSON object; this cast throws otherwise.
            JObject obj = (JObject)tok;
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                // A field name containing "prefab", in any case, puts the child under the inactive
                // prefab root, which makes it a template rather than a live object.
                bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                // Child reuses an existing child with the same name, so applying the same JSON
                // again fills the same object.
                GameObject child = SceneBuilder.Child(prefab ? m_PrefabRoot : owner, name);
                if (type == typeof(GameObject))
                {
                    // For a GameObject field, the object's keys are component type names, as in a
                    // prefab entry.
                    ApplyComponents(child, obj);
                    return child;
                }
                Component comp = SceneBuilder.Add(child, type);
                Populate(comp, obj, child);
                return comp;
            }
            // An existing value is filled in place. Otherwise a new instance is created, even for
            // types without a parameterless constructor.
            object target = current ?? NewInstance(type);
            Populate(target, obj, owner);
            return target;
        }

        private static object Cast(Object o, Type type)
        {
            GameObject go = o as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return type.IsInstanceOfType(o) ? o : null;
        }

        /// <summary>A curve through the keys; each key's tangents are the slope between its neighbouring keys.</summary>
        private static AnimationCurve Curve(JArray keys)
        {
            // Builds the keys by writing the curve's private key list directly. For keys (0,0),
            // (1,2) and (3,2), key 0 uses itself and key 1 for slope 2. Key 1 uses keys 0 and 2
            // for (2-0)/(3-0) ≈ 0.67. Key 2 gets slope 0.
            AnimationCurve curve = new AnimationCurve();
            FieldInfo listField = typeof(AnimationCurve).GetField("m_Keys", BindingFlags.Instance | BindingFlags.NonPublic);
            IList list = (IList)listField.GetValue(curve);
            Type keyType = typeof(AnimationCurve).GetNestedType("Key", BindingFlags.NonPublic);
            float[] t = keys.Select(k => (float)k["time"]).ToArray();
            float[] v = keys.Select(k => (float)k["value"]).ToArray();
            for (int i = 0; i < t.Length; i++)
            {
                int a = Math.Max(i - 1, 0), b = Math.Min(i + 1, t.Length - 1);
                // When both neighbours share a time, for example with a single key, the slope
                // would divide by zero, so it is set to 0 instead.
                float slope = t[b] != t[a] ? (v[b] - v[a]) / (t[b] - t[a]) : 0f;
                list.Add(Activator.CreateInstance(keyType, t[i], v[i], slope, slope));
            }
            return curve;
        }

        /// <summary>
        /// Value types and types with any parameterless constructor are built normally. Other types
        /// are created without running a constructor, so their field initializers do not run
        /// either.
        /// </summary>
        public static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void Message(object target, string name)
        {
            // Invokes the first parameterless method of that name found walking up from the
            // runtime type, stopping before ScriptableObject. Only that one method runs, and
            // private methods are included.
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, k_Fields, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(target, null);
                    return;
                }
            }
        }

        /// <summary>A type of the game or the engine by full name ("Data.EnemyData", nested with '+' or '.') or simple name.</summary>
        public static Type FindType(string name)
        {
            Type found;
            if (name == null)
            {
                return null;
            }
            if (s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            // Only the assembly that holds the game's scripts and the engine's assembly are
            // searched.
            Assembly[] assemblies = { typeof(DataContainer).Assembly, typeof(Object).Assembly };
            Type[] all = assemblies.SelectMany(a => a.GetTypes()).ToArray();
            // Nested types match with either '+' or '.' as the separator.
            found = all.FirstOrDefault(t => t.FullName == name || t.FullName.Replace('+', '.') == name);
            if (found == null)
            {
                // A simple-name match prefers engine Object subclasses, then any type. When
                // several types match, the first in assembly order wins.
                Type[] named = all.Where(t => t.Name == name && typeof(Object).IsAssignableFrom(t)).ToArray();
                if (named.Length == 0)
                {
                    named = all.Where(t => t.Name == name).ToArray();
                }
                found = named.FirstOrDefault();
            }
            // Null results are cached as well.
            s_Types[name] = found;
            return found;
        }
    }
}
