using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galvetix.Welnotra.Utils.Serialization;
using Xunit;

namespace Welnotra.Tests.Utils
{
    public class SerializerTests
    {
        private interface INote : ISerializable {}

        private enum Kind { Plain, Accent }

        private class Note : INote
        {
            public static readonly List<int> Migrated = new List<int>();
            public int Version { get; set; } = 3;
            public string Text;
            public Kind Kind;
            public DateTime? When;

            public void Serialize(IStreamWriter writer)
            {
                writer.Write(Text);
                writer.Write(Kind);
                writer.Write(When);
            }

            public static Note Deserialize(IStreamReader reader, int version)
            {
                if (version > 3) throw new UnsupportedVersionException();
                return new Note {Text = reader.ReadString(), Kind = reader.ReadEnum<Kind>(), When = reader.ReadDateTime()};
            }
        }

        private class Sheet : ISerializable
        {
            public int Version => 1;
            public Guid Id;
            public INote Title;
            public INote Missing;
            public List<Note> Notes;
            public int[] Numbers;
            public string[] Words;

            public void Serialize(IStreamWriter writer)
            {
                writer.Write(Id);
                writer.WriteSerializable(Title);
                writer.WriteSerializable(Missing);
                writer.WriteListSerializable(Notes);
                writer.Write(Numbers);
                writer.Write(Words);
            }

            public static Sheet Deserialize(IStreamReader reader, int version) => new Sheet
            {
                Id = reader.ReadGuid(), Title = reader.ReadSerializable<INote>(), Missing = reader.ReadSerializable<INote>(),
                Notes = reader.ReadListSerializable<Note>(), Numbers = reader.ReadIntArray(), Words = reader.ReadStringArray()
            };
        }

        static SerializerTests()
        {
            Serializer.Register(9001, Note.Deserialize, (note, version) => Note.Migrated.Add(version));
            Serializer.Register(9002, Sheet.Deserialize);
        }

        [Fact]
        public void NestedValuesNullsListsAndEnumsComeBackEqual()
        {
            var when = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var sheet = new Sheet
            {
                Id = Guid.NewGuid(), Title = new Note {Text = "title", Kind = Kind.Accent, When = when},
                Notes = new List<Note> {new Note {Text = null, Kind = Kind.Plain}, new Note {Text = "b"}},
                Numbers = new[] {3, -1}, Words = new[] {"x", null}
            };

            var copy = Serializer.DeserializeServer<Sheet>(Serializer.SerializeServer(sheet));

            Assert.Equal(sheet.Id, copy.Id);
            var title = Assert.IsType<Note>(copy.Title);
            Assert.Equal(("title", Kind.Accent, (DateTime?) when), (title.Text, title.Kind, title.When));
            Assert.Null(copy.Missing);
            Assert.Equal(new[] {(null, Kind.Plain), ("b", Kind.Plain)}, copy.Notes.Select(n => (n.Text, n.Kind)));
            Assert.Null(copy.Notes[0].When);
            Assert.Equal(sheet.Numbers, copy.Numbers);
            Assert.Equal(sheet.Words, copy.Words);
            Assert.Null(Serializer.Deserialize<Sheet>(Serializer.Serialize(null)));
        }

        [Fact]
        public void OlderDataIsMigratedStepByStep()
        {
            var bytes = Serializer.Serialize(new Note {Version = 1, Text = "old"});
            lock (Note.Migrated)
            {
                Note.Migrated.Clear();
                Assert.Equal("old", Serializer.Deserialize<Note>(bytes).Text);
                Assert.Equal(new[] {1, 2}, Note.Migrated);
            }
        }

        [Fact]
        public void UnknownTagNewerVersionAndWrongTypeAreRefused()
        {
            var unknownTag = new byte[] {1}.Concat(BitConverter.GetBytes(123456)).Concat(BitConverter.GetBytes(1)).ToArray();
            Assert.Throws<InvalidDataException>(() => Serializer.Deserialize<Note>(unknownTag));

            var newer = Serializer.Serialize(new Note {Version = 4});
            Assert.Throws<UnsupportedVersionException>(() => Serializer.Deserialize<Note>(newer));

            var note = Serializer.Serialize(new Note());
            Assert.Throws<InvalidDataException>(() => Serializer.Deserialize<Sheet>(note));
        }
    }
}
