/*
 * Picks one ISerializer implementation at construction and forwards every save and load call to
 * it, so callers choose the storage format once through the enum. Each method's behaviour on
 * missing data or failure comes from the chosen serializer.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class DataManager
    {
        public enum SerializerType
        {
            Binary,
            Json,
            PlayerPrefs
        }
        
        /// <summary>
        /// Readonly and set only in the constructor, so a DataManager cannot switch formats after
        /// it is created.
        /// </summary>
        private readonly ISerializer serializer;

        /// <summary>
        /// Enum values that are not listed fall back to JSON. The PlayerPrefs option uses
        /// JsonToPlayerPrefs, which treats every path or file name as a PlayerPrefs key.
        /// </summary>
        public DataManager(SerializerType serializerType)
        {
            switch (serializerType)
            {
                case SerializerType.Binary:
                    serializer = new BinarySerializer();
                    break;
                case SerializerType.Json:
                    serializer = new JsonSerializer();
                    break;
                case SerializerType.PlayerPrefs:
                    serializer = new JsonToPlayerPrefs();
                    break;
                default:
                    serializer = new JsonSerializer();
                    break;
            }
        }

        public void Save<T>(string fullFilePath, T data)
        {
            serializer.Serialize(fullFilePath, data);
        }
        
        public void SaveToPersistentData<T>(string fileName, T data)
        {
            serializer.SerializeToPersistentData(fileName, data);
        }
        
        public void SaveToResources<T>(string fileName, T data)
        {
            serializer.SerializeToResources(fileName, data);
        }

        public bool TryLoad<T>(string fullFilePath, out T result)
        {
            return serializer.TryDeserialize(fullFilePath, out result);
        }
        
        public bool TryLoadFromPersistentData<T>(string fileName, out T result)
        {
            return serializer.TryDeserializeFromPersistentData(fileName, out result);
        }

        /// <summary>
        /// There is no Try form here, so a failed load shows up only as whatever value the
        /// serializer returns, which is default(T) for JsonToPlayerPrefs.
        /// </summary>
        public T LoadFromResources<T>(string fileName)
        {
            return serializer.DeserializeFromResources<T>(fileName);
        }
    }
}
