/*
 * Layer levels; LayerExtensions.Layers lists every member except Any.
 */
namespace Galvetix.Welnotra.Domain.DataStructs
{
    public enum Layer
    {
        Account,
        Palette,
        Bank,
        Cymatic,
        Any
    }
}
