/*
 * Makes a deep copy of a value by serializing it to JSON and deserializing it back.
 */
using System.Text.Json;

namespace GARBEMEX.Service
{
    public static class ExtensionCopy
    {
        public static T DeepCopy<T>(this T src)
        {
            string jsonString = JsonSerializer.Serialize(src);
            return JsonSerializer.Deserialize<T>(jsonString);
        }
    }
}
