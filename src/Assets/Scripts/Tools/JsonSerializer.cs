using System;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Stores each object as pretty-printed JSON in a file: at a full path, under the persistent
    /// data path, or under the project's Resources folder.
    /// </summary>
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// Creates the folder if needed. Failures are logged and not rethrown.
        /// </summary>
        public void Serialize<T>(string fullFilePath, T data)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullFilePath)));
                File.WriteAllText(fullFilePath, JsonUtility.ToJson(data, true));
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to save data: {e}");
            }
        }

        public void SerializeToPersistentData<T>(string fileName, T data)
        {
            Serialize(Path.Combine(Application.persistentDataPath, fileName), data);
        }

        public void SerializeToResources<T>(string fileName, T data)
        {
            Serialize(Path.Combine(Application.dataPath, "Resources", fileName), data);
        }

        /// <summary>
        /// A missing or empty file returns false without logging. Parse failures log an error and
        /// also return false.
        /// </summary>
        public bool TryDeserialize<T>(string fullFilePath, out T result)
        {
            result = default;
            if (!File.Exists(fullFilePath))
            {
                return false;
            }

            try
            {
                var json = File.ReadAllText(fullFilePath);
                if (string.IsNullOrEmpty(json))
                {
                    return false;
                }

                result = JsonUtility.FromJson<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to deserialize. Reason: {e.Message}");
                result = default;
                return false;
            }

            return true;
        }

        public bool TryDeserializeFromPersistentData<T>(string fileName, out T result)
        {
            return TryDeserialize(Path.Combine(Application.persistentDataPath, fileName), out result);
        }

        public T DeserializeFromResources<T>(string fileName)
        {
            TryDeserialize(Path.Combine(Application.dataPath, "Resources", fileName), out T result);
            return result;
        }
    }
}
