/*
 * Marks a serializable record that exposes an Id of its own.
 */
using System; using Galvetix.Welnotra.Domain.Repository.Models.Ids; using Galvetix.Welnotra.Utils.Serialization;
namespace Galvetix.Welnotra.Domain.Repository.Interface
{
	public interface IEntry : ISerializable
	{
		Id Id { get; }
	}
}
