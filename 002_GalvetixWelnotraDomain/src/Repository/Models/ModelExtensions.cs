/*
 * Finds the position of an entry in a sequence by comparing Id values with Equals instead of
 * object identity; the entry overload forwards to the Id overload.
 */
using System;
using System.Collections.Generic;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Utils.Enumerable;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public static class ModelExtensions
    {
        public static int IndexOfId(this IEnumerable<IEntry> entries, IEntry entry) => entries.IndexOfId(entry.Id);

        public static int IndexOfId(this IEnumerable<IEntry> entries, Ids.Id id) =>
            entries.FindIndex(e => e.Id.Equals(id));
    }
}
