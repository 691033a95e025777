/*
 * ISerializer that stores objects as pretty-printed JSON strings in PlayerPrefs and treats every
 * path or file name as a plain key. Because of this, the persistent-data and resources variants
 * behave the same as the plain ones. Failures are logged with Debug.LogError instead of being
 * thrown.
 */
using System;

using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class JsonToPlayerPrefs : ISerializer
    {
        public void Serialize<T>(string keyName, T data)
        {
            try
            {
                string json = JsonUtility.ToJson(data, true);
                // SetString only stages the value; it reaches disk when PlayerPrefs.Save runs or
                // the application quits.
                PlayerPrefs.SetString(keyName, json);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to save data: {e}");
            }
        }

        public void SerializeToPersistentData<T>(string keyName, T data)
        {
            Serialize(keyName, data);
        }

        public void SerializeToResources<T>(string keyName, T data)
        {
            Serialize(keyName, data);
        }

        public T Deserialize<T>(string keyName)
        {
            // A missing key and a stored empty string both return default(T), which is null for
            // reference types.
            var json = PlayerPrefs.GetString(keyName, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            T result;
            try
            {
                result = JsonUtility.FromJson<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to deserialize. Reason: {e.Message}");
                return default;
            }

            return result;
        }

        /// <summary>
        /// Same behaviour as Deserialize: the name is a PlayerPrefs key, not a Resources path.
        /// </summary>
        public T DeserializeFromResources<T>(string keyName)
        {
            var json = PlayerPrefs.GetString(keyName, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            T result;
            try
            {
                result = JsonUtility.FromJson<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to deserialize. Reason: {e.Message}");
                return default;
            }

            return result;
        }

        /// <summary>
        /// Returns false with a default result when the key is missing or empty, or when
        /// JsonUtility throws on malformed JSON; true means parsing succeeded.
        /// </summary>
        public bool TryDeserialize<T>(string keyName, out T result)
        {
            var json = PlayerPrefs.GetString(keyName, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                result = default;
                return false;
            }
            
            try
            {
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

        /// <summary>
        /// Same as TryDeserialize, because there is no separate persistent-data location.
        /// </summary>
        public bool TryDeserializeFromPersistentData<T>(string keyName, out T result)
        {
            return TryDeserialize(keyName, out result);
        }
    }
}
