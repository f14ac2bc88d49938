/*
 * Account identifier under SettingEntryId. It is built from raw text, from a version-1 stream
 * record, or implicitly from a Guid or from text that parses as one.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class AccountId : SettingEntryId
    {
        public AccountId(string value) : base(value)
        {
        }

        public static AccountId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            // Only format version 1 is understood, so 0 or any newer number throws
            // UnsupportedVersionException rather than guessing a layout.
            if (version == 1) return new AccountId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator AccountId(System.Guid guid) => new AccountId(guid.ToString());

        public static implicit operator AccountId(string id) => new AccountId(System.Guid.Parse(id).ToString());
    }
}
