// Stand-in for Unity Addressables: the loader behind Addressables (internal only).
//
// ADDRESSES. An address is "Assets/<path>" and names the file <Assets root>/<path> (StandIn.AssetsRoot:
// DRADAVIO_ASSETS, else the folder Assets beside the binaries). "Assets/SpriteAtlases/a.spriteatlas[s]"
// names sprite s of atlas a. Loaded assets are cached for the run (StandIn.AssetsRoot.ClearCache()).
//
// WHAT AN ADDRESS LOADS AS (by extension), and whether it exists:
//   .csv .bytes .json .txt ... -> TextAsset: the file's bytes and text.            File must exist.
//   .asset                     -> ScriptableObject: a new instance (field defaults), then the file's JSON
//                                 applied (keys = field names; the class asked for, else the class named
//                                 like the file).
//                                                                                    File must exist.
//   .prefab .tmx               -> GameObject: a blank prefab (see below).           File must exist.
//   .png .spriteatlas .wav .mp3 .ogg .mat .anim .controller .overrideController
//                              -> blank Sprite/Texture2D, SpriteAtlas, AudioClip, Material, AnimationClip,
//                                 RuntimeAnimatorController/AnimatorOverrideController named after the file.
//                                 Always exist (missing art is a blank). A .controller/.overrideController
//                                 file holding JSON gives the controller its states (ANIMATOR SPEC below).
//
// BLANK PREFAB. A GameObject asset (never awake, not in the scene) named after the file, holding the
// project's component whose class name equals the file name (e.g. UIStartGame.prefab -> Dradavio.UIStartGame)
// when there is one. Each of that component's serialized fields (public, or [SerializeField] private, base
// classes included) of a UnityEngine.Object type gets a blank object on a child GameObject named after the
// field: GameObject -> the child; Transform/RectTransform -> the child's; a Component type -> that component
// added to the child (a project component's own fields are filled the same way); ScriptableObject -> a new
// instance; Sprite, AudioClip, Material... -> a blank. Arrays and lists start empty, strings "", plain
// [Serializable] classes new. A root whose component is UI or points at UI elements (UnityEngine.UI types,
// RectTransform) has a RectTransform. Then the file's JSON, when it holds JSON, is applied as a NODE SPEC to the root.
// Instantiate (Object.Instantiate or Addressables.InstantiateAsync) makes the awake scene copies.
//
// NODE SPEC (JSON object; every key optional):
//   "components": ["Button", "Dradavio.Foo"]   components added to this node's GameObject (class names looked up
//                                              across loaded assemblies); the first one becomes the node's
//                                              component when the node has none
//   "children":   { "Rotation": { NODE SPEC } } child GameObjects (made when missing), each with its node spec
//   "layer":      "ActorPlayer"                this node's GameObject layer, by name (LayerMask's table)
//   "parent":     "BtnsTrans"                  moves this node's GameObject under its sibling of that name (last child)
//   "arrays":     { "Units": 3 }               length of an array/list field of the node's component
//                                              (UnityEngine.Object elements: blank children "Units0".."Units2")
//   "fields":     { "Speed": 2.5,              plain values: numbers, strings, booleans, enum names,
//                   "Pos": {"x": 1, "y": 2},   structs/classes as objects, arrays/lists as JSON arrays;
//                   "Icon": "Assets/Sprites/a.png",  a string for a UnityEngine.Object field loads that address
//                   "Ani": { NODE SPEC } }     an object for a UnityEngine.Object field: a node spec applied to
//                                              the object that field holds (its GameObject / component)
//   "animator":   { ANIMATOR SPEC }            the Animator on this node's GameObject (added when missing) gets
//                                              a controller with these states
// The root node's component is the one named like the file.
//
// ANIMATOR SPEC (for an Animator, or the JSON of a .controller/.overrideController file):
//   { "states": [ { "name": "StartLogo", "length": 1.0, "next": "Idle", "behaviours": ["SomeBehaviour"] },
//                 { "name": "Idle", "length": 0.5, "loop": true, "triggers": { "Die": "Death" } },
//                 { "name": "Death", "length": 0.3, "next": null } ],
//     "behaviours": ["AnimatorStateBehaviour"],
//     "base": "Assets/AnimationControllers/x.controller" }
//   name (required); length = seconds one play takes (default 1); next = state entered when it ends (null/absent:
//   none); loop = plays on forever; the state's clip bears its name; triggers = trigger -> state from this state;
//   behaviours = StateMachineBehaviour class names (looked up across loaded assemblies): on the state, or at the
//   top on the whole state machine; base = (override controllers) the controller whose states are played when
//   this one lists none.
//   The first state is the default state.
//
// Example UIStartAni.prefab:
//   { "fields": { "Ani": { "animator": { "states": [ { "name": "StartLogo", "length": 1.0, "next": null } ],
//                                         "behaviours": ["AnimatorStateBehaviour"] } } },
//     "arrays": { "Units": 3 } }
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.U2D;

