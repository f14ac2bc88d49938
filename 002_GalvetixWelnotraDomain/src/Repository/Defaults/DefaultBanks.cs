using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;

namespace Galvetix.Welnotra.Domain.Repository.Defaults
{
    /// <summary>
    /// The built-in bank templates: one for each family of modes in Data.ScaleGroups, each mode on
    /// the cymatic of its degree (so the major bank has ionian on I, dorian on II and so on) and the
    /// other cymatics blank. Only the major bank is free.
    /// </summary>
    public static class DefaultBanks
    {
        private static readonly (BankTemplateId Id, Data.ScaleGroup Group, string Name, bool Free)[] _banks =
        {
            ("4b23a4f1-63ce-4bd2-82b9-57fba7265a5a", Data.ScaleGroup.ModesOfMajor, "Major", true),
            ("9bb1794a-3dd9-4459-84eb-f15cd6a04607", Data.ScaleGroup.ModesOfHarmonicMinor, "Harmonic Minor", false),
            ("26dad0b3-a675-47d4-99e3-0f15797a14e2", Data.ScaleGroup.ModesOfMelodicMinor, "Melodic Minor", false),
            ("feef544a-6902-47d0-9f6d-c063d0ff60d7", Data.ScaleGroup.ModesOfHarmonicMajor, "Harmonic Major", false),
        };

        /// <summary>
        /// New template objects each call, in the order above.
        /// </summary>
        public static IEnumerable<BankTemplate> Generate() => _banks.Select(b =>
        {
            var scales = Enumerable.Repeat(Scale.blank, 12).ToArray();
            foreach (var item in Data.ScaleGroups[b.Group]) scales[Data.DegreeValue[item.degree]] = item.scale;
            return new BankTemplate(b.Id, null, true, b.Free, b.Name, $"The modes of {b.Name.ToLower()}", new BankScales(scales));
        }).ToList();
    }
}
