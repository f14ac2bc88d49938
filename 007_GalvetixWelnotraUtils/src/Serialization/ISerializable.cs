namespace Galvetix.Welnotra.Utils.Serialization
{
    /// <summary>
    /// A type that the Serializer can write. Each one is registered under a tag with a static
    /// Deserialize(IStreamReader, int version) that reads back what Serialize wrote.
    /// </summary>
    public interface ISerializable
    {
        /// <summary>
        /// The version that Serialize writes; it is stored with the data and handed to the reader.
        /// </summary>
        int Version { get; }

        void Serialize(IStreamWriter writer);
    }
}
