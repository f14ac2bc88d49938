/*
 * Registers two test types with the serializer under tags 9001 and 9002 and checks three refusals:
 * an unregistered tag, a newer version than the reader accepts, and bytes read as the wrong type.
 */
using System;
using System.IO;
using System.Linq;
using Galvetix.Welnotra.Utils.Serialization;
using Xunit;

namespace Welnotra.Tests.Utils
{
    public class SerializerTests
    {
        private class Note : ISerializable
        {
            /// <summary>
            /// Settable so a test can write a note that claims version 4.
            /// </summary>
            public int Version { get; set; } = 3;
            public string Text;

            public void Serialize(IStreamWriter writer)
            {
                writer.Write(Text);
            }

            public static Note Deserialize(IStreamReader reader, int version)
            {
                // Accepts versions up to 3 and refuses anything newer.
                if (version > 3) throw new UnsupportedVersionException();
                return new Note {Text = reader.ReadString()};
            }
        }

        private class Sheet : ISerializable
        {
            public int Version => 1;

            public void Serialize(IStreamWriter writer)
            {
            }

            public static Sheet Deserialize(IStreamReader reader, int version) => new Sheet();
        }

        static SerializerTests()
        {
            // The static constructor registers both readers once, before any test in the class
            // runs.
            Serializer.Register(9001, Note.Deserialize);
            Serializer.Register(9002, Sheet.Deserialize);
        }

        [Fact]
        public void UnknownTagNewerVersionAndWrongTypeAreRefused()
        {
            // A byte, then 123456 and 1 as four-byte integers; no reader is registered under
            // 123456.
            var unknownTag = new byte[] {1}.Concat(BitConverter.GetBytes(123456)).Concat(BitConverter.GetBytes(1)).ToArray();
            Assert.Throws<InvalidDataException>(() => Serializer.Deserialize<Note>(unknownTag));

            var newer = Serializer.Serialize(new Note {Version = 4});
            Assert.Throws<UnsupportedVersionException>(() => Serializer.Deserialize<Note>(newer));

            var note = Serializer.Serialize(new Note());
            // The bytes carry the tag registered for Note, so reading them as a Sheet is refused.
            Assert.Throws<InvalidDataException>(() => Serializer.Deserialize<Sheet>(note));
        }
    }
}
