/*
 * Possible answers from a modal prompt: cancel, confirm, or a third, optional choice.
 */
namespace Galvetix.Welnotra.Presentation {
    public enum WindowInputResult {
        Cancel, 
        Confirm, 
        Optional
    }
}