namespace UnityEngine.AddressableAssets
{
    internal static class AddressableLoader
    {
        private const string Prefix = "Assets/";
        private const string PreloadLabel = "Preload";
        private const int MaxFillDepth = 3;

        private static readonly string[] s_BlankArtExtensions = { ".png", ".spriteatlas", ".wav", ".mp3", ".ogg", ".mat", ".anim", ".controller", ".overrideController" };

        private static readonly Dictionary<string, object> s_Cache = new Dictionary<string, object>();
        private static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

        private static readonly JsonDocumentOptions s_JsonOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        internal static string Normalize(object key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            IResourceLocation location = key as IResourceLocation;
            string s = location != null ? location.InternalId : key.ToString();
            return s.Replace('\\', '/').Trim();
        }

        // ---- addresses and files ----

        private static void Split(string address, out string main, out string sub)
        {
            sub = null;
            main = address;
            if (address.EndsWith("]", StringComparison.Ordinal))
            {
                int open = address.LastIndexOf('[');
                if (open > 0)
                {
                    main = address.Substring(0, open);
                    sub = address.Substring(open + 1, address.Length - open - 2);
                }
            }
        }

        private static string Extension(string main)
        {
            int slash = main.LastIndexOf('/');
            int dot = main.LastIndexOf('.');
            return dot > slash ? main.Substring(dot) : string.Empty;
        }

