/*
 * Bank identifier under SettingEntryId, with the same construction routes as its sibling ids: raw
 * string, versioned stream read, or implicit Guid and GUID-text conversion.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class BankId : SettingEntryId
    {
        /// <summary>
        /// Passes the string straight to the base with no parsing of its own, whereas the string
        /// conversion below rejects anything Guid.Parse cannot read.
        /// </summary>
        public BankId(string value) : base(value)
        {
        }

        public static BankId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            if (version == 1) return new BankId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator BankId(System.Guid guid) => new BankId(guid.ToString());

        public static implicit operator BankId(string id) => new BankId(System.Guid.Parse(id).ToString());
    }
}
