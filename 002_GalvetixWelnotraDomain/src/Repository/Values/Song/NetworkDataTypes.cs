/*
 * Assigns network data kinds the int codes 0 through 8; being const, their values are copied into
 * any code that uses them.
 */
namespace Galvetix.Welnotra.Domain.Repository.Values.Song
{
	public static class NetworkDataTypes
	{
		public const int SongData = 0;
		public const int CymaticSelection = 1;
		public const int SongListData = 2;
		public const int AddSong = 3;
		public const int DeleteSong = 4;
		public const int ChangeSong = 5;
		public const int Recording = 6;
		public const int CymaticOrStopPressed = 7;
		public const int BPMBeatsPlaying = 8;
	}
}
