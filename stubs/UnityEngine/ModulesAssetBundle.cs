// Stand-in for Unity's asset bundles (UnityEngine.AssetBundleModule), reading the placeholder bundle's plain text:
// one asset a line `Type Name`; below a GameObject, indented `child <Name> [inactive] [at <x> <y> <z>]` (local position), `component <Type> [material names]`
// and `clip <Name> <seconds>` lines build the prefab (not in the scene, like a prefab asset).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> m_assets = new List<Object>();

        /// <summary>
        /// An unknown asset or component type, or a number that does not parse, throws an exception
        /// out of this method, while Unity's LoadFromStream reports a failed load by returning
        /// null.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            string[] lines = new StreamReader(stream).ReadToEnd().Replace("\r", "").Split('\n');
            // Plain assets first, so that renderers can name the bundle's materials.
            foreach (string line in lines)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && !char.IsWhiteSpace(line[0]) && words[0] != "GameObject" && !words[0].StartsWith("#"))
                {
                    bundle.m_assets.Add(CreateAsset(words[0], words[1]));
                }
            }
            var stack = new List<KeyValuePair<int, GameObject>>();
            var clips = new Dictionary<GameObject, List<AnimationClip>>();
            foreach (string line in lines)
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }
                int indent = line.Length - line.TrimStart().Length;
                string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent)
                {
                    stack.RemoveAt(stack.Count - 1);
                }
                if (indent == 0)
                {
                    if (words[0] == "GameObject")
                    {
                        var root = new GameObject(words[1]) { isPrefab = true };
                        bundle.m_assets.Add(root);
                        stack.Add(new KeyValuePair<int, GameObject>(indent, root));
                    }
                    continue;
                }
                if (stack.Count == 0)
                {
                    continue;
                }
                GameObject owner = stack[stack.Count - 1].Value;
                if (words[0] == "child")
                {
                    var child = new GameObject(words[1]);
                    child.transform.SetParent(owner.transform);
                    child.SetActive(!words.Contains("inactive"));
                    int at = Array.IndexOf(words, "at");
                    if (at > 0)
                    {
                        child.transform.localPosition = new Vector3(Number(words[at + 1]), Number(words[at + 2]), Number(words[at + 3]));
                    }
                    stack.Add(new KeyValuePair<int, GameObject>(indent, child));
                }
                else if (words[0] == "component")
                {
                    Component component = owner.AddComponent(FindComponentType(words[1]));
                    if (component is Renderer renderer)
                    {
                        renderer.m_materials = words.Length > 2
                            ? words.Skip(2).Select(n => bundle.Find(n, typeof(Material)) as Material ?? new Material { name = n }).ToArray()
                            : new[] { new Material { name = owner.name } };
                    }
                }
                else if (words[0] == "clip")
                {
                    if (!clips.TryGetValue(owner, out List<AnimationClip> list))
                    {
                        clips[owner] = list = new List<AnimationClip>();
                    }
                    list.Add(new AnimationClip { name = words[1], length = float.Parse(words[2], CultureInfo.InvariantCulture) });
                }
            }
            foreach (KeyValuePair<GameObject, List<AnimationClip>> entry in clips)
            {
                Animator animator = entry.Key.GetComponentInChildren<Animator>(true);
                if (animator != null)
                {
                    animator.clips = entry.Value.ToArray();
                }
            }
            return bundle;
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        private static Object CreateAsset(string type, string name)
        {
            switch (type)
            {
                case "Sprite":
                    return new Sprite { name = name, texture = new Texture2D { name = name } };
                case "Material":
                    return new Material { name = name };
                case "Texture2D":
                    return new Texture2D { name = name };
                default:
                    throw new InvalidDataException("Unknown asset type in the asset bundle: " + type);
            }
        }

        private static Type FindComponentType(string name)
        {
            IEnumerable<Assembly> assemblies = new[] { typeof(AssetBundle).Assembly }
                .Concat(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    if ((type.Name == name || type.FullName == name) && typeof(Component).IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
            }
            throw new InvalidDataException("Unknown component type in the asset bundle: " + name);
        }

        private Object Find(string name, Type type)
        {
            foreach (Object asset in m_assets)
            {
                if (string.Equals(asset.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    if (type.IsInstanceOfType(asset))
                    {
                        return asset;
                    }
                    if (asset is Sprite sprite && type.IsInstanceOfType(sprite.texture))
                    {
                        return sprite.texture;
                    }
                }
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)Find(name, typeof(T));
        }
    }
}
