/*
 * CymaticId is a SettingEntryId subtype wrapping a string value. It is read from version-1 stream
 * data or converted implicitly from a Guid or GUID text.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class CymaticId : SettingEntryId
    {
        public CymaticId(string value) : base(value)
        {
        }

        public static CymaticId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            if (version == 1) return new CymaticId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        /// <summary>
        /// Produces the 36-character lowercase hyphenated form, the same shape the string
        /// conversion emits, so both routes give equal text for one GUID.
        /// </summary>
        public static implicit operator CymaticId(System.Guid guid) => new CymaticId(guid.ToString());

        public static implicit operator CymaticId(string id) => new CymaticId(System.Guid.Parse(id).ToString());
    }
}
