/*
 * Exposes an indexable, countable sequence of ids of type T with no mutators, equatable to another
 * such list and serializable.
 */
using System; using System.Collections; using System.Collections.Generic; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values
{
	public interface IDList<T> : IEnumerable<T>, IEquatable<IDList<T>>, ISerializable where T : Id
	{
		T this[int index] { get; }

		int Count { get; }
		int IndexOf(T id);
	}
}
