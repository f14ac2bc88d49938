using System;
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Utils.Serialization
{
    /// <summary>
    /// Writes serializables in a tagged binary form and reads them back through the reader
    /// registered for each tag; also the JSON helpers used for the server's messages.
    /// </summary>
    public static class Serializer
    {
        private class Registration
        {
            public Func<IStreamReader, int, object> Read;
            public Action<ISerializable, int> Transformer;
        }

        private static readonly ConcurrentDictionary<Type, int> Tags = new ConcurrentDictionary<Type, int>();
        private static readonly ConcurrentDictionary<int, Registration> Registrations = new ConcurrentDictionary<int, Registration>();

        /// <summary>
        /// Pairs T with a tag and its reader. The transformer, when given, migrates a value read
        /// at an older version: it is called once for each version from the stored one up to, not
        /// including, the value's current Version.
        /// </summary>
        public static void Register<T>(int tag, Func<IStreamReader, int, T> reader, Action<ISerializable, int> transformer = null)
        {
            Tags[typeof(T)] = tag;
            Registrations[tag] = new Registration {Read = (r, version) => reader(r, version), Transformer = transformer};
        }

        public static byte[] Serialize(ISerializable value)
        {
            using var stream = new MemoryStream();
            new BinaryStreamWriter(stream).WriteSerializable(value);
            return stream.ToArray();
        }

        public static T Deserialize<T>(byte[] data)
        {
            using var stream = new MemoryStream(data);
            return new BinaryStreamReader(stream).ReadSerializable<T>();
        }

        /// <summary>
        /// The binary form as Base64 text, as the server stores it.
        /// </summary>
        public static string SerializeServer(ISerializable value) => Convert.ToBase64String(Serialize(value));

        public static T DeserializeServer<T>(string data) => string.IsNullOrEmpty(data) ? default : Deserialize<T>(Convert.FromBase64String(data));

        public static string WriteJson(this object value) => JsonConvert.SerializeObject(value);

        public static T ReadJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        internal static int TagOf(Type type)
        {
            if (Tags.TryGetValue(type, out var tag)) return tag;
            throw new InvalidOperationException($"{type.Name} is not registered with the Serializer");
        }

        internal static object Read(int tag, IStreamReader reader, int version)
        {
            if (!Registrations.TryGetValue(tag, out var registration))
            {
                throw new InvalidDataException($"No reader is registered for tag {tag}");
            }

            var value = registration.Read(reader, version);
            if (registration.Transformer != null && value is ISerializable serializable)
            {
                for (var step = version; step < serializable.Version; step++)
                {
                    registration.Transformer(serializable, step);
                }
            }

            return value;
        }
    }
}
