/*
 * Each value is the number its name gives, Fifth being 5; None is zero, the default.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer
{
	public enum Tuplet
	{
		None = 0,
		Third = 3,
		Fifth = 5,
		Sixth = 6,
		Seventh = 7,
		Ninth = 9,
		Eleventh = 11
	}
	
}
