/*
 * Wraps a song identifier as a ShareableId that can be read from a stream in format version 1 or
 * converted implicitly from a Guid or from Guid text.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    using System;

    using Galvetix.Welnotra.Utils.Serialization;

    public class SongId : ShareableId
    {
        public SongId(string value) : base(value) { }

        public static SongId Deserialize(IStreamReader reader, int version)
        {
            if (version == 1)
            {
                return new SongId(Id.Deserialize(reader));
            }

            throw new UnsupportedVersionException();
        }

        public static implicit operator SongId(Guid guid)
        {
            return new SongId(guid.ToString());
        }

        /// <summary>
        /// Guid.Parse throws on text that is not a Guid, and valid text is re-emitted in lowercase
        /// hyphenated form, so "0F8FAD5B-D9CB-469F-A165-70867728950E" becomes
        /// "0f8fad5b-d9cb-469f-a165-70867728950e".
        /// </summary>
        public static implicit operator SongId(string id)
        {
            return new SongId(Guid.Parse(id).ToString());
        }
    }
}
