using System;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Stores each object in a file: at a full path, under the persistent data path, or under the
    /// project's Resources folder. Subclasses choose the file format.
    /// </summary>
    public abstract class FileSerializer : ISerializer
    {
        protected abstract void Write<T>(Stream stream, T data);

        protected abstract T Read<T>(Stream stream);

        /// <summary>
        /// Creates the folder if needed. Failures are logged and not rethrown.
        /// </summary>
        public void Serialize<T>(string fullFilePath, T data)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullFilePath)));
                using (var stream = File.Create(fullFilePath))
                {
                    Write(stream, data);
                }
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
        /// A missing or empty file returns false without logging. A file that does not hold a T
        /// logs an error and also returns false.
        /// </summary>
        public bool TryDeserialize<T>(string fullFilePath, out T result)
        {
            result = default;
            if (!File.Exists(fullFilePath) || new FileInfo(fullFilePath).Length == 0)
            {
                return false;
            }

            try
            {
                using (var stream = File.OpenRead(fullFilePath))
                {
                    result = Read<T>(stream);
                }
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
