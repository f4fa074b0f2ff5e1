// Stand-in for Unity's UnityEngine.Resources (see README): assets registered by path through Host.RegisterAsset.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Host.LoadAsset(path);
            if (systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (typeof(Component).IsAssignableFrom(systemTypeInstance) && asset is GameObject go)
            {
                return go.GetComponent(systemTypeInstance);
            }
            return null;
        }
    }
}
