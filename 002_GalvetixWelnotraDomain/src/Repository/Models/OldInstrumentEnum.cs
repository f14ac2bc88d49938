namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public partial class PresentationRepository
    {
        /// <summary>
        /// The instrument choice that version 1 stored last; it is only read to skip its bytes.
        /// </summary>
        private enum OldInstrumentEnum
        {
        }
    }
}
