using Galvetix.Welnotra.Domain.Repository.Models.Ids;

namespace Galvetix.Welnotra.Domain.Repository.Models.Abstract
{
    /// <summary>
    /// A setting entry that also owns player settings (an APSetting): the account and each palette.
    /// </summary>
    public abstract class AccountOrPalette : SettingEntry
    {
        public APSettingId APSettingId { get; }

        /// <summary>
        /// Needs Repository to be set and to hold APSettingId.
        /// </summary>
        public APSetting APSetting => Repository.APSettings[APSettingId];

        protected AccountOrPalette(SettingId settingId, APSettingId apSettingId) : base(settingId)
        {
            APSettingId = apSettingId;
        }

        protected bool Equals(AccountOrPalette other) =>
            base.Equals(other) && APSettingId.Equals(other.APSettingId) && APSetting.Equals(other.APSetting);

        public override bool Equals(object obj) =>
            obj != null && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((AccountOrPalette)obj));

        public override int GetHashCode() => base.GetHashCode();
    }
}
