/*
 * Writes objects through JsonUtility as indented text and reads them back for FileSerializer's
 * save and load paths; only fields JsonUtility can serialize survive the round trip.
 */
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Stores each object as pretty-printed JSON in a file.
    /// </summary>
    public class JsonSerializer : FileSerializer
    {
        protected override void Write<T>(Stream stream, T data)
        {
            // Disposing the writer flushes the text and closes the stream that FileSerializer's
            // using block also disposes.
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(JsonUtility.ToJson(data, true));
            }
        }

        protected override T Read<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return JsonUtility.FromJson<T>(reader.ReadToEnd());
            }
        }
    }
}
