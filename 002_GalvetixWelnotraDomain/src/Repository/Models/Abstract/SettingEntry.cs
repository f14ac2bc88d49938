using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models.Abstract
{
    /// <summary>
    /// An entry (account, palette, bank or cymatic) whose chord settings live in the repository's
    /// Settings under SettingId.
    /// </summary>
    public abstract class SettingEntry : IEntry
    {
        private readonly SettingId _settingId;

        protected SettingEntry(SettingId settingId)
        {
            _settingId = settingId;
        }

        public virtual SettingId SettingId => _settingId;

        public virtual Repository Repository { get; set; }

        /// <summary>
        /// Needs Repository to be set and to hold SettingId.
        /// </summary>
        public Setting Setting => Repository.Settings[SettingId];

        public SettingEntryId SettingEntryId => (SettingEntryId)Id;

        public abstract Id Id { get; }
        public abstract int Version { get; }
        public abstract void Serialize(IStreamWriter writer);

        /// <summary>
        /// Compares the settings themselves too, through both repositories, so a changed setting
        /// makes its entry (and the repository holding it) differ.
        /// </summary>
        protected bool Equals(SettingEntry other) =>
            Id.Equals(other.Id) && SettingId.Equals(other.SettingId) && Setting.Equals(other.Setting);

        public override bool Equals(object obj) =>
            obj != null && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((SettingEntry)obj));

        public override int GetHashCode() => Id.GetHashCode();
    }
}
