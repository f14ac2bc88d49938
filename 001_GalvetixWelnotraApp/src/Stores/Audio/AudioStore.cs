/*
 * Store over an AudioState: it is built with the initial state, and AudioState and PreviousState
 * read the current and previous values through the base Get and GetPrevious.
 */
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Store;

namespace Galvetix.Welnotra.App.Stores.Audio
{
    public class AudioStore : Store<AudioStore>
    {
        public AudioState AudioState => Get<AudioState>();
        public AudioState PreviousState => GetPrevious<AudioState>();
        
        public AudioStore(AudioState state) : base(state)
        {
            
        }
    }
}
