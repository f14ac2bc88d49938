/*
 * Adds to an entry what sharing uses: a settable remote id, a fixed ShareableId, an editable name
 * and description, and a typed Clone.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Interface
{
	public interface IShareableEntry : IEntry
	{
		string RemoteId { get; set; }
		ShareableId ShareableId { get; }

		string Name { get; set; }
		string Description { get; set; }

		IShareableEntry Clone();
	}
}
