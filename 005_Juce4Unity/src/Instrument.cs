namespace Juce4Unity
{
    /// <summary>
    /// An instrument loaded into the sampler: its name and the full path of its file.
    /// </summary>
    public struct Instrument
    {
        public string Name { get; }
        public string Path { get; }

        public Instrument(string name, string fullPath)
        {
            Name = name;
            Path = fullPath;
        }
    }
}
