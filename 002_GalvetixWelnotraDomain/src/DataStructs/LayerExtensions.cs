/*
 * Lists the concrete layers and names them. Layers holds Account, Palette, Bank and Cymatic in
 * that order and leaves out Any. Name returns display text and throws ArgumentOutOfRangeException
 * for undefined values.
 */
using System;
using System.Collections.Generic;

namespace Galvetix.Welnotra.Domain.DataStructs
{
    public static class LayerExtensions
    {
        public static IEnumerable<Layer> Layers = new List<Layer>()
        {
            Layer.Account,
            Layer.Palette,
            Layer.Bank,
            Layer.Cymatic
        };

        public static string Name(this Layer layer)
        {
            switch (layer)
            {
                case Layer.Account:
                    // Account is shown as "Global", not by its member name.
                    return "Global";
                case Layer.Palette:
                    return "Palette";
                case Layer.Bank:
                    return "Bank";
                case Layer.Cymatic:
                    return "Cymatic";
                case Layer.Any:
                    return "Any";
                default:
                    throw new ArgumentOutOfRangeException(nameof(layer), layer, null);
            }
        } 
    }
}
