namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Saves and loads objects by a full path, by a file name under the persistent data path, or
    /// by a file name under the resources folder.
    /// </summary>
    public interface ISerializer
    {
        void Serialize<T>(string fullFilePath, T data);

        void SerializeToPersistentData<T>(string fileName, T data);

        void SerializeToResources<T>(string fileName, T data);

        /// <summary>
        /// Returns false, with result at default, when nothing is stored or it cannot be read.
        /// </summary>
        bool TryDeserialize<T>(string fullFilePath, out T result);

        bool TryDeserializeFromPersistentData<T>(string fileName, out T result);

        T DeserializeFromResources<T>(string fileName);
    }
}
