/*
 * Names seventeen solfege syllables in ascending order, with raised and lowered forms side by
 * side, numbered from Do at zero.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.DataStructs
{
	public enum Solfege
	{
		Do,
		Di,
		Ra,
		Re,
		Ri,
		Me,
		Mi,
		Fa,
		Fi,
		Se,
		So,
		Si,
		Le,
		La,
		Li,
		Te,
		Ti
	}
}
