/*
 * Animated view bound to one entry. Assigning Entry stores the entry and at once calls the
 * subclass's UpdateUI, so every assignment refreshes the display, even one that passes the same
 * entry again.
 */
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Presentation.Animation;

namespace Galvetix.Welnotra.Presentation.EntryGameObjectList
{
    public abstract class EntryGameObject : Animated
    {
        private IEntry _entry;

        public IEntry Entry {
            get
            {
                return _entry;
            }
            set
            {
                _entry = value;
                UpdateUI();
            }
        }

        protected abstract void UpdateUI();
    }
}
