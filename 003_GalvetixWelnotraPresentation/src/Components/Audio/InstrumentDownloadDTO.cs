/*
 * Holds one instrument download entry as JSON-serialized fields and gives it value equality, so
 * entries with the same lite flag, name, oldName, url and volumeOffset compare equal and hash
 * alike.
 */
#nullable enable

using System;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Presentation.Components.Audio {
	public class InstrumentDownloadDTO: IEquatable<InstrumentDownloadDTO> {
		[JsonProperty] public bool lite;
		[JsonProperty] public string name;
		[JsonProperty] public string? oldName;
		[JsonProperty] public string? url;
		[JsonProperty] public int volumeOffset;

		public bool Equals(InstrumentDownloadDTO? other) {
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return url == other.url && name == other.name && oldName == other.oldName && lite == other.lite &&
				volumeOffset == other.volumeOffset;
		}

		public override bool Equals(object? obj) {
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// An exact runtime type match is required, so an instance of a derived class never
			// equals a base instance through this overload.
			if (obj.GetType() != GetType()) return false;
			return Equals((InstrumentDownloadDTO)obj);
		}

		public override int GetHashCode() {
			// Overflow from the repeated multiplications wraps instead of throwing.
			unchecked {
				var hashCode = url!.GetHashCode();
				// Multiplying the running hash by 397 before XOR-ing in each field makes field
				// order matter.
				hashCode = (hashCode * 397) ^ name!.GetHashCode();
				// A null oldName contributes 0, which agrees with Equals treating two null
				// oldNames as equal.
				hashCode = (hashCode * 397) ^ (oldName != null ? oldName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ lite.GetHashCode();
				hashCode = (hashCode * 397) ^ volumeOffset;
				return hashCode;
			}
		}
	}
}
