/*
 * Gives a value a parent of the same kind and a settable Follow flag.
 */
namespace Galvetix.Welnotra.Domain.Repository.Values
{
	public interface IFollowValue
	{
		IFollowValue Parent { get; }
		bool Follow { get; set; }
	}
}
