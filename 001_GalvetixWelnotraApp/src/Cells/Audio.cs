/*
 * Exposes the audio store through cells. Each action pushed into the sink is dispatched to the
 * store, and the mapped cell then reads back the store's audio state.
 */
using Galvetix.Welnotra.App.Stores.Audio;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Store;

namespace Galvetix.Welnotra.App.Cells
{
    public static class Audio
	{
		public static AudioCells Cells => Services.Get<AudioCells>();
	}

	public class AudioCells
	{
		public CellSink<IAction> ActionToDispatch { get; }
    public Cell<AudioState> State { get; }

    public AudioCells(CellTree tree, AudioStore store)
    {
      ActionToDispatch = new CellSink<IAction>(tree, null, (_, _) => false);
      State = ActionToDispatch.Map<AudioState, IAction>(action =>
      {
        // The sink starts with null, so the first mapping only reads the current state and
        // dispatches nothing.
        if (action != null)
        {
          store.Dispatch(action);
        }

        return store.AudioState;
      }, (_, _) => false);
    }
  }
}
