// Stand-in for the Unity engine (UnityEngine): assets as JSON views (Resources, AssetBundle, WWW, TextAsset) and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Assets
    {
        private static Dictionary<string, Type> types;
        private static int assemblyCount;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Type ComponentType(string name)
        {
            Type t;
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (types != null && (types.TryGetValue(name, out t) || loaded.Length == assemblyCount)) return t;
            types = new Dictionary<string, Type>();
            assemblyCount = loaded.Length;
            List<Assembly> order = new List<Assembly>(loaded);
            order.Remove(typeof(Component).Assembly);
            order.Insert(0, typeof(Component).Assembly);
            foreach (Assembly a in order)
            {
                Type[] all;
                try { all = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type c in all)
                    if (c != null && typeof(Component).IsAssignableFrom(c))
                    {
                        if (!types.ContainsKey(c.FullName)) types[c.FullName] = c;
                        if (!types.ContainsKey(c.Name)) types[c.Name] = c;
                    }
            }
            types.TryGetValue(name, out t);
            return t;
        }

        // Builds a view ({"name", "active", "tag", "components", "children"}) outside the scene.
        internal static GameObject BuildView(JObject view, Transform parent)
        {
            GameObject g = new GameObject((string)view["name"] ?? "GameObject", false);
            g.activeFlag = view["active"] == null || (bool)view["active"];
            if (view["tag"] != null) g.tag = (string)view["tag"];
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            foreach (JToken entry in (view["components"] as JArray) ?? new JArray())
            {
                JObject fields = entry as JObject;
                string typeName = fields != null ? (string)fields["type"] : (string)entry;
                Type type = ComponentType(typeName ?? "");
                if (type == null) { Debug.LogError("View '" + g.name + "': no component type '" + typeName + "'"); continue; }
                Component c = g.AddComponent(type);
                if (c == null) continue;
                Renderer r = c as Renderer;
                if (r != null && r.mats.Length == 0) r.mats = new Material[] { new Material { name = "Default-Material" } };
                if (fields != null) SetFields(c, fields);
            }
            foreach (JToken child in (view["children"] as JArray) ?? new JArray()) BuildView((JObject)child, g.tr);
            return g;
        }

        private static void SetFields(object target, JObject fields)
        {
            foreach (JProperty p in fields.Properties())
            {
                if (p.Name == "type") continue;
                try
                {
                    MemberInfo member = null;
                    for (Type t = target.GetType(); t != null && member == null; t = t.BaseType)
                    {
                        member = t.GetField(p.Name, Fields);
                        PropertyInfo prop = member == null ? t.GetProperty(p.Name, Fields) : null;
                        if (prop != null && prop.CanWrite) member = prop;
                    }
                    if (member is FieldInfo) ((FieldInfo)member).SetValue(target, Convert(p.Value, ((FieldInfo)member).FieldType));
                    else if (member is PropertyInfo) ((PropertyInfo)member).SetValue(target, Convert(p.Value, ((PropertyInfo)member).PropertyType));
                    else Debug.LogError("View: " + target.GetType().Name + " has no field '" + p.Name + "'");
                }
                catch (Exception e) { Debug.LogError("View: cannot set " + target.GetType().Name + "." + p.Name + ": " + e.Message); }
            }
        }

        private static object Convert(JToken v, Type type)
        {
            if (v.Type == JTokenType.Null) return null;
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                float[] f = v.ToObject<float[]>();
                Vector3 vec = new Vector3(f.Length > 0 ? f[0] : 0, f.Length > 1 ? f[1] : 0, f.Length > 2 ? f[2] : 0);
                return type == typeof(Vector3) ? (object)vec : new Vector2(vec.x, vec.y);
            }
            if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v, true) : Enum.ToObject(type, (long)v);
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null && v is JArray)
            {
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, ((JArray)v).Count) : (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (JToken item in (JArray)v) { if (type.IsArray) list[i++] = Convert(item, element); else list.Add(Convert(item, element)); }
                return list;
            }
            return v.ToObject(type);
        }

        // An asset from its JSON: a view (prefab), a string or array (TextAsset) or {"art": kind} (blank placeholder).
        internal static Object Asset(string name, JToken token)
        {
            Object asset;
            JObject o = token as JObject;
            if (o != null && o["art"] != null) asset = Placeholder((string)o["art"]);
            else if (o != null) return BuildView(o, null);
            else asset = new TextAsset { text = token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None) };
            if (asset != null) asset.name = name;
            return asset;
        }

        internal static Object Placeholder(string kind)
        {
            switch (kind)
            {
                case "Material": return new Material();
                case "AudioClip": return new AudioClip();
                case "Texture": case "Texture2D": return new Texture2D(2, 2, TextureFormat.RGB24, false);
                default: return null;
            }
        }

        // Instantiate: a GameObject tree is deep-copied into the scene; other objects are copied shallowly.
        internal static Object Clone(Object original)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject source = comp != null ? comp.go : original as GameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                if (copy is Material) ((Material)copy).floats = new Dictionary<string, float>(((Material)original).floats);
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            root.name = source.name + "(Clone)";
            foreach (GameObject g in Engine.Subtree(root)) Engine.EnterScene(g);
            Engine.Refresh(root);
            return comp != null ? (Object)map[comp] : root;
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, false) { activeFlag = src.activeFlag, tag = src.tag };
            map[src] = g;
            map[src.tr] = g.tr;
            g.tr.localPosition = src.tr.localPosition;
            g.tr.localScale = src.tr.localScale;
            g.tr.localEulerAngles = src.tr.localEulerAngles;
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = g.AddComponent(c.GetType());
            foreach (Transform child in src.tr.children) CopyTree(child.go, g.tr, map);
            return g;
        }

        /// <summary>
        /// Unity's Instantiate copies only serialized fields. This stub copies every field declared
        /// below MonoBehaviour, Behaviour or Component, private ones too, except delegates. A
        /// reference to an object inside the copied tree is pointed at its copy, and lists and
        /// arrays get new containers.
        /// </summary>
        private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if (src is Behaviour) ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            object mapped;
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (v is Array)
            {
                Array a = (Array)((Array)v).Clone();
                if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(type, v);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            return v;
        }

        internal static JObject ParseObject(byte[] bytes)
        {
            try { return JObject.Parse(Encoding.UTF8.GetString(bytes)); }
            catch (Exception) { return null; }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, null); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// Reads Assets/Resources/&lt;path&gt;.json under EngineHost.ProjectPath and caches the
        /// result per path and requested type. When the file is missing or holds another kind of
        /// asset, a typed load for Material, AudioClip, Texture or Texture2D gets a blank
        /// placeholder named after the path, while any other type gets null, as does an untyped
        /// load of a missing file; Unity's Resources.Load gives null for any asset it cannot find.
        /// </summary>
        private static Object Load(string path, Type type)
        {
            Object asset;
            string key = path + "|" + type;
            if (loaded.TryGetValue(key, out asset) && asset) return asset;
            string file = Path.Combine(EngineHost.ProjectPath, "Assets", "Resources", path + ".json");
            asset = null;
            if (File.Exists(file)) asset = Assets.Asset(Path.GetFileName(path), JToken.Parse(File.ReadAllText(file)));
            if ((asset == null || (type != null && !type.IsInstanceOfType(asset))) && type != null)
            {
                asset = Assets.Placeholder(type == typeof(Texture) ? "Texture" : type.Name);
                if (asset != null) asset.name = path;
            }
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        /// <summary>
        /// Does nothing and returns nothing in this stub, unlike Unity, which returns an
        /// AsyncOperation and frees assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AssetBundle : Object
    {
        private readonly JObject content;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle(JObject content) { this.content = content; }

        internal static AssetBundle FromBytes(byte[] bytes)
        {
            JObject json = bytes == null ? null : Assets.ParseObject(bytes);
            return json == null ? null : new AssetBundle(json);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle = File.Exists(path) ? FromBytes(File.ReadAllBytes(path)) : null;
            if (bundle == null) Debug.LogError("Unable to open archive file: " + path);
            else bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            Object asset;
            if (loaded.TryGetValue(name.ToLowerInvariant(), out asset)) return asset;
            foreach (JProperty p in content.Properties())
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    return loaded[name.ToLowerInvariant()] = Assets.Asset(p.Name, p.Value);
            return null;
        }

        public Object mainAsset
        {
            get { foreach (JProperty p in content.Properties()) return LoadAsset(p.Name); return null; }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) Engine.DestroyNow(o);
            destroyed = true;
        }
    }

    /// <summary>The data is read at once; the download counts as done DownloadFrames frames later, with progress rising to 1; assetBundle is null until then.</summary>
    public class WWW
    {
        private const int DownloadFrames = 2;
        private static readonly HttpClient http = new HttpClient();
        private readonly int startFrame = Engine.frame;
        private AssetBundle bundle;

        /// <summary>
        /// The whole download or file read finishes inside this constructor and blocks the caller,
        /// unlike Unity, which downloads in the background. isDone turns true two frames later,
        /// however large the data.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    HttpResponseMessage response = http.GetAsync(url).GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                    else error = "Couldn't open file " + path;
                }
            }
            catch (Exception e) { error = e.Message; }
            if (bytes == null && error == null) error = "no data";
        }

        /// <summary>
        /// The version is ignored and nothing is cached here, unlike Unity, which keeps the
        /// downloaded bundle under that version and serves it from the cache next time.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        internal string url;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone { get { return Engine.frame - startFrame >= DownloadFrames; } }
        public float progress { get { return Math.Min(1f, (Engine.frame - startFrame) / (float)DownloadFrames); } }
        /// <summary>
        /// Every read gives a new blank 2x2 texture whatever was downloaded, unlike Unity, which
        /// decodes the image in the downloaded bytes.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(2, 2, TextureFormat.RGB24, false); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone) return null;
                if (bundle == null && bytes != null) { bundle = AssetBundle.FromBytes(bytes); if (bundle != null) bundle.name = Path.GetFileName(url); }
                return bundle;
            }
        }
    }
}
