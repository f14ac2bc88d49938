/*
 * Keeps a set of child views in step with a list of entries, matching them by Id. A subclass calls
 * Initialize once with a factory, then calls SetData with each new list. Views whose Id has gone
 * are destroyed, or hidden and kept when usePool is set. The remaining entries are updated,
 * revived from the pool or newly created, then reordered to match the list. Entries exposes only
 * the active views.
 */
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Presentation.Animation;
using Galvetix.Welnotra.Utils.Assertions;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.EntryGameObjectList
{
    public abstract class EntryGameObjectList : Animated
    {
        [SerializeField]
        protected Transform list;
        [SerializeField]
        protected bool usePool;
        
        /// <summary>
        /// Builds a view for one entry. Returning null skips that entry, and no view is tracked for
        /// it.
        /// </summary>
        protected delegate EntryGameObject EntryGameObjectFactory(IEntry entry);

        private EntryGameObjectFactory _factory;

        private readonly List<EntryGameObject> _objects = new List<EntryGameObject>();
        private readonly List<EntryGameObject> _pool = new List<EntryGameObject>();

        public IEnumerable<EntryGameObject> Entries => _objects;

        protected void Initialize(EntryGameObjectFactory factory)
        {
            list.ShouldNotBeNull();
            // The factory must still be unset here, so Initialize is meant to run once.
            _factory.ShouldBeNull("EntryGameObjectList is already initialized");

            _factory = factory;
        }

        protected void SetData(IEnumerable<IEntry> entries)
        {
            // The entries are materialized once because they are scanned for each existing view
            // and then walked by index.
            var entriesList = entries.ToList();
            // Removal runs first, so the lookups that follow see only views whose Id is still
            // wanted.
            DestroyOrPoolRemovedObjects(entriesList);
            UpdateOrAddEntries(entriesList);
        }
        
        private EntryGameObject Add(IEntry entry)
        {
            _factory.ShouldNotBeNull("EntryGameObjectList must be initialized first");

            var go = _factory.Invoke(entry);
            if (go != null)
            {
                _objects.Add(go);
            }
            return go;
        }

        private void DestroyOrPoolRemovedObjects(IReadOnlyCollection<IEntry> entries)
        {
            // Iterates over a copy because views are removed from _objects inside the loop.
            foreach (var ego in _objects.ToList())
            {
                if (entries.Any(entry => entry.Id.Equals(ego.Entry.Id)))
                {
                    continue;
                }
                _objects.Remove(ego);
                if (usePool)
                {
                    _pool.Add(ego);
                    ego.gameObject.SetActive(false);
                }
                else
                {
                    Destroy(ego.gameObject);
                }
            }
        }

        private EntryGameObject Find(List<EntryGameObject> objects, IEntry entry)
        {
            return objects.FirstOrDefault(o => o.Entry.Id.Equals(entry.Id));
        }
        
        private void UpdateOrAddEntries(IReadOnlyList<IEntry> entries)
        {
            for (var i = 0; i < entries.Count; i++)
            {
                var entry = entries[i];
                var existingGo = Find(_objects, entry);
                if (existingGo is not null)
                {
                    existingGo.Entry = entry;
                    // The sibling index is i + 1, so entries A and B land at indexes 1 and 2, and
                    // index 0 stays with whichever child already holds it.
                    existingGo.transform.SetSiblingIndex(i + 1);
                }
                else
                {
                    // A pooled view keeps its old Entry, so it is reused only when an entry with
                    // the same Id comes back.
                    var pooledGo = Find(_pool, entry); 
                    if (pooledGo is not null)
                    {
                        _pool.Remove(pooledGo);
                        _objects.Add(pooledGo);
                        pooledGo.gameObject.SetActive(true);
                        pooledGo.Entry = entry;
                        pooledGo.transform.SetSiblingIndex(i + 1);
                    }
                    else
                    {
                        // When the factory returns null, nothing is positioned and the entry gets
                        // no view.
                        Add(entry)?.transform.SetSiblingIndex(i + 1);
                    }
                }
            }
        }
    }
}
