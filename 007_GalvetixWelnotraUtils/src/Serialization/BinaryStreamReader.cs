/*
 * Each method reads one value in a fixed layout. Nullable values start with a presence flag, and
 * arrays and lists start with a count where a negative count means null. Serializable objects
 * carry a type tag and a version, which Serializer.Read uses to rebuild the object, reading nested
 * fields through this same reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Galvetix.Welnotra.Utils.Serialization
{
    /// <summary>
    /// Reads what BinaryStreamWriter wrote, in the same order.
    /// </summary>
    internal class BinaryStreamReader : IStreamReader
    {
        private readonly BinaryReader _reader;

        public BinaryStreamReader(Stream stream)
        {
            // The final true leaves the stream open, so the caller still owns it and closes it.
            _reader = new BinaryReader(stream, Encoding.UTF8, true);
        }

        /// <summary>
        /// A false flag means null. Otherwise a length-prefixed UTF-8 string follows.
        /// </summary>
        public string ReadString() => _reader.ReadBoolean() ? _reader.ReadString() : null;

        public int ReadInt() => _reader.ReadInt32();

        public bool ReadBool() => _reader.ReadBoolean();

        public byte ReadByte() => _reader.ReadByte();

        public float ReadFloat() => _reader.ReadSingle();

        public T ReadEnum<T>() where T : struct, Enum => (T) Enum.ToObject(typeof(T), _reader.ReadInt32());

        public int[] ReadIntArray()
        {
            var length = _reader.ReadInt32();
            if (length < 0) return null;
            var result = new int[length];
            for (var i = 0; i < length; i++) result[i] = _reader.ReadInt32();
            return result;
        }

        public string[] ReadStringArray()
        {
            var length = _reader.ReadInt32();
            if (length < 0) return null;
            var result = new string[length];
            for (var i = 0; i < length; i++) result[i] = ReadString();
            return result;
        }

        /// <summary>
        /// A stream that ends early yields fewer than 16 bytes, and the Guid constructor then
        /// throws.
        /// </summary>
        public Guid ReadGuid() => new Guid(_reader.ReadBytes(16));

        public DateTime? ReadDateTime() => _reader.ReadBoolean() ? DateTime.FromBinary(_reader.ReadInt64()) : null;

        public T ReadSerializable<T>()
        {
            if (!_reader.ReadBoolean()) return default;
            var tag = _reader.ReadInt32();
            var version = _reader.ReadInt32();
            var value = Serializer.Read(tag, this, version);
            // A null returned by Serializer.Read also fails this test and so throws.
            if (value is T result) return result;
            throw new InvalidDataException($"Tag {tag} holds {value?.GetType().Name}, not {typeof(T).Name}");
        }

        public List<T> ReadListSerializable<T>()
        {
            var count = _reader.ReadInt32();
            if (count < 0) return null;
            var result = new List<T>(count);
            for (var i = 0; i < count; i++) result.Add(ReadSerializable<T>());
            return result;
        }
    }
}
