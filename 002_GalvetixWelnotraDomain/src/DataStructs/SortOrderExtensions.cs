/*
 * Display names for nine SortOrder values. Name indexes the Names table and throws
 * KeyNotFoundException for a value without an entry.
 */
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class SortOrderExtensions {
        
        /// <summary>
        /// Random is shown as "Chaos", and the two compound orders read as spaced words.
        /// </summary>
        public static readonly IReadOnlyDictionary<SortOrder, string> Names = new Dictionary<SortOrder, string>()
        {
            {SortOrder.Locked, "Locked"},
            {SortOrder.Ascending, "Ascending"},
            {SortOrder.Descending, "Descending"},
            {SortOrder.AscendingDescending, "Ascend Descend"},
            {SortOrder.DescendingAscending, "Descend Ascend"},
            {SortOrder.Random, "Chaos"},
            {SortOrder.OrderedChaos, "Ordered Chaos"},
            {SortOrder.Shuffle, "Shuffle"},
            {SortOrder.Sequence, "Sequence"}
        };
        
        public static string Name(this SortOrder midiSettingId) => SortOrderExtensions.Names[midiSettingId]; 
    }
}
