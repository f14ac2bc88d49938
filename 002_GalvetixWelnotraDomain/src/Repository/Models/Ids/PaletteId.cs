/*
 * Palette identifier under SettingEntryId. It is constructed from raw text, from a version-1
 * stream record, or implicitly from a Guid or parseable GUID text.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public class PaletteId : SettingEntryId
    {
        public PaletteId(string value) : base(value)
        {
        }

        public static PaletteId Deserialize(Galvetix.Welnotra.Utils.Serialization.IStreamReader reader, int version)
        {
            // The value itself is read by Id.Deserialize; the version argument only decides
            // whether this wrapper proceeds or throws.
            if (version == 1) return new PaletteId(Id.Deserialize(reader));
            throw new Galvetix.Welnotra.Utils.Serialization.UnsupportedVersionException();
        }

        public static implicit operator PaletteId(System.Guid guid) => new PaletteId(guid.ToString());

        public static implicit operator PaletteId(string id) => new PaletteId(System.Guid.Parse(id).ToString());
    }
}
