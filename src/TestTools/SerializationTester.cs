using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EPiServer.TestTools
{
    /// <summary>
    /// A collection of helper methods for .Net serializable objects.
    /// </summary>
    internal class SerializationTester
    {
        /// <summary>
        /// Verifies that specified object of type <typeparamref name="T"/>
        /// is serializable by serializing and deserializing it
        /// using .Net binary serializer. No further checks are executed, e.g. by comparing the
        /// original instance and the deserialized one.
        /// </summary>
        /// <typeparam name="T">An deserializable object type.</typeparam>
        public static void VerifySerializable<T>()
        {
            VerifySerializable(Activator.CreateInstance<T>());
        }

        /// <summary>
        /// Verifies that specified object of type <typeparamref name="T"/>
        /// is serializable by serializing and deserializing it
        /// using .Net binary serializer. No further checks are executed, e.g. by comparing the
        /// original instance and the deserialized one.
        /// </summary>
        /// <typeparam name="T">An deserializable object type.</typeparam>
        /// <param name="instance">The object to be serialized and deserialized.</param>
        /// <returns>A deserialized instance of type <typeparamref name="T"/>.</returns>
        public static T VerifySerializable<T>(T instance)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, instance);
                ms.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(ms);
            }
        }

        public static T BinarySerializeAndDeserialize<T>(T subject) where T : ISerializable
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, subject);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Verifies that specified object is Xml serializable.
        /// No further checks are executed, e.g. by comparing the original instance and the deserialized one.
        /// </summary>
        /// <typeparam name="T">An deserializable object type.</typeparam>
        /// <param name="item">The instance to serialize and deserialize.</param>
        /// <returns>Returns a deserialized instance of <typeparamref name="T"/>.</returns>
        public static T VerifyXmlSerializable<T>(T item)
        {
            string data = XmlSerialize(item);
            return XmlDeserialize<T>(data);
        }

        /// <summary>
        /// Deserializes the specified Xml string into the specified object type.
        /// </summary>
        /// <typeparam name="T">The object to which the data will be deserialized.</typeparam>
        /// <param name="data">Xml string to be deserialized.</param>
        /// <returns>An instance of specified type, or the default value when <paramref name="data"/> is null or empty.</returns>
        public static T XmlDeserialize<T>(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return default;
            }

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(data)))
            {
                using (var reader = new StreamReader(stream, new UTF8Encoding(true)))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// Serializes the specified object into an Xml string.
        /// </summary>
        /// <typeparam name="T">The type of the specific object.</typeparam>
        /// <param name="item">The object to be serialized.</param>
        /// <returns>An Xml string representing the specified object.</returns>
        public static string XmlSerialize<T>(T item)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(writer, item);
                    return Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
        }
    }
}
