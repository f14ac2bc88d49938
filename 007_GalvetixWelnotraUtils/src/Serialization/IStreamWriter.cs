using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.Utils.Serialization
{
    public interface IStreamWriter
    {
        void Write(string value);
        void Write(int value);
        void Write(bool value);
        void Write(byte value);
        void Write(float value);
        void Write(Enum value);
        void Write(int[] value);
        void Write(string[] value);
        void Write(Guid value);
        void Write(DateTime? value);

        /// <summary>
        /// Writes the value's registered tag and version, then the value itself; null is allowed.
        /// </summary>
        void WriteSerializable(ISerializable value);

        void WriteListSerializable<T>(List<T> values) where T : ISerializable;
    }
}
