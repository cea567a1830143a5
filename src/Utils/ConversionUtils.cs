using System.Text;
using Newtonsoft.Json;

namespace Utils
{
    /// <summary>
    /// Turns save data into bytes and back (JSON that keeps the .NET types of the values).
    /// </summary>
    public static class ConversionUtils
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static byte[] GetBytes(object obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, typeof(object), Settings));
        }

        public static object GetObject(byte[] bytes)
        {
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), Settings);
        }
    }
}
