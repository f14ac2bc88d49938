/*
 * Exposes read-only reset flags and two integer capacity settings through getter-only properties.
 */
namespace Galvetix.Welnotra.App {
    public interface ICymasphereSettings {
        bool ResetLoginInfo { get; }
        bool ResetLocalDb { get; }
        bool ResetRemoteDb { get; }
        int TweenCapacity { get; }
        int SequenceCapacity { get; }
    }
}
