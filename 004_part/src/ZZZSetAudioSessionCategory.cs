using UnityEngine;

public class ZZZSetAudioSessionCategory : MonoBehaviour
{
    /// <summary>
    /// Stored but read nowhere in this class, since Start is empty.
    /// </summary>
    public AudioSessionCategory audioSessionCategory;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    public enum AudioSessionCategory
    {
        SoloAmbient = 0,
        Playback = 1
    }
    
    /// <summary>
    /// Always returns false without reading the category, so callers must treat a mode as never
    /// applied.
    /// </summary>
    public bool SetAudioSessionCategory(AudioSessionCategory category)
    {
        return false;
    }
}
