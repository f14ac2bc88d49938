/*
 * Pairs a shared item id with a remote id string, as a repository entry whose Id is the shared
 * item id. Equality needs both parts to match, while the hash uses the id alone. This is
 * consistent, because equal items have equal ids.
 */
using System;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// An account's record of an item it shared, kept by version 4 accounts only; newer data
    /// reads and drops it.
    /// </summary>
    public class SharedItem : IEntry, IEquatable<SharedItem>
    {
        public SharedItemId SharedItemId { get; }
        public string RemoteId { get; }

        public Id Id => SharedItemId;
        public int Version => 1;

        public SharedItem(SharedItemId sharedItemId, string remoteId)
        {
            SharedItemId = sharedItemId;
            RemoteId = remoteId;
        }

        public bool Equals(SharedItem other) => other != null && SharedItemId.Equals(other.SharedItemId) && RemoteId == other.RemoteId;
        public override bool Equals(object obj) => obj is SharedItem other && Equals(other);
        public override int GetHashCode() => SharedItemId.GetHashCode();

        public void Serialize(IStreamWriter writer)
        {
            // The id is written as a tagged serializable and the remote id as a string.
            // Deserialize reads them back in the same order, for version 1 only.
            writer.WriteSerializable(SharedItemId);
            writer.Write(RemoteId);
        }

        public static SharedItem Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new SharedItem(reader.ReadSerializable<SharedItemId>(), reader.ReadString());
            throw new UnsupportedVersionException();
        }
    }
}
