/*
 * Names voice-leading modes; BestChoice is zero, so it is the default value of an unset field.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.DataStructs
{
	

	public enum VoiceLeadMode
	{
		BestChoice,
		SimilarUp,
		SimilarDown,
		ObliqueUp,
		ObliqueDown
	}
}
