/*
 * Holds an immutable selection: a layer, an entry id whose type matches that layer, a lock flag
 * and the last id someone tried to select. Each change returns a new instance, or the same one
 * when nothing changes. Every construction path runs the public constructor's layer-to-id check.
 * When locked, the layer is fixed and a mismatching id is only recorded as the last attempt.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;

namespace Galvetix.Welnotra.App.Cells
{
  public class SelectedEntry : IEquatable<SelectedEntry>
  {
    public bool              Locked           { get; }
    public Layer             Layer            { get; }
    public SettingEntryId    SelectedEntryId  { get; }
    public SettingEntryId    LastSetAttemptId { get; }

    /// <summary>
    /// LastSetAttemptId starts equal to the selection. A listed layer with an id of another kind
    /// throws, while layers outside the four pass unchecked.
    /// </summary>
    public SelectedEntry(bool locked, Layer layer, SettingEntryId selectedEntryId)
    {
      Locked          = locked;
      Layer           = layer;
      SelectedEntryId = selectedEntryId;

      LastSetAttemptId = selectedEntryId;
      switch (Layer)
      {
        case Layer.Account when SelectedEntryId is AccountId : break;
        case Layer.Palette when SelectedEntryId is PaletteId : break;
        case Layer.Bank when SelectedEntryId is BankId : break;
        case Layer.Cymatic when SelectedEntryId is CymaticId : break;
        case Layer.Account                                   :
        case Layer.Palette                                   :
        case Layer.Bank                                      :
        case Layer.Cymatic                                   : throw new InvalidOperationException("Layer and EntryId must match");
      }
    }

    public SelectedEntry SetLastSetAttemptId(SettingEntryId lastSetAttemptId) =>
        new SelectedEntry(Locked, Layer, SelectedEntryId, lastSetAttemptId);

    /// <summary>
    /// Validates through the public constructor first, then overwrites the LastSetAttemptId it set,
    /// so a pending attempt can differ from the selection.
    /// </summary>
    private SelectedEntry(bool locked, Layer layer, SettingEntryId selectedEntryId, SettingEntryId lastSetAttemptId) :
        this(locked, layer, selectedEntryId) { LastSetAttemptId = lastSetAttemptId; }

    public SelectedEntry SetLayer(Layer layer, SettingEntryId? id = null)
    {
      Repository  repository = Db.Cells.Repository.Value;
      SettingEntryId selectedEntryId  = id ?? SelectedEntryId;
      Layer       selectedLayer   = layer;

      // This is a fallback chain. Cymatic without a cymatic id tries the last selected cymatic,
      // else drops to Bank. Bank likewise tries the last bank, else drops to Palette. For example,
      // with no stored cymatic or bank, a Cymatic request ends at Palette with the repository's
      // active palette id.
      if(selectedLayer == Layer.Cymatic && !(selectedEntryId is CymaticId))
      {
        selectedEntryId = PDb.Cells.LastSelectedCymatic.Value?.CymaticId;
        if(null == selectedEntryId) selectedLayer = Layer.Bank;
      }
      if(selectedLayer == Layer.Bank && !(selectedEntryId is BankId))
      {
        selectedEntryId = PDb.Cells.LastSelectedBank.Value?.BankId;
        if(null == selectedEntryId) selectedLayer = Layer.Palette;
      }
      if(selectedLayer == Layer.Palette && !(selectedEntryId is PaletteId))
      {
        selectedEntryId = repository.ActivePalette.PaletteId;
      }
      if(selectedLayer == Layer.Account && !(selectedEntryId is AccountId))
      {
        selectedEntryId = repository.Account.AccountId;
      }

      // Returns this only when the layer, selection and last attempt are all unchanged. The
      // Account layer always yields a new instance.
      if  (selectedLayer != Layer.Account 
           && selectedLayer == Layer && Equals(selectedEntryId, SelectedEntryId) && Equals(selectedEntryId, LastSetAttemptId))
        return this;

      return new SelectedEntry(Locked, selectedLayer, selectedEntryId, selectedEntryId);
    }

    public SelectedEntry SetLocked(bool locked)
    {
      return locked != Locked 
          ? new SelectedEntry(locked, Layer, SelectedEntryId, LastSetAttemptId) 
          : this;
    }
    public SelectedEntry SetSelectedEntryId(SettingEntryId id)
    {
      if(id == null) return this;

      // An id of the wrong kind leaves the locked selection untouched and is stored only as the
      // last attempt.
      if(Locked)
      {
        bool matchesLayer;
        switch (Layer)
        {
          case Layer.Account : matchesLayer = id is AccountId; break;
          case Layer.Palette : matchesLayer = id is PaletteId; break;
          case Layer.Bank    : matchesLayer = id is BankId;    break;
          case Layer.Cymatic : matchesLayer = id is CymaticId; break;
          default            : matchesLayer = true;            break;
        }
        if(!matchesLayer) return new SelectedEntry(Locked, Layer, SelectedEntryId, id);
      }
      
      // Otherwise the layer follows the id's type, and the public constructor also makes the id
      // the last attempt. Unknown id types throw.
      switch ((object) id)
      {
        case AccountId account :
          return new SelectedEntry(Locked, Layer.Account, id);
        case PaletteId palette :
          return new SelectedEntry(Locked, Layer.Palette, id);
        case BankId bank :
          return new SelectedEntry(Locked, Layer.Bank, id);
        case CymaticId cymatic :
          return new SelectedEntry(Locked, Layer.Cymatic, id);
        default :
          throw new ArgumentOutOfRangeException(nameof(id));
      }
    }
    public bool Equals(SelectedEntry? other)
    {
      if(other is null) return false;
      if(ReferenceEquals(this,other)) return true;
      return Locked == other.Locked && Layer == other.Layer && SelectedEntryId.Equals(other.SelectedEntryId) && LastSetAttemptId.Equals(other.LastSetAttemptId);
    }

    public override bool Equals(object? obj)
    {
      if(obj is null)                return false;
      if(ReferenceEquals(this, obj)) return true;
      if(obj.GetType() != GetType()) return false;
      return Equals((SelectedEntry) obj);
    }

    /// <summary>
    /// Only Locked, Layer and SelectedEntryId are hashed, a subset of what Equals compares, so
    /// equal instances still hash alike. The unchecked block lets the products wrap on overflow.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = Locked.GetHashCode();
        hashCode = (hashCode * 397) ^ (int) Layer;
        hashCode = (hashCode * 397) ^ SelectedEntryId.GetHashCode();
        return hashCode;
      }
    }
  }
}
