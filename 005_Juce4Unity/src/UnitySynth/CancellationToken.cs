/*
 * Shared flag that CircleBuffer.Read polls while it waits, giving up once Cancel is true.
 */
namespace Juce4Unity.UnitySynth
{
    public class CancellationToken
    {
        public bool Cancel;
    }
}
