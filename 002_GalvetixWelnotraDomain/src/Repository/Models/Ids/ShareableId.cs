/*
 * Abstract Id subtype with no members, the base of BankTemplateId and SnapshotId.
 */
namespace Galvetix.Welnotra.Domain.Repository.Models.Ids
{
    public abstract class ShareableId : Id
    {
        protected ShareableId(string value) : base(value)
        {
        }
    }
}
