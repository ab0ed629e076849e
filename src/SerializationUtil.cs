/*
 * Reads and writes JSON files with Newtonsoft.Json. LoadJSON streams a file straight into a T, and
 * WriteJSONToFile serializes a T to indented text and writes it as UTF-8.
 */
using System;
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace MonoProtoFramework
{
    public static class SerializationUtil
    {
        public static T LoadJSON<T>(string path)
        {
            using (FileStream s = File.OpenRead(path))
            using (StreamReader sr = new StreamReader(s))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
        }

        public static void WriteJSONToFile<T>(T data, string path)
        {
            string json = JsonConvert.SerializeObject(data, Formatting.Indented);

            // FileMode.Create overwrites an existing file and truncates any longer old content.
            using (FileStream stream = File.Open(path, FileMode.Create))
            {
                Byte[] info = Encoding.UTF8.GetBytes(json);

                stream.Write(info, 0, info.Length);
            }
        }
    }
}
