using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.DataStructs
{
	// this enum has been set up so that we can use simple functions to sort.
	// Primarily we can use bitwise operators to figure out if it is Ascending (mask == 1),
	// Descending (mask == 2), or both. Then we can use the LinqExtensions MinBy and MaxBy functions
	// to actually get the required items.
	public enum SortOrder
	{
		/// <summary>
		/// Ascending and Descending take the single bits 1 and 2, so a mask of 3 holds both
		/// directions. The values from 4 up are not bit combinations, so mask tests give nothing
		/// for them.
		/// </summary>
		Locked = 0,
		Ascending = 1,
		Descending = 2,
		AscendingDescending = 3, // Ascending|Descending (clock-wise)
		DescendingAscending = 4, // Descending|Ascending (counter clockwise)
		Random = 5,
		OrderedChaos = 6,
		Shuffle = 7,
		Sequence = 8
	}
}
