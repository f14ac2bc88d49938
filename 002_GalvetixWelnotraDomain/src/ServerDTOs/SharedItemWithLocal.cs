/*
 * Pairs a share fetched from the server with the matching local entry, either of which may be
 * missing, and works out which sync action applies. The flags compare the local entry with the
 * entry deserialized inside the remote share. Together with ownership, they decide whether the
 * item should be uploaded or downloaded. Title, description and type code take remote data first
 * and fall back to local data.
 */
using System;
using JetBrains.Annotations;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;

#nullable enable

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    
    
    public class SharedItemWithLocal : IEquatable<SharedItemWithLocal>
    {
        [CanBeNull] public ShareDTO     RemoteData { get; }
        [CanBeNull] public IShareableEntry LocalData  { get; }

        public bool IsRemote => RemoteData != null;

        public bool HasLocal => LocalData != null;

        /// <summary>
        /// A local entry with no remote share counts as changed, since it is then compared against
        /// null.
        /// </summary>
        public bool HasChanged => LocalData != null && !Equals(LocalData, RemoteData?.ShareableEntry);
        public bool Owned { get; }

        /// <summary>
        /// Only owned items upload, and only when the server has no copy or the local entry
        /// differs; owned with a remote share but no local entry gives HasChanged false, so no
        /// upload.
        /// </summary>
        public bool Upload   => Owned && (!IsRemote || HasChanged);
        /// <summary>
        /// Download is offered for any remote item lacking a local entry, whether owned or not.
        /// </summary>
        public bool Download => IsRemote && !HasLocal;

        /// <summary>
        /// Local values are used only when there is no remote share or its field is null; an empty
        /// string results when both are missing.
        /// </summary>
        public string Title       => RemoteData?.title       ?? LocalData?.Name        ?? string.Empty;
        public string Description => RemoteData?.description ?? LocalData?.Description ?? string.Empty;

        public SharedItemWithLocal([CanBeNull] ShareDTO remoteData, [CanBeNull] IShareableEntry localData, bool owned)
        {
            RemoteData = remoteData;
            LocalData  = localData;
            Owned      = owned;
        }

        public bool Equals(SharedItemWithLocal? other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (RemoteData?.Equals(other.RemoteData) ?? false)
                   && (LocalData?.Equals(other.LocalData) ?? false)
                   && Owned == other.Owned;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SharedItemWithLocal)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing, while 397
            // mixes the three parts.
            unchecked
            {
                var hashCode = RemoteData != null ? RemoteData.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (LocalData != null ? LocalData.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Owned.GetHashCode();
                return hashCode;
            }
        }

        public int DataType
        {
            get
            {
                // The remote code wins even when a local entry is also present.
                if (RemoteData is { } remote)
                {
                    return remote.dataType;
                }

                // Maps the local model type back to a ShareDTO code; -1 means there is no local
                // entry or its type has no code.
                return LocalData switch
                {
                    Snapshot _ => ShareDTO.SnapshotType,
                    BankTemplate _ => ShareDTO.BankType,
                    Theme _ => ShareDTO.ThemeType,
                    _ => -1
                };
            }
        }
    }
}
