/*
 * Marker for anything that can be dispatched; each state's Reduce decides what it means.
 */
namespace Galvetix.Welnotra.Store
{
    public interface IAction {}
}
