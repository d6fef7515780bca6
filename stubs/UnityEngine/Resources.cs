// Stand-in for Unity's Resources: Load reads the placeholder asset at Loader.Root/Resources/<path>.json
// once and keeps it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (!cache.TryGetValue(path, out asset))
            {
                asset = Loader.LoadAsset(path);
                cache[path] = asset;
            }
            return asset;
        }

        internal static void Clear()
        {
            cache.Clear();
        }
    }
}
