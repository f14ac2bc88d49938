/*
 * Wraps a theme identifier as a ShareableId in the same way as the song identifier: version 1
 * stream data is read through Id.Deserialize, and every other version throws.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    using System;

    using Galvetix.Welnotra.Utils.Serialization;
    
    public class ThemeId : ShareableId
    {
        public ThemeId(string value) : base(value) { }

        public static ThemeId Deserialize(IStreamReader reader, int version)
        {
            if (version == 1)
            {
                return new ThemeId(Id.Deserialize(reader));
            }

            throw new UnsupportedVersionException();
        }

        public static implicit operator ThemeId(Guid guid)
        {
            return new ThemeId(guid.ToString());
        }

        /// <summary>
        /// Unlike the public constructor, which stores its string as given, this conversion rejects
        /// non-Guid text and normalises braces and capitals away.
        /// </summary>
        public static implicit operator ThemeId(string id)
        {
            return new ThemeId(Guid.Parse(id).ToString());
        }
    }
}
