/*
 * Abstract Id subtype with no members, the base of AccountId, BankId, CymaticId and PaletteId.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public abstract class SettingEntryId : Id
    {
        protected SettingEntryId(string value) : base(value)
        {
        }
    }
}
