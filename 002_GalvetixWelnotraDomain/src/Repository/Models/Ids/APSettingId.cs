/*
 * Typed identifier derived directly from Id. It wraps a string value and can be built from raw
 * text, read from a version-1 stream record, or converted implicitly from a Guid or GUID text.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class APSettingId : Id
    {
        public APSettingId(string value) : base(value)
        {
        }

        public static APSettingId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            if (version == 1) return new APSettingId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator APSettingId(System.Guid guid) => new APSettingId(guid.ToString());

        /// <summary>
        /// Parsing and then reformatting normalizes the text: braced or uppercase GUID input comes
        /// out in the lowercase hyphenated form, and non-GUID text throws FormatException.
        /// </summary>
        public static implicit operator APSettingId(string id) => new APSettingId(System.Guid.Parse(id).ToString());
    }
}
