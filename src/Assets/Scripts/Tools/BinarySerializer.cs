using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Stores each object with the BinaryFormatter in a file. T must be [Serializable].
    /// </summary>
    public class BinarySerializer : FileSerializer
    {
        protected override void Write<T>(Stream stream, T data)
        {
            new BinaryFormatter().Serialize(stream, data);
        }

        protected override T Read<T>(Stream stream)
        {
            return (T)new BinaryFormatter().Deserialize(stream);
        }
    }
}
