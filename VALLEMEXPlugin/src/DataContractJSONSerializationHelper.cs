using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;
using Windows.Storage.Streams;

namespace VALLEMEX.Plugin
{
    /// <summary>
    /// Utility class used to serialize data contracts as JSON.
    /// </summary>
    public class DataContractJSONSerializationHelper
    {
        #region Public methods

        /// <summary>
        /// Used for deserializing object streams.
        /// </summary>
        /// <param name="streamObject">Stream object containing data.</param>
        /// <param name="serializedObjectType">Type of the serialized object.</param>
        /// <returns>Returns the rebuilt object.</returns>
        public static object Deserialize(Stream streamObject, Type serializedObjectType)
        {
            // A null type or stream yields null instead of an exception, so callers must check the
            // result.
            if (serializedObjectType == null || streamObject == null)
                return null;

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(serializedObjectType);
            return serializer.ReadObject(streamObject);
        }

        /// <summary>
        /// Used for deserializing object streams.
        /// </summary>
        /// <param name="json">JSON string to deserialize.</param>
        /// <param name="serializedObjectType">Type of the serialized object.</param>
        /// <returns>Returns the rebuilt object.</returns>
        public static object Deserialize(string json, Type serializedObjectType)
        {
            // Unlike the stream overload, nulls are not screened here; the JSON text is read as
            // UTF-8 bytes.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(serializedObjectType);
            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return serializer.ReadObject(memoryStream);
            }
        }

        /// <summary>
        /// Used for serializing JSON strings.
        /// </summary>
        /// <param name="objForSerialization">Object that is to be serialized.</param>
        /// <returns>Returns the string containing the serialized object.</returns>
        public static string Serialize(object objForSerialization)
        {
            // A null input gives an empty string, not the JSON literal "null".
            string json = String.Empty;

            if (objForSerialization == null)
                return json;

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(objForSerialization.GetType());

            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, objForSerialization);

                // The buffer is sized from the whole stream, which holds only this one object.
                byte[] dataBytes = new byte[stream.Length];
                // WriteObject leaves the position at the end, so it is rewound before the bytes
                // are read back.
                stream.Position = 0;
                stream.Read(dataBytes, 0, dataBytes.Length);
                return Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
            }
        }

        /// <summary>
        /// Used for serializing JSON streams.
        /// </summary>
        /// <param name="streamObject">Stream in which the seriaized object will be stores.</param>
        /// <param name="objForSerialization">Object that is to be serialized.</param>
        public static void Serialize(Stream streamObject, object objForSerialization)
        {
            // Nothing is written when either argument is null; no error is raised.
            if (objForSerialization == null || streamObject == null)
                return;

            // The runtime type is used, so a derived object is written with its own members rather
            // than those of the declared type.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(objForSerialization.GetType());
            serializer.WriteObject(streamObject, objForSerialization);
        }

        #endregion
    }
}
