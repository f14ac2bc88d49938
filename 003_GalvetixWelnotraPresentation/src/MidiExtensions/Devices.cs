/*
 * Process-wide device registry, created once as the desktop implementation.
 */
namespace Galvetix.Welnotra.Presentation.MidiExtensions
{
    public static class Devices
    {
        public static IDevices Instance { get; } = new DesktopDevices();
    }
}
