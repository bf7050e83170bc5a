using System;
using System.IO;
using Newtonsoft.Json;

namespace GarvoBex
{
    public static class JsonUtils
    {
        /// <summary>
        /// Throws when the file cannot be read or parsed; "null" in the file gives null.
        /// </summary>
        public static object LoadFromFile(String path, Type type)
        {
            return JsonConvert.DeserializeObject(File.ReadAllText(path), type);
        }

        public static void SaveToFile(String path, object obj)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, Formatting.Indented));
        }
    }
}
