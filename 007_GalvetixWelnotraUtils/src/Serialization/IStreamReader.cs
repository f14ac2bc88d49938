using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.Utils.Serialization
{
    public interface IStreamReader
    {
        string ReadString();
        int ReadInt();
        bool ReadBool();
        byte ReadByte();
        float ReadFloat();
        T ReadEnum<T>() where T : struct, Enum;
        int[] ReadIntArray();
        string[] ReadStringArray();
        Guid ReadGuid();
        DateTime? ReadDateTime();

        /// <summary>
        /// Reads a value written by WriteSerializable with the reader registered for its tag; T
        /// may be a base type or an interface of the stored type.
        /// </summary>
        T ReadSerializable<T>();

        List<T> ReadListSerializable<T>();
    }
}
