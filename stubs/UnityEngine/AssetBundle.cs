// Stand-in for UnityEngine's AssetBundle (the engine is a host: not rebuilt). Reads the placeholder bundle: UTF-8
// text, one prefab a line, "name: Component, Component" (blank lines and '#' lines skipped). Prefabs are inactive
// templates: no Awake runs on them; Instantiate makes active clones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, GameObject> m_prefabs = new();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            // Disposing the reader also closes the stream, so the stream ends up closed once the
            // bundle is read; Unity instead keeps reading from the stream, which must stay open
            // while the bundle is loaded.
            using var reader = new StreamReader(stream, Encoding.UTF8);
            return Parse(reader.ReadToEnd());
        }

        private static AssetBundle Parse(string text)
        {
            var bundle = new AssetBundle();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                string prefabName = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                var prefab = new GameObject(prefabName) { m_isPrefab = true };
                if (colon >= 0)
                {
                    foreach (string typeName in line.Substring(colon + 1).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
                    {
                        Type type = ResolveComponentType(typeName)
                                    ?? throw new InvalidDataException($"Asset bundle: unknown component '{typeName}' on prefab '{prefabName}'");
                        prefab.AddComponent(type);
                    }
                }
                bundle.m_prefabs[prefabName] = prefab;
            }
            return bundle;
        }

        private static readonly Dictionary<string, Type> s_types = new();

        // By simple name over the loaded assemblies: global-namespace (game) types first, then UnityEngine, then any.
        private static Type ResolveComponentType(string simpleName)
        {
            lock (s_types)
            {
                if (s_types.TryGetValue(simpleName, out Type cached)) return cached;
                var candidates = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a =>
                    {
                        try { return a.GetTypes(); }
                        catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
                    })
                    .Where(t => t.Name == simpleName && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    .ToList();
                Type found = candidates.FirstOrDefault(t => t.Namespace == null)
                             ?? candidates.FirstOrDefault(t => t.Namespace == "UnityEngine")
                             ?? candidates.FirstOrDefault();
                if (found != null) s_types[simpleName] = found;
                return found;
            }
        }

        public T LoadAsset<T>(string name) where T : Object =>
            m_prefabs.TryGetValue(name, out GameObject prefab) ? prefab as T : null;
    }
}
