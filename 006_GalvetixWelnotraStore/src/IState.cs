/*
 * Each state returns its successor for an action, keeping its own runtime type.
 */
namespace Galvetix.Welnotra.Store
{
    public interface IState
    {
        IState Reduce(IAction action);
    }
}
