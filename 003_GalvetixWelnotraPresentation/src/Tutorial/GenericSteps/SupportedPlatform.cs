/*
 * Enumerates platform groups and single platforms, from All to OSX.
 */
namespace Galvetix.Welnotra.Presentation.Tutorial.GenericSteps {
    public enum SupportedPlatform {
        All,
        Desktop,
        iOSOrDesktop,
        iOS,
        Android,
        Windows,
        OSX
    }
}
