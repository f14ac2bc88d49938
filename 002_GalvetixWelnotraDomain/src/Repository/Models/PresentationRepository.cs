/*
 * Holds one device's presentation settings (toggle flags, instrument path and volume, two
 * display-type enums and two collections of shareable entries) and converts them to and from a
 * versioned binary stream. Serialize always writes the version-17 layout. Deserialize accepts
 * versions 1 through 17: each branch reads exactly the fields that version stored, in stored
 * order, and fills the rest with fixed defaults, partly through the ConstructV10 and ConstructV11
 * helpers. Transformer adjusts an already-read object for version 12. Clone and the copy
 * constructor produce a copy whose entry collections hold cloned entries.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.EntryCollection;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
  public partial class PresentationRepository : IRepository, ISerializable, IEquatable<PresentationRepository>
  {
    /// <summary>
    /// Volume used by Default and by the version 1–4 branches, whose layouts store no volume.
    /// </summary>
    private const int DefaultVolume = 80;

    /// <summary>
    /// Default fills this with a fresh Guid. GetHashCode hashes only this property.
    /// </summary>
    public Guid DeviceId { get; set; }
    public bool SynthEnabled { get; set; }
    public string ActiveInstrumentPath { get; set; }
    public int InstrumentVolume { get; set; }
    public bool ShowDashboard { get; set; }
    public bool ShowSidebar { get; set; }
    public bool ShowTutorialWindowOnStart { get; set; }
    public string DAWSyncDevice { get; set; }
    public PianoDisplayType PianoDisplayType { get; set; }
    public InterfaceDisplayType InterfaceDisplayType { get; set; }
    public bool ShowInitialThemeSelection { get; set; }
    public bool InterstitialDegreeChange { get; set; }
    public bool InterstitialDashboard { get; set; }
    /// <summary>
    /// Getter-only, so it can only be replaced through a constructor. Callers change its contents
    /// rather than the collection itself.
    /// </summary>
    public Collection<ShareableId, IShareableEntry> Subscriptions { get; }
    public Collection<ShareableId, IShareableEntry> Uploaded { get; }
    /// <summary>
    /// Matches the layout Serialize writes. If a field is added or reordered, raise this number and
    /// add a Deserialize branch for it, keeping the existing branches so older streams still load.
    /// </summary>
    public int Version => 17;

    /// <summary>
    /// Assigns every argument unchanged, with no validation. Default, the copy constructor and
    /// Deserialize all build instances through here.
    /// </summary>
    private PresentationRepository(
      Guid deviceId,
      bool synthEnabled,
      string activeInstrumentPath,
      int instrumentVolume,
      bool showDashboard,
      bool showSidebar,
      bool showTutorialWindowOnStart,
      string dawSyncDevice,
      PianoDisplayType pianoDisplayType,
      InterfaceDisplayType interfaceDisplayType,
      bool showInitialThemeSelection,
      bool interstitialDegreeChange,
      bool interstitialDashboard,
      Collection<ShareableId, IShareableEntry> subscriptions,
      Collection<ShareableId, IShareableEntry> uploaded
    )
    {
      DeviceId = deviceId;
      SynthEnabled = synthEnabled;
      ActiveInstrumentPath = activeInstrumentPath;
      InstrumentVolume = instrumentVolume;
      ShowDashboard = showDashboard;
      ShowSidebar = showSidebar;
      ShowTutorialWindowOnStart = showTutorialWindowOnStart;
      DAWSyncDevice = dawSyncDevice;
      InterstitialDegreeChange = interstitialDegreeChange;
      InterstitialDashboard = interstitialDashboard;
      PianoDisplayType = pianoDisplayType;
      InterfaceDisplayType = interfaceDisplayType;
      ShowInitialThemeSelection = showInitialThemeSelection;
      Subscriptions = subscriptions;
      Uploaded = uploaded;
    }

    /// <summary>
    /// Scalar and string values are copied directly. Each Subscriptions and Uploaded entry is
    /// cloned into a new collection, so changing the copy's collections or entries does not touch
    /// the source.
    /// </summary>
    public PresentationRepository(PresentationRepository other)
      : this(
        other.DeviceId,
        other.SynthEnabled,
        other.ActiveInstrumentPath,
        other.InstrumentVolume,
        other.ShowDashboard,
        other.ShowSidebar,
        other.ShowTutorialWindowOnStart,
        other.DAWSyncDevice,
        other.PianoDisplayType,
        other.InterfaceDisplayType,
        other.ShowInitialThemeSelection,
        other.InterstitialDegreeChange,
        other.InterstitialDashboard,
        new Collection<ShareableId, IShareableEntry>(other.Subscriptions.Select(s => s.Clone())),
        new Collection<ShareableId, IShareableEntry>(other.Uploaded.Select(s => s.Clone()))
      )
    {
    }

    /// <summary>
    /// Compares all fifteen properties. Strings are compared by value with ==, and the two
    /// collections use Collection.Equals, so the comparison includes whatever rule that type
    /// applies to its entries.
    /// </summary>
    public bool Equals(PresentationRepository other) =>
      this.DeviceId.Equals(other.DeviceId) &&
      this.SynthEnabled == other.SynthEnabled &&
      this.InstrumentVolume == other.InstrumentVolume &&
      this.ActiveInstrumentPath == other.ActiveInstrumentPath &&
      this.ShowDashboard == other.ShowDashboard &&
      this.ShowSidebar == other.ShowSidebar &&
      this.ShowTutorialWindowOnStart == other.ShowTutorialWindowOnStart &&
      this.DAWSyncDevice == other.DAWSyncDevice &&
      this.PianoDisplayType == other.PianoDisplayType &&
      this.InterfaceDisplayType == other.InterfaceDisplayType &&
      this.ShowInitialThemeSelection == other.ShowInitialThemeSelection &&
      this.InterstitialDegreeChange == other.InterstitialDegreeChange &&
      this.InterstitialDashboard == other.InterstitialDashboard &&
      this.Subscriptions.Equals(other.Subscriptions) &&
      this.Uploaded.Equals(other.Uploaded)
    ;

    /// <summary>
    /// Deep copy through the copy constructor, returned as IRepository.
    /// </summary>
    public IRepository Clone() => new PresentationRepository(this);

    /// <summary>
    /// Writes the version-17 field order. It must stay in step with the version-17 branch of
    /// Deserialize, or every later read shifts onto the wrong bytes.
    /// </summary>
    public void Serialize(IStreamWriter writer)
    {
      writer.Write(this.DeviceId);
      writer.Write(this.SynthEnabled);
      writer.Write(this.ActiveInstrumentPath);
      writer.Write(this.InstrumentVolume);
      writer.Write(this.ShowDashboard);
      writer.Write(this.ShowSidebar);
      writer.Write(this.ShowTutorialWindowOnStart);
      writer.Write(this.DAWSyncDevice);
      writer.Write(this.PianoDisplayType);
      writer.Write(this.InterfaceDisplayType);
      writer.Write(this.ShowInitialThemeSelection);
      writer.Write(this.InterstitialDegreeChange);
      writer.Write(this.InterstitialDashboard);
      // The collections go last, through the ISerializable path rather than scalar writes, and are
      // read back with ReadSerializable.
      writer.WriteSerializable(this.Subscriptions);
      writer.WriteSerializable(this.Uploaded);
    }

    /// <summary>
    /// Starting state for a new device: a new random DeviceId, synth on, no active instrument,
    /// volume 80, dashboard and sidebar hidden, tutorial window and the three first-run flags on,
    /// the fixed sync-device name also used by older branches, ChordTone and Cymatic display, and
    /// empty collections.
    /// </summary>
    public static PresentationRepository Default() =>
      new PresentationRepository(
        Guid.NewGuid(),
        true,
        null,
        DefaultVolume,
        false,
        false,
        true,
        "Cymasphere",
        PianoDisplayType.ChordTone,
        InterfaceDisplayType.Cymatic,
        true,
        true,
        true,
        new Collection<ShareableId, IShareableEntry>(),
        new Collection<ShareableId, IShareableEntry>()
      );

    /// <summary>
    /// Post-read adjustment keyed on the stored version. The cast throws InvalidCastException for
    /// any other ISerializable type. Only version 12 changes anything: it turns the dashboard and
    /// sidebar flags off whatever was read. Every other version leaves the object untouched.
    /// </summary>
    public static void Transformer(ISerializable data, int version)
    {
      var obj = (PresentationRepository) data;

      if (version == 12)
      {
        obj.ShowDashboard = false;
        obj.ShowSidebar = false;
      }
    }

    /// <summary>
    /// Selects the branch for the stored version. C# evaluates named arguments in the order they
    /// are written, so each call's reads run top to bottom and match the stream order. A version
    /// with no branch, such as 0 or 18, throws UnsupportedVersionException.
    /// </summary>
    public static PresentationRepository Deserialize(IStreamReader reader, int version)
    {
      if (version == 17)
      {
        // Reads the full current layout, the exact mirror of Serialize.
        return new PresentationRepository(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          pianoDisplayType: reader.ReadEnum<PianoDisplayType>(),
          interfaceDisplayType: reader.ReadEnum<InterfaceDisplayType>(),
          showInitialThemeSelection: reader.ReadBool(),
          interstitialDegreeChange: reader.ReadBool(),
          interstitialDashboard: reader.ReadBool(),
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 16 did not store the two interstitial flags, so both are set to true without
      // reading. Reading them here would pull bytes that belong to the subscriptions collection.
      if (version == 16)
      {
        return new PresentationRepository(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          pianoDisplayType: reader.ReadEnum<PianoDisplayType>(),
          interfaceDisplayType: reader.ReadEnum<InterfaceDisplayType>(),
          showInitialThemeSelection: reader.ReadBool(),
          interstitialDegreeChange: true,
          interstitialDashboard: true,
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 15 also lacks the theme-selection flag, which is set to true.
      if (version == 15)
      {
        return new PresentationRepository(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          pianoDisplayType: reader.ReadEnum<PianoDisplayType>(),
          interfaceDisplayType: reader.ReadEnum<InterfaceDisplayType>(),
          showInitialThemeSelection: true,
          interstitialDegreeChange: true,
          interstitialDashboard: true,
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 14 additionally lacks the interface display type, which defaults to Cymatic.
      if(version == 14)
      {
        return new PresentationRepository(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          pianoDisplayType: reader.ReadEnum<PianoDisplayType>(),
          interfaceDisplayType: InterfaceDisplayType.Cymatic,
          showInitialThemeSelection: true,
          interstitialDegreeChange: true,
          interstitialDashboard: true,
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }
      
      // Versions 12 and 13 share one layout with no piano display type, so ChordTone is used.
      // Transformer still distinguishes version 12 afterwards.
      if (version == 12 || version == 13)
      {
        return new PresentationRepository(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          pianoDisplayType: PianoDisplayType.ChordTone,
          interfaceDisplayType: InterfaceDisplayType.Cymatic,
          showInitialThemeSelection: true,
          interstitialDegreeChange: true,
          interstitialDashboard: true,
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 11 stored an instruments path between the synth flag and the active path. It is
      // read so the stream stays aligned, and ConstructV11 then drops it.
      if (version == 11)
      {
        return ConstructV11(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 10 also stored a free-tutorial flag before the tutorial-window flag. It is read to
      // consume its bytes and is not kept by ConstructV10.
      if (version == 10)
      {
        return ConstructV10(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showFreeTutorial: reader.ReadBool(),
          showTutorialWindowOnStart: reader.ReadBool(),
          dawSyncDevice: reader.ReadString(),
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Same layout as version 10, but both tutorial flags are still read to advance the stream
      // and then forced to true whatever they held.
      if (version == 9)
      {
        return ConstructV10(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showFreeTutorial: reader.ReadBool() ? true : true,
          showTutorialWindowOnStart: reader.ReadBool() ? true : true,
          dawSyncDevice: reader.ReadString(),
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 8 stored no sync device, so the fixed default name is used instead of a read.
      if (version == 8)
      {
        return ConstructV10(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showFreeTutorial: reader.ReadBool() ? true : true,
          showTutorialWindowOnStart: reader.ReadBool() ? true : true,
          dawSyncDevice: "Cymasphere",
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>()
        );
      }

      // Version 7 had no uploaded collection, so an empty one is supplied.
      if (version == 7)
      {
        var obj = ConstructV10(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showFreeTutorial: reader.ReadBool() ? true : true,
          showTutorialWindowOnStart: reader.ReadBool() ? true : true,
          dawSyncDevice: "Cymasphere",
          subscriptions: reader.ReadSerializable<Collection<ShareableId, IShareableEntry>>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
        
        // A list of ShareableId follows the subscriptions in this layout. It is read only to
        // consume it and is thrown away; it must be read after the subscriptions to match stream
        // order.
        reader.ReadListSerializable<ShareableId>();
        
        return obj;
      }

      // Version 6 stored neither collection, so both start empty.
      if (version == 6)
      {
        return ConstructV10(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showFreeTutorial: reader.ReadBool() ? true : true,
          showTutorialWindowOnStart: reader.ReadBool() ? true : true,
          dawSyncDevice: "Cymasphere",
          subscriptions: new Collection<ShareableId, IShareableEntry>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
      }

      // Version 5 ends after the sidebar flag. The tutorial window is turned on and the
      // sync-device default is used.
      if (version == 5)
      {
        return ConstructV11(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: reader.ReadInt(),
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: true,
          dawSyncDevice: "Cymasphere",
          subscriptions: new Collection<ShareableId, IShareableEntry>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
      }

      // Version 4 has no stored volume, so 80 is used and the dashboard and sidebar flags are read
      // directly after the active path.
      if (version == 4)
      {
        return ConstructV11(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: DefaultVolume,
          showDashboard: reader.ReadBool(),
          showSidebar: reader.ReadBool(),
          showTutorialWindowOnStart: true,
          dawSyncDevice: "Cymasphere",
          subscriptions: new Collection<ShareableId, IShareableEntry>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
      }

      // Version 3 stored only the device id, synth flag and both paths. The dashboard and sidebar
      // are shown by default here, unlike in Default.
      if (version == 3)
      {
        return ConstructV11(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: reader.ReadString(),
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: DefaultVolume,
          showDashboard: true,
          showSidebar: true,
          showTutorialWindowOnStart: true,
          dawSyncDevice: "Cymasphere",
          subscriptions: new Collection<ShareableId, IShareableEntry>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
      }

      // Version 2 had no instruments path, so only the active path is read after the synth flag.
      if (version == 2)
      {
        return ConstructV11(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: null,
          activeInstrumentPath: reader.ReadString(),
          instrumentVolume: DefaultVolume,
          showDashboard: true,
          showSidebar: true,
          showTutorialWindowOnStart: true,
          dawSyncDevice: "Cymasphere",
          subscriptions: new Collection<ShareableId, IShareableEntry>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
      }

      // Version 1 stored the device id, the synth flag and then one enum value. The instrument
      // paths are left null.
      if (version == 1)
      {
        var obj = ConstructV11(
          deviceId: reader.ReadGuid(),
          synthEnabled: reader.ReadBool(),
          instrumentsPath: null,
          activeInstrumentPath: null,
          instrumentVolume: DefaultVolume,
          showDashboard: true,
          showSidebar: true,
          showTutorialWindowOnStart: true,
          dawSyncDevice: "Cymasphere",
          subscriptions: new Collection<ShareableId, IShareableEntry>(),
          uploaded: new Collection<ShareableId, IShareableEntry>()
        );
        // Consumes the trailing enum so the reader ends past this object. The value is not used.
        reader.ReadEnum<OldInstrumentEnum>();
        return obj;
      }

      throw new UnsupportedVersionException();
    }

    /// <summary>
    /// Null gives false and the same reference gives true. The exact runtime-type check means an
    /// instance of a derived type is never equal to a base instance. Everything else goes to the
    /// typed field-by-field comparison.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((PresentationRepository) obj);
    }

    /// <summary>
    /// Objects that are equal always share a DeviceId and so a hash. Instances with the same id but
    /// different settings share a hash while comparing unequal, which hashing permits.
    /// </summary>
    public override int GetHashCode() => this.DeviceId.GetHashCode();

    /// <summary>
    /// Adapter for the version 6–10 layouts. It takes the extra showFreeTutorial flag so callers
    /// can pass what they read, does not forward it, and passes everything else to ConstructV11.
    /// </summary>
    private static PresentationRepository ConstructV10(
      Guid deviceId,
      bool synthEnabled,
      string instrumentsPath,
      string activeInstrumentPath,
      int instrumentVolume,
      bool showDashboard,
      bool showSidebar,
      bool showFreeTutorial,
      bool showTutorialWindowOnStart,
      string dawSyncDevice,
      Collection<ShareableId, IShareableEntry> subscriptions,
      Collection<ShareableId, IShareableEntry> uploaded
    ) =>
      ConstructV11(
        deviceId: deviceId,
        synthEnabled: synthEnabled,
        instrumentsPath: instrumentsPath,
        activeInstrumentPath: activeInstrumentPath,
        instrumentVolume: instrumentVolume,
        showDashboard: showDashboard,
        showSidebar: showSidebar,
        showTutorialWindowOnStart: showTutorialWindowOnStart,
        dawSyncDevice: dawSyncDevice,
        subscriptions: subscriptions,
        uploaded: uploaded
      );

    /// <summary>
    /// Adapter for the version 1–5 and 11 layouts. The instruments path is accepted but not stored,
    /// and the five settings newer than version 11 are filled with the same values Default uses:
    /// ChordTone, Cymatic, and true for the theme-selection and both interstitial flags.
    /// </summary>
    private static PresentationRepository ConstructV11(
      Guid deviceId,
      bool synthEnabled,
      string instrumentsPath,
      string activeInstrumentPath,
      int instrumentVolume,
      bool showDashboard,
      bool showSidebar,
      bool showTutorialWindowOnStart,
      string dawSyncDevice,
      Collection<ShareableId, IShareableEntry> subscriptions,
      Collection<ShareableId, IShareableEntry> uploaded
    ) =>
      new PresentationRepository(
        deviceId: deviceId,
        synthEnabled: synthEnabled,
        activeInstrumentPath: activeInstrumentPath,
        instrumentVolume: instrumentVolume,
        showDashboard: showDashboard,
        showSidebar: showSidebar,
        showTutorialWindowOnStart: showTutorialWindowOnStart,
        dawSyncDevice: dawSyncDevice,
        pianoDisplayType: PianoDisplayType.ChordTone,
        interfaceDisplayType: InterfaceDisplayType.Cymatic,
        showInitialThemeSelection: true,
        interstitialDegreeChange: true,
        interstitialDashboard: true,
        subscriptions: subscriptions,
        uploaded: uploaded
      );
  }
}
