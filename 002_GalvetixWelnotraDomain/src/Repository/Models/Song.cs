/*
 * Keeps a song both as a JSON string (Data) and as the parsed SongData object, and moves changes
 * between the two forms. Setting Data, including in the constructor, reparses it into
 * DeserializedData through Revert. Save writes DeserializedData back into the string without
 * reparsing it. Serialize calls Save first, so unsaved edits to the parsed object are written out,
 * while Equals compares the string form, which reflects those edits only after Save.
 */
using System;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values.Song;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Song : IShareableEntry, IEquatable<Song>
    {
        private string _data;
        
        public string Data
        {
            get => _data;
            // Assigning the string replaces DeserializedData, discarding any edits made to the
            // parsed object since the last Save.
            set
            {
                _data = value;
                Revert();
            }
        }

        public SongData DeserializedData { get; set; }
        public SongId SongId { get; }
        public int Version => 1;
        public Id Id => SongId;
        public string RemoteId { get; set; }
        public ShareableId ShareableId => SongId;
        public string Name { get; set; }
        public string Description { get; set; }

        public Song(Song other) : this(other.SongId, other.RemoteId, other.Name, other.Description, other.Data)
        {
        }

        public Song(SongId songId, string remoteId, string name, string description, string data)
        {
            SongId = songId;
            RemoteId = remoteId;
            Name = name;
            Description = description;
            Data = data;
            Revert();
        }

        public bool Equals(Song other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals tolerates null ids before it calls the id's own Equals.
            return Equals(SongId, other.SongId)
                   && RemoteId == other.RemoteId
                   && Name == other.Name
                   && Description == other.Description
                   && Data.Equals(other.Data);
        }

        public void Serialize(IStreamWriter writer)
        {
            // Serializing changes the song: Data is rebuilt from DeserializedData before anything
            // is written.
            Save();
            
            writer.WriteSerializable(SongId);
            writer.Write(RemoteId);
            writer.Write(Name);
            writer.Write(Description);
            writer.Write(Data);
        }

        public IShareableEntry Clone()
        {
            return new Song(this);
        }

        public void Save()
        {
            // Assigns the backing field directly so the Data setter does not immediately reparse
            // the new string.
            _data = JsonConvert.SerializeObject(DeserializedData);
        }

        public void Revert()
        {
            DeserializedData = JsonConvert.DeserializeObject<SongData>(Data);
        }

        /// <summary>
        /// The id and name come from SongData.Default(), and Data is that object serialized to
        /// JSON, which the constructor then parses back into DeserializedData.
        /// </summary>
        public static Song Default()
        {
            var songData = SongData.Default();

            return new Song(songData.Id, null, songData.Name, "Song Description",
                JsonConvert.SerializeObject(songData));
        }

        public static Song Deserialize(IStreamReader reader, int version)
        {
            if (version == 1)
            {
                // Reads the id, remote id, name, description and JSON data in the order Serialize
                // wrote them; the constructor parses the data.
                return new Song(
                    reader.ReadSerializable<SongId>(),
                    reader.ReadString(),
                    reader.ReadString(),
                    reader.ReadString(),
                    reader.ReadString()
                );
            }

            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Song) obj);
        }

        /// <summary>
        /// Hashes only the id, which Equals also compares, so equal songs hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return SongId.GetHashCode();
        }
    }
}
