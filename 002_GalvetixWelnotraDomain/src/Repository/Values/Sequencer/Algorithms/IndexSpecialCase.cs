namespace Galvetix.Welnotra.Domain.Repository.Values.Sequencer.Algorithms
{
    /// <summary>
    /// Entries of a custom sequence that name no upper voice: the bass (written "b"; the value of
    /// Sequencer.BassMidi) and a rest.
    /// </summary>
    public enum IndexSpecialCase
    {
        Bass = -2,
        Rest = -1
    }
}
