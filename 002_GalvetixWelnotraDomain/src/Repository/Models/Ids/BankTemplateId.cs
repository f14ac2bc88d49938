/*
 * Bank template identifier derived from ShareableId rather than SettingEntryId. It is created from
 * raw text, a version-1 stream record, or an implicit Guid or GUID-text conversion.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class BankTemplateId : ShareableId
    {
        public BankTemplateId(string value) : base(value)
        {
        }

        public static BankTemplateId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            if (version == 1) return new BankTemplateId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator BankTemplateId(System.Guid guid) => new BankTemplateId(guid.ToString());

        /// <summary>
        /// A null string makes Guid.Parse throw ArgumentNullException, and malformed text throws
        /// FormatException, so this conversion never produces an id holding unparsed text.
        /// </summary>
        public static implicit operator BankTemplateId(string id) => new BankTemplateId(System.Guid.Parse(id).ToString());
    }
}
