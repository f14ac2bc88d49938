using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Galvetix.Welnotra.Utils.Serialization
{
    /// <summary>
    /// Little-endian binary form. Strings, arrays and serializables begin with a presence flag so
    /// that null comes back as null.
    /// </summary>
    internal class BinaryStreamWriter : IStreamWriter
    {
        private readonly BinaryWriter _writer;

        public BinaryStreamWriter(Stream stream)
        {
            // leaveOpen is true, so the stream stays the caller's to close.
            _writer = new BinaryWriter(stream, Encoding.UTF8, true);
        }

        public void Write(string value)
        {
            _writer.Write(value != null);
            // BinaryWriter writes a length prefix, then the UTF-8 bytes.
            if (value != null) _writer.Write(value);
        }

        public void Write(int value) => _writer.Write(value);

        public void Write(bool value) => _writer.Write(value);

        public void Write(byte value) => _writer.Write(value);

        public void Write(float value) => _writer.Write(value);

        /// <summary>
        /// Convert.ToInt32 throws OverflowException for enum values outside the int range.
        /// </summary>
        public void Write(Enum value) => _writer.Write(Convert.ToInt32(value));

        public void Write(int[] value)
        {
            // -1 marks null; an empty array writes 0 and nothing after it.
            _writer.Write(value?.Length ?? -1);
            if (value == null) return;
            foreach (var item in value) _writer.Write(item);
        }

        public void Write(string[] value)
        {
            _writer.Write(value?.Length ?? -1);
            if (value == null) return;
            foreach (var item in value) Write(item);
        }

        /// <summary>
        /// 16 bytes, as ReadGuid expects.
        /// </summary>
        public void Write(Guid value) => _writer.Write(value.ToByteArray());

        public void Write(DateTime? value)
        {
            _writer.Write(value.HasValue);
            // ToBinary keeps the Kind, so FromBinary gives back the same kind of time.
            if (value.HasValue) _writer.Write(value.Value.ToBinary());
        }

        public void WriteSerializable(ISerializable value)
        {
            _writer.Write(value != null);
            if (value == null) return;
            // The tag comes from the runtime type, so a value declared as its base type reads back
            // as the derived type.
            _writer.Write(Serializer.TagOf(value.GetType()));
            _writer.Write(value.Version);
            value.Serialize(this);
        }

        public void WriteListSerializable<T>(List<T> values) where T : ISerializable
        {
            _writer.Write(values?.Count ?? -1);
            if (values == null) return;
            // Null items are written as absent and read back as null.
            foreach (var value in values) WriteSerializable(value);
        }
    }
}
