/*
 * Setting identifier derived directly from Id, so it is not a SettingEntryId. It is created from
 * raw text, a version-1 stream record, or implicit Guid and GUID-text conversion.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class SettingId : Id
    {
        public SettingId(string value) : base(value)
        {
        }

        public static SettingId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            if (version == 1) return new SettingId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator SettingId(System.Guid guid) => new SettingId(guid.ToString());

        /// <summary>
        /// Because this conversion is implicit, a plain assignment from a string can throw
        /// FormatException at that line when the text is not a GUID.
        /// </summary>
        public static implicit operator SettingId(string id) => new SettingId(System.Guid.Parse(id).ToString());
    }
}
