/*
 * Snapshot identifier derived from ShareableId. It is created from raw text, from a version-1
 * stream record, or by implicit conversion from a Guid or GUID string.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class SnapshotId : ShareableId
    {
        public SnapshotId(string value) : base(value)
        {
        }

        public static SnapshotId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            if (version == 1) return new SnapshotId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator SnapshotId(System.Guid guid) => new SnapshotId(guid.ToString());

        /// <summary>
        /// Text differing only in letter case or surrounding braces yields the same stored value,
        /// because the parsed Guid is always re-emitted in one canonical format.
        /// </summary>
        public static implicit operator SnapshotId(string id) => new SnapshotId(System.Guid.Parse(id).ToString());
    }
}
