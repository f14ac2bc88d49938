/*
 * Shared item identifier derived directly from Id. It is built from raw text, read from version-1
 * stream data, or converted implicitly from a Guid or GUID text.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class SharedItemId : Id
    {
        public SharedItemId(string value) : base(value)
        {
        }

        public static SharedItemId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            // Wraps the value from Id.Deserialize in this concrete type so callers get a
            // SharedItemId and not a bare Id value; any version other than 1 throws.
            if (version == 1) return new SharedItemId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator SharedItemId(System.Guid guid) => new SharedItemId(guid.ToString());

        public static implicit operator SharedItemId(string id) => new SharedItemId(System.Guid.Parse(id).ToString());
    }
}