        private static bool HasExtension(string main, string[] extensions)
        {
            string ext = Extension(main);
            foreach (string e in extensions)
            {
                if (string.Equals(ext, e, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsBlankArt(string main)
        {
            return HasExtension(main, s_BlankArtExtensions);
        }

        private static string AssetName(string main)
        {
            int slash = main.LastIndexOf('/');
            string file = main.Substring(slash + 1);
            int dot = file.LastIndexOf('.');
            return dot > 0 ? file.Substring(0, dot) : file;
        }

        /// <summary>The file an address names, or null; a name differing only in case is accepted too.</summary>
        internal static string FindFile(string main)
        {
            if (!main.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return null;
            }
            string root = StandIn.AssetsRoot.Path;
            string relative = main.Substring(Prefix.Length);
            string exact = Path.Combine(root, relative);
            if (File.Exists(exact))
            {
                return exact;
            }
            if (!Directory.Exists(root))
            {
                return null;
            }
            string current = root;
            string[] parts = relative.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                string next = null;
                bool last = i == parts.Length - 1;
                IEnumerable<string> entries = last ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        next = entry;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        // ---- types ----

        /// <summary>The type an address gives by default, and the family a caller may ask for instead.</summary>
        private static void Kind(string main, string sub, out Type natural, out Type family)
        {
            string ext = Extension(main).ToLowerInvariant();
            if (sub != null)
            {
                natural = family = ext == ".spriteatlas" ? typeof(Sprite) : null;
                return;
            }
            switch (ext)
            {
                case ".prefab":
                case ".tmx":
                    natural = family = typeof(GameObject);
                    return;
                case ".asset":
                    natural = null;
                    family = typeof(ScriptableObject);
                    return;
                case ".png":
                    natural = typeof(Sprite);
                    family = typeof(Texture);
                    return;
                case ".spriteatlas":
                    natural = family = typeof(SpriteAtlas);
                    return;
                case ".wav":
                case ".mp3":
                case ".ogg":
                    natural = family = typeof(AudioClip);
                    return;
                case ".mat":
                    natural = family = typeof(Material);
                    return;
                case ".anim":
                    natural = family = typeof(AnimationClip);
                    return;
                case ".controller":
                    natural = family = typeof(RuntimeAnimatorController);
                    return;
                case ".overridecontroller":
                    natural = typeof(AnimatorOverrideController);
                    family = typeof(RuntimeAnimatorController);
                    return;
                default:
                    natural = family = typeof(TextAsset);
                    return;
            }
        }

        private static bool AnyType(Type requested)
        {
            return requested == null || requested == typeof(Object) || requested == typeof(object);
        }

        /// <summary>The concrete type to make for a request, or null when the address can't give that type.</summary>
        private static Type LoadType(string main, string sub, Type requested)
        {
            Type natural, family;
            Kind(main, sub, out natural, out family);
            if (family == null)
            {
                return null;
            }
            if (family == typeof(ScriptableObject))
            {
                if (!AnyType(requested) && typeof(ScriptableObject).IsAssignableFrom(requested) && !requested.IsAbstract)
                {
                    return requested;
                }
                if (!AnyType(requested) && !typeof(ScriptableObject).IsAssignableFrom(requested))
                {
                    return null;
                }
                Type named = FindType(AssetName(main), typeof(ScriptableObject), true);
                return named != null && (AnyType(requested) || requested.IsAssignableFrom(named)) ? named : null;
            }
            if (family == typeof(GameObject) && requested != null && typeof(Component).IsAssignableFrom(requested))
            {
                return requested;
            }
            if (AnyType(requested) || requested.IsAssignableFrom(natural))
            {
                return natural;
            }
            if (family.IsAssignableFrom(requested) && !requested.IsAbstract)
            {
                return requested;
            }
            return null;
        }

        /// <summary>Whether a load of the address as requested can succeed (the location exists).</summary>
        private static bool CanLoad(string address, Type requested)
        {
            string main, sub;
            Split(address, out main, out sub);
            if (!main.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return false;
            }
            Type natural, family;
            Kind(main, sub, out natural, out family);
            if (family == null)
            {
                return false;
            }
            bool typeOk;
            if (family == typeof(ScriptableObject))
            {
                typeOk = AnyType(requested) || typeof(ScriptableObject).IsAssignableFrom(requested);
            }
            else if (family == typeof(GameObject))
            {
                typeOk = AnyType(requested) || requested == typeof(GameObject) || typeof(Component).IsAssignableFrom(requested);
            }
            else
            {
                typeOk = AnyType(requested) || requested.IsAssignableFrom(natural) || (family.IsAssignableFrom(requested) && !requested.IsAbstract);
            }
            if (!typeOk)
            {
                return false;
            }
            return IsBlankArt(main) || FindFile(main) != null;
        }

        /// <summary>Finds a class by full or short name across loaded assemblies; project classes win over stand-in ones.</summary>
        internal static Type FindType(string name, Type baseType, bool ignoreCase = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string cacheKey = baseType.FullName + "|" + (ignoreCase ? "i|" : "c|") + name;
            Type cached;
            if (s_TypeCache.TryGetValue(cacheKey, out cached))
            {
                return cached;
            }
            StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            Assembly stubs = typeof(Object).Assembly;
            Type best = null;
            int bestScore = -1;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !baseType.IsAssignableFrom(t))
                    {
                        continue;
                    }
                    int score;
                    if (string.Equals(t.FullName, name, cmp))
                    {
                        score = 2;
                    }
                    else if (string.Equals(t.Name, name, cmp))
                    {
                        score = 1;
                    }
                    else
                    {
                        continue;
                    }
                    if (assembly != stubs)
                    {
                        score += 2;
                    }
                    if (score > bestScore)
                    {
                        best = t;
                        bestScore = score;
                    }
                }
            }
            if (best != null)
            {
                s_TypeCache[cacheKey] = best;
            }
            return best;
        }

        // ---- locations ----

        internal static IList<IResourceLocation> Locations(string address, Type type)
        {
            var result = new List<IResourceLocation>();
            if (address == PreloadLabel)
            {
                // In this stub the Preload label comes from a preload.txt list in the assets root,
                // and any other key is taken as a file address. Unity Addressables looks both
                // labels and addresses up in its content catalog.
                string list = Path.Combine(StandIn.AssetsRoot.Path, "preload.txt");
                if (File.Exists(list))
                {
                    foreach (string line in File.ReadAllLines(list))
                    {
                        string a = line.Trim().Replace('\\', '/');
                        if (a.Length == 0 || a.StartsWith("#", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        if (CanLoad(a, type))
                        {
                            result.Add(new StandInResourceLocation(a, ResourceTypeOf(a, type)));
                        }
                    }
                }
                return result;
            }
            if (CanLoad(address, type))
            {
                result.Add(new StandInResourceLocation(address, ResourceTypeOf(address, type)));
            }
            return result;
        }

        private static Type ResourceTypeOf(string address, Type requested)
        {
            string main, sub;
            Split(address, out main, out sub);
            Type natural, family;
            Kind(main, sub, out natural, out family);
            return AnyType(requested) ? (natural ?? family) : requested;
        }

        // ---- loading ----

        /// <summary>Loads an address as the requested type; null (with an error logged) when there is no such asset.</summary>
        internal static object LoadAsset(string address, Type requested)
        {
            string cacheKey = address + "|" + (requested == null ? string.Empty : requested.FullName);
            object cached;
            if (s_Cache.TryGetValue(cacheKey, out cached))
            {
                Object o = cached as Object;
                if ((object)o == null || o != null)
                {
                    return cached;
                }
                s_Cache.Remove(cacheKey);
            }
            if (!CanLoad(address, requested))
            {
                // A key with no location gives null and this logged error in this stub. In Unity
                // Addressables the load operation fails instead, with an InvalidKeyException as
                // its OperationException.
                Debug.LogError("InvalidKeyException: No Location found for Key=" + address + ", Type=" + (requested == null ? "null" : requested.FullName));
                return null;
            }
            string main, sub;
            Split(address, out main, out sub);
            string file = FindFile(main);
            Type type = LoadType(main, sub, requested);
            if (type == null)
            {
                Debug.LogError("Addressables: can't load " + address + " as " + (requested == null ? "null" : requested.FullName));
                return null;
            }
            object result = Build(address, main, sub, file, type);
            if (result != null)
            {
                s_Cache[cacheKey] = result;
            }
            return result;
        }

        private static object Build(string address, string main, string sub, string file, Type type)
        {
            string name = AssetName(main);
            if (sub != null)
            {
                SpriteAtlas atlas = LoadAsset(main, typeof(SpriteAtlas)) as SpriteAtlas;
                return atlas != null ? atlas.GetSprite(sub) : null;
            }
            if (type == typeof(TextAsset))
            {
                return MakeTextAsset(name, File.ReadAllBytes(file));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                FillPlainFields(so, 0);
                JsonElement? json = ReadJson(file, true);
                if (json != null && json.Value.ValueKind == JsonValueKind.Object)
                {
                    ApplyFields(so, json.Value, null);
                }
                return so;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = address == main && type == typeof(GameObject) ? BuildPrefab(main, file) : LoadAsset(main, typeof(GameObject)) as GameObject;
                if (prefab == null || type == typeof(GameObject))
                {
                    return prefab;
                }
                return prefab.GetComponent(type);
            }
            Object blank = MakeBlank(type, name);
            RuntimeAnimatorController controller = blank as RuntimeAnimatorController;
            if (controller != null && file != null)
            {
                JsonElement? json = ReadJson(file, false);
                if (json != null && json.Value.ValueKind == JsonValueKind.Object)
                {
                    JsonElement inner;
                    ApplyController(controller, json.Value.TryGetProperty("animator", out inner) ? inner : json.Value);
                }
            }
            return blank;
        }

        private static JsonElement? ReadJson(string file, bool warn)
        {
            if (file == null)
            {
                return null;
            }
            try
            {
                string text = File.ReadAllText(file).Trim();
                if (text.Length == 0 || (text[0] != '{' && text[0] != '['))
                {
                    return null;
                }
                using (JsonDocument doc = JsonDocument.Parse(text, s_JsonOptions))
                {
                    return doc.RootElement.Clone();
                }
            }
            catch (Exception e)
            {
                if (warn)
                {
                    Debug.LogWarning("Addressables: " + file + " is not valid JSON, ignored: " + e.Message);
                }
                return null;
            }
        }

        // ---- blank objects ----

        private static TextAsset MakeTextAsset(string name, byte[] bytes)
        {
            TextAsset asset = new TextAsset(bytes);
            asset.name = name;
            return asset;
        }

        /// <summary>A new blank engine object of type, or null when the type can't be made.</summary>
        private static Object MakeBlank(Type type, string name)
        {
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                return null;
            }
            Object obj;
            try
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    obj = ScriptableObject.CreateInstance(type);
                }
                else if (type == typeof(Texture2D))
                {
                    // A texture is always a blank 100x100 Texture2D in this stub, whatever the
                    // image file holds. Unity loads the imported image at its real size, with its
                    // pixels.
                    obj = new Texture2D(100, 100);
                }
                else
                {
                    obj = (Object)Activator.CreateInstance(type, true);
                }
            }
            catch (Exception)
            {
                return null;
            }
            obj.name = name;
            return obj;
        }

        // ---- prefabs ----

        private static GameObject BuildPrefab(string main, string file)
        {
            string name = AssetName(main);
            GameObject root = NewAssetObject(name, null);
            Type componentType = FindType(name, typeof(Component));
            Component component = null;
            if (componentType != null && componentType != typeof(Transform))
            {
                if ((main.StartsWith(Prefix + "Prefabs/UI/", StringComparison.OrdinalIgnoreCase) || NeedsRectTransform(componentType)) && root.GetComponent<RectTransform>() == null)
                {
                    root.AddComponent<RectTransform>();
                }
                component = root.GetComponent(componentType) ?? root.AddComponent(componentType);
                FillComponent(component, root, 0);
            }
            JsonElement? spec = ReadJson(file, true);
            if (spec != null && spec.Value.ValueKind == JsonValueKind.Object)
            {
                ApplyNode(root, component, spec.Value);
            }
            return root;
        }

        /// <summary>A UI component (or one that points at UI elements) sits on a RectTransform, as UI prefabs do.</summary>
        private static bool NeedsRectTransform(Type componentType)
        {
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(componentType))
            {
                return true;
            }
            foreach (FieldInfo f in SerializedFields(componentType))
            {
                Type t = ElementType(f.FieldType) ?? f.FieldType;
                if (typeof(RectTransform).IsAssignableFrom(t) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) || t.Namespace == "UnityEngine.UI")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A GameObject that is an asset (never awake, not in the scene), under parent when given.</summary>
        private static GameObject NewAssetObject(string name, GameObject parent)
        {
            GameObject go = new GameObject(name, true);
            if ((object)parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        private static GameObject FindChild(GameObject parent, string name)
        {
            Transform t = parent.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.name == name)
                {
                    return child.gameObject;
                }
            }
            return null;
        }

        private static bool IsProjectType(Type t)
        {
            return t.Assembly != typeof(Object).Assembly;
        }

        /// <summary>Unity's serialized fields of a project class: public or [SerializeField], not static/readonly/[NonSerialized].</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && IsProjectType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    yield return f;
                }
            }
        }

        private static bool IsListType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            return IsListType(t) ? t.GetGenericArguments()[0] : null;
        }

        private static bool IsPlainSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !t.IsGenericTypeDefinition && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>Fills a component's serialized fields with blanks, as a blank prefab holds them.</summary>
        internal static void FillComponent(Component component, GameObject owner, int depth)
        {
            if (!IsProjectType(component.GetType()))
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(component.GetType()))
            {
                Type ft = f.FieldType;
                object current = f.GetValue(component);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    Object o = current as Object;
                    if ((object)o == null)
                    {
                        f.SetValue(component, MakeFieldObject(ft, f.Name, owner, depth));
                    }
                }
                else
                {
                    FillPlainField(component, f, current, depth);
                }
            }
        }

        /// <summary>What a blank prefab holds in an Object-typed field: something on a child named after the field.</summary>
        private static Object MakeFieldObject(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(GameObject))
            {
                return NewAssetObject(name, owner);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || depth >= MaxFillDepth)
                {
                    return null;
                }
                GameObject child = NewAssetObject(name, owner);
                if (type == typeof(Transform))
                {
                    return child.transform;
                }
                Component c = child.GetComponent(type) ?? child.AddComponent(type);
                FillComponent(c, child, depth + 1);
                return c;
            }
            Object blank = MakeBlank(type, name);
            if (blank is ScriptableObject)
            {
                FillPlainFields(blank, depth + 1);
            }
            return blank;
        }

        /// <summary>Non-Object serialized values as Unity deserializes them: "" strings, empty arrays/lists, new [Serializable] classes.</summary>
        private static void FillPlainField(object target, FieldInfo f, object current, int depth)
        {
            if (current != null)
            {
                return;
            }
            Type ft = f.FieldType;
            if (ft == typeof(string))
            {
                f.SetValue(target, string.Empty);
            }
            else if (ft.IsArray && ft.GetArrayRank() == 1)
            {
                f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
            }
            else if (IsListType(ft))
            {
                f.SetValue(target, Activator.CreateInstance(ft));
            }
            else if (depth < MaxFillDepth && IsPlainSerializableClass(ft))
            {
                object inst = Activator.CreateInstance(ft, true);
                FillPlainFields(inst, depth + 1);
                f.SetValue(target, inst);
            }
        }

        private static void FillPlainFields(object target, int depth)
        {
            if (target == null || !IsProjectType(target.GetType()))
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    FillPlainField(target, f, f.GetValue(target), depth);
                }
            }
        }

        // ---- node specs ----

        private static void ApplyNode(GameObject go, object main, JsonElement spec)
        {
            JsonElement value;
            if (spec.TryGetProperty("layer", out value) && value.ValueKind == JsonValueKind.String)
            {
                go.layer = LayerMask.NameToLayer(value.GetString());
            }
            if (spec.TryGetProperty("parent", out value) && value.ValueKind == JsonValueKind.String && (object)go.transform.parent != null)
            {
                GameObject parent = FindChild(go.transform.parent.gameObject, value.GetString());
                if ((object)parent != null)
                {
                    go.transform.SetParent(parent.transform, false);
                }
            }
            if (spec.TryGetProperty("components", out value) && value.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement e in value.EnumerateArray())
                {
                    string typeName = e.ValueKind == JsonValueKind.String ? e.GetString() : null;
                    Type t = FindType(typeName, typeof(Component));
                    if (t == null)
                    {
                        Debug.LogWarning("Addressables: no component class named " + typeName + " (" + go.name + ")");
                        continue;
                    }
                    Component c = go.GetComponent(t);
                    if ((object)c == null)
                    {
                        c = go.AddComponent(t);
                        FillComponent(c, go, 1);
                    }
                    if (main == null)
                    {
                        main = c;
                    }
                }
            }
            if (spec.TryGetProperty("children", out value) && value.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in value.EnumerateObject())
                {
                    GameObject child = FindChild(go, p.Name) ?? NewAssetObject(p.Name, go);
                    if (p.Value.ValueKind == JsonValueKind.Object)
                    {
                        ApplyNode(child, null, p.Value);
                    }
                }
            }
            if (spec.TryGetProperty("arrays", out value) && value.ValueKind == JsonValueKind.Object)
            {
                if (main == null)
                {
                    Debug.LogWarning("Addressables: \"arrays\" given for " + go.name + ", which has no component to hold them");
                }
                else
                {
                    foreach (JsonProperty p in value.EnumerateObject())
                    {
                        FieldInfo f = FindField(main.GetType(), p.Name);
                        if (f == null || ElementType(f.FieldType) == null || p.Value.ValueKind != JsonValueKind.Number)
                        {
                            Debug.LogWarning("Addressables: no array/list field " + p.Name + " on " + main.GetType().Name);
                            continue;
                        }
                        f.SetValue(main, MakeSequence(f.FieldType, f.Name, p.Value.GetInt32(), go));
                    }
                }
            }
            if (spec.TryGetProperty("fields", out value) && value.ValueKind == JsonValueKind.Object)
            {
                if (main == null)
                {
                    Debug.LogWarning("Addressables: \"fields\" given for " + go.name + ", which has no component to hold them");
                }
                else
                {
                    ApplyFields(main, value, go);
                }
            }
            if (spec.TryGetProperty("animator", out value) && value.ValueKind == JsonValueKind.Object)
            {
                Animator animator = go.GetComponent<Animator>();
                if ((object)animator == null)
                {
                    animator = go.AddComponent<Animator>();
                }
                ApplyAnimator(animator, value);
            }
        }

        /// <summary>An array or list of length n; Object elements are blanks on children named field0, field1...</summary>
        private static object MakeSequence(Type sequenceType, string fieldName, int n, GameObject owner)
        {
            Type elem = ElementType(sequenceType);
            n = Math.Max(0, n);
            IList items = Array.CreateInstance(elem, n);
            for (int i = 0; i < n; i++)
            {
                object item = null;
                if (typeof(Object).IsAssignableFrom(elem))
                {
                    item = owner != null ? MakeFieldObject(elem, fieldName + i, owner, 1) : null;
                }
                else if (elem == typeof(string))
                {
                    item = string.Empty;
                }
                else if (elem.IsValueType)
                {
                    item = Activator.CreateInstance(elem);
                }
                else if (IsPlainSerializableClass(elem))
                {
                    item = Activator.CreateInstance(elem, true);
                    FillPlainFields(item, 1);
                }
                items[i] = item;
            }
            if (sequenceType.IsArray)
            {
                return items;
            }
            IList list = (IList)Activator.CreateInstance(sequenceType);
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        if (string.Equals(f.Name, name, cmp) || string.Equals(f.Name, "<" + name + ">k__BackingField", cmp))
                        {
                            return f;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>Sets the fields a JSON object names on target (see NODE SPEC "fields").</summary>
        private static void ApplyFields(object target, JsonElement fields, GameObject owner)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = FindField(target.GetType(), p.Name);
                if (f == null)
                {
                    Debug.LogWarning("Addressables: no field " + p.Name + " on " + target.GetType().Name);
                    continue;
                }
                Type ft = f.FieldType;
                try
                {
                    if (typeof(Object).IsAssignableFrom(ft) && p.Value.ValueKind == JsonValueKind.Object)
                    {
                        Object current = f.GetValue(target) as Object;
                        if ((object)current == null && owner != null)
                        {
                            current = MakeFieldObject(ft, f.Name, owner, 1);
                            f.SetValue(target, current);
                        }
                        if ((object)current != null)
                        {
                            ApplyNodeTo(current, p.Value);
                        }
                    }
                    else if (ElementType(ft) != null && p.Value.ValueKind == JsonValueKind.Number)
                    {
                        f.SetValue(target, MakeSequence(ft, f.Name, p.Value.GetInt32(), owner));
                    }
                    else
                    {
                        f.SetValue(target, Convert(p.Value, ft, f.GetValue(target)));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Addressables: can't set " + target.GetType().Name + "." + p.Name + ": " + e.Message);
                }
            }
        }

        /// <summary>A node spec for an object a field holds: its GameObject (and component), or a controller's states.</summary>
        private static void ApplyNodeTo(Object obj, JsonElement spec)
        {
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                ApplyNode(go, null, spec);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                ApplyNode(c.gameObject, c is Transform ? null : c, spec);
                return;
            }
            RuntimeAnimatorController controller = obj as RuntimeAnimatorController;
            if ((object)controller != null)
            {
                JsonElement inner;
                ApplyController(controller, spec.TryGetProperty("animator", out inner) ? inner : spec);
                return;
            }
            JsonElement fields;
            ApplyFields(obj, spec.TryGetProperty("fields", out fields) ? fields : spec, null);
        }

        /// <summary>Turns a JSON value into a value of type t (existing: the field's current value).</summary>
        private static object Convert(JsonElement v, Type t, object existing)
        {
            if (v.ValueKind == JsonValueKind.Null || v.ValueKind == JsonValueKind.Undefined)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            Type underlying = Nullable.GetUnderlyingType(t);
            if (underlying != null)
            {
                return Convert(v, underlying, null);
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False)
                {
                    return v.GetBoolean();
                }
                if (v.ValueKind == JsonValueKind.Number)
                {
                    return v.GetDouble() != 0;
                }
                return bool.Parse(v.GetString());
            }
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(t, v.GetString(), true);
                }
                return Enum.ToObject(t, v.GetInt64());
            }
            if (t == typeof(char))
            {
                string s = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                return s.Length > 0 ? s[0] : '\0';
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (v.ValueKind == JsonValueKind.String)
                {
                    return System.Convert.ChangeType(v.GetString(), t, CultureInfo.InvariantCulture);
                }
                if (t == typeof(long) || t == typeof(ulong) || t == typeof(int) || t == typeof(uint) || t == typeof(short) || t == typeof(ushort) || t == typeof(byte) || t == typeof(sbyte))
                {
                    long l;
                    if (v.TryGetInt64(out l))
                    {
                        return System.Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                    }
                }
                return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.ValueKind == JsonValueKind.String)
                {
                    return LoadAsset(Normalize(v.GetString()), t);
                }
                return null;
            }
            Type elem = ElementType(t);
            if (elem != null && v.ValueKind == JsonValueKind.Array)
            {
                var items = new List<object>();
                foreach (JsonElement e in v.EnumerateArray())
                {
                    items.Add(Convert(e, elem, null));
                }
                IList result = t.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray)
                    {
                        result[i] = items[i];
                    }
                    else
                    {
                        result.Add(items[i]);
                    }
                }
                return result;
            }
            if (v.ValueKind == JsonValueKind.Object || v.ValueKind == JsonValueKind.Array)
            {
                object inst = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true));
                if (!t.IsValueType && existing == null)
                {
                    FillPlainFields(inst, 1);
                }
                if (v.ValueKind == JsonValueKind.Array)
                {
                    // [1, 2, 3] for a struct: its public fields in order (x, y, z / r, g, b, a).
                    FieldInfo[] publicFields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                    int i = 0;
                    foreach (JsonElement e in v.EnumerateArray())
                    {
                        if (i >= publicFields.Length)
                        {
                            break;
                        }
                        publicFields[i].SetValue(inst, Convert(e, publicFields[i].FieldType, null));
                        i++;
                    }
                    return inst;
                }
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    FieldInfo f = FindField(t, p.Name);
                    if (f != null)
                    {
                        f.SetValue(inst, Convert(p.Value, f.FieldType, f.GetValue(inst)));
                        continue;
                    }
                    PropertyInfo prop = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(inst, Convert(p.Value, prop.PropertyType, null));
                    }
                }
                return inst;
            }
            throw new FormatException("can't read " + v.GetRawText() + " as " + t.Name);
        }

        // ---- animators ----

        private static void ApplyAnimator(Animator animator, JsonElement spec)
        {
            RuntimeAnimatorController controller = animator.runtimeAnimatorController;
            if ((object)controller == null)
            {
                controller = new RuntimeAnimatorController();
                controller.name = animator.gameObject.name;
            }
            ApplyController(controller, spec);
            animator.runtimeAnimatorController = controller;
        }

        /// <summary>Replaces a controller's placeholder states and behaviours with those of an ANIMATOR SPEC.</summary>
        private static void ApplyController(RuntimeAnimatorController controller, JsonElement spec)
        {
            JsonElement value;
            AnimatorOverrideController overrideController = controller as AnimatorOverrideController;
            if (overrideController != null && spec.TryGetProperty("base", out value) && value.ValueKind == JsonValueKind.String)
            {
                overrideController.runtimeAnimatorController = LoadAsset(Normalize(value.GetString()), typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
            }
            if (spec.TryGetProperty("states", out value) && value.ValueKind == JsonValueKind.Array)
            {
                controller.States.Clear();
                foreach (JsonElement e in value.EnumerateArray())
                {
                    if (e.ValueKind != JsonValueKind.Object)
                    {
                        continue;
                    }
                    JsonElement v;
                    string name = e.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
                    if (string.IsNullOrEmpty(name))
                    {
                        Debug.LogWarning("Addressables: an animator state without a name was left out (" + controller.name + ")");
                        continue;
                    }
                    float length = e.TryGetProperty("length", out v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 1f;
                    string next = e.TryGetProperty("next", out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
                    RuntimeAnimatorController.State state = controller.AddState(name, length, next);
                    if (e.TryGetProperty("loop", out v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False))
                    {
                        state.Loop = v.GetBoolean();
                    }
                    if (e.TryGetProperty("triggers", out v) && v.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty t in v.EnumerateObject())
                        {
                            if (t.Value.ValueKind == JsonValueKind.String)
                            {
                                state.TriggerTransitions[t.Name] = t.Value.GetString();
                            }
                        }
                    }
                    if (e.TryGetProperty("behaviours", out v))
                    {
                        AddBehaviours(state.Behaviours, v, controller.name);
                    }
                }
            }
            if (spec.TryGetProperty("behaviours", out value))
            {
                controller.Behaviours.Clear();
                AddBehaviours(controller.Behaviours, value, controller.name);
            }
        }

        private static void AddBehaviours(List<Type> into, JsonElement names, string where)
        {
            if (names.ValueKind != JsonValueKind.Array)
            {
                return;
            }
            foreach (JsonElement n in names.EnumerateArray())
            {
                string typeName = n.ValueKind == JsonValueKind.String ? n.GetString() : null;
                Type t = FindType(typeName, typeof(StateMachineBehaviour));
                if (t == null)
                {
                    Debug.LogWarning("Addressables: no StateMachineBehaviour class named " + typeName + " (" + where + ")");
                    continue;
                }
                into.Add(t);
            }
        }
    }
}
