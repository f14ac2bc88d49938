/*
 * Vibes Rock through Heart are 0 to 4; None is -1, so default(Vibe) is Rock.
 */
namespace Galvetix.Welnotra.Domain.Repository.Values
{
	public enum Vibe
	{
		None = -1,
		Rock = 0,
		Thumb = 1,
		Clap = 2,
		Fire = 3,
		Heart = 4
	}
}
