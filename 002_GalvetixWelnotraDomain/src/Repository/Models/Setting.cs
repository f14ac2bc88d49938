/*
 * Holds one node of a settings tree: each of the eleven chord and voicing options is wrapped in a
 * FollowValue that can follow the same option on a parent Setting, which is found by ParentId in
 * the owning Repository. Assigning Repository links each option to its parent's option through
 * ActualParent. A Setting built by a constructor or by Deserialize therefore has no parent links
 * until Repository is set, and Default sets it for you. Serialize writes the ids and then the
 * options in a fixed order, which Deserialize reads back for version 4; versions 2 and 3 are
 * converted as they are read.
 */
using System;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;
#pragma warning disable 660,661

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Setting : IEntry, ISerializable, IEquatable<Setting>
    {
        
        /// <summary>
        /// Not part of the JSON, so a loaded Setting must have its Repository assigned again before
        /// parent links or Parent work.
        /// </summary>
        [JsonIgnore]
        private Repository _repository;
        
        [JsonIgnore]
        public Repository Repository {
            get => _repository;
            // A null value is stored and returns at once, leaving any earlier ActualParent links
            // in place. A root setting (null ParentId) also gets no links. Every FollowValue
            // property must appear in this list, or that option will not see its parent's value.
            set {
                _repository = value;
                // This check must come before reading Parent, because Parent throws when
                // Repository is null.
                if (_repository == null) return;
                var parent = Parent;
                if (parent == null) return;
                VoiceLeadEnabled.ActualParent = parent.VoiceLeadEnabled;
                Chord.ActualParent = parent.Chord;
                Inversion.ActualParent = parent.Inversion;
                Octave.ActualParent = parent.Octave;
                Bass.ActualParent = parent.Bass;
                Spacing.ActualParent = parent.Spacing;
                SmartChord.ActualParent = parent.SmartChord;
                VoiceCount.ActualParent = parent.VoiceCount;
                ExpressionData.ActualParent = parent.ExpressionData;
                SustainCommonTones.ActualParent = parent.SustainCommonTones;
                ChordPrefix.ActualParent = parent.ChordPrefix;
            }
        }
        /// <summary>
        /// Null marks a root setting; Parent then returns null and the Repository setter links
        /// nothing.
        /// </summary>
        [JsonProperty]
        public SettingId ParentId { get; }
        
        [JsonProperty]
        public SettingId SettingId { get; }
        
        [JsonProperty]
        public FollowValue<bool> VoiceLeadEnabled { get; } 
        
        [JsonProperty]
        public FollowValue<DataStructs.Chord> Chord { get; } 
        
        [JsonProperty]
        public FollowValue<DataStructs.Inversion> Inversion { get; }
        
        [JsonProperty]
        public FollowValue<int> Octave { get; }
        
        [JsonProperty]
        public FollowValue<Bass> Bass { get; }
        
        [JsonProperty]
        public FollowValue<Spacing> Spacing { get; }
        
        [JsonProperty]
        public FollowValue<SmartChord> SmartChord { get; }
        
        [JsonProperty]
        public FollowValue<Values.Immutable.VoiceCount> VoiceCount { get; }
        
        [JsonProperty]
        public FollowValue<ExpressionData> ExpressionData { get; }
        
        [JsonProperty]
        public FollowValue<SustainCommonTones> SustainCommonTones { get; }
        
        [JsonProperty]
        public FollowValue<DataStructs.ChordPrefix> ChordPrefix { get; }

        /// <summary>
        /// Throws InvalidOperationException when no Repository is attached, returns null for a
        /// root, and otherwise looks up ParentId in Repository.Settings.
        /// </summary>
        [JsonIgnore]
        private Setting Parent {
            get {
                if (Repository != null) {
                    if (ParentId != null) {
                        return Repository.Settings[ParentId];
                    }
                } else {
                    throw new InvalidOperationException("rep is null");
                }
                return null;
            }
        }

        [JsonIgnore]
        public Id Id => SettingId;

        /// <summary>
        /// Matches the newest case in Deserialize; the order of writes in Serialize is the layout
        /// that case 4 reads.
        /// </summary>
        public int Version => 4;

        /// <summary>
        /// Used by Newtonsoft.Json, which matches parameters to the JsonProperty names. The
        /// FollowValue objects passed in are stored as given and are not copied here.
        /// </summary>
        [JsonConstructor]
        public Setting(SettingId parentId, SettingId settingId, FollowValue<bool> voiceLeadEnabled, FollowValue<DataStructs.Chord> chord, FollowValue<DataStructs.Inversion> inversion, FollowValue<int> octave, FollowValue<Bass> bass, FollowValue<Spacing> spacing, FollowValue<SmartChord> smartChord, FollowValue<Values.Immutable.VoiceCount> voiceCount, FollowValue<ExpressionData> expressionData, FollowValue<SustainCommonTones> sustainCommonTones, FollowValue<DataStructs.ChordPrefix> chordPrefix) {
            ParentId = parentId;
            SettingId = settingId;
            VoiceLeadEnabled = voiceLeadEnabled;
            Chord = chord;
            Inversion = inversion;
            Octave = octave;
            Bass = bass;
            Spacing = spacing;
            SmartChord = smartChord;
            VoiceCount = voiceCount;
            ExpressionData = expressionData;
            SustainCommonTones = sustainCommonTones;
            ChordPrefix = chordPrefix;
        }

        /// <summary>
        /// Builds a new FollowValue for each option from the other setting's. For Bass, Spacing,
        /// SmartChord, ExpressionData and SustainCommonTones it also passes a function that builds
        /// a new value object from each old one. The ids are kept and Repository is not carried
        /// over, so the copy has no parent links until Repository is set.
        /// </summary>
        public Setting(Setting other)
            : this(other.ParentId, other.SettingId,
                new FollowValue<bool>(other.VoiceLeadEnabled),
                new FollowValue<DataStructs.Chord>(other.Chord),
                new FollowValue<DataStructs.Inversion>(other.Inversion),
                new FollowValue<int>(other.Octave),
                new FollowValue<Bass>(other.Bass, b => new Bass(b)),
                new FollowValue<Spacing>(other.Spacing, s => new Spacing(s)),
                new FollowValue<SmartChord>(other.SmartChord, ih => new SmartChord(ih)),
                new FollowValue<Values.Immutable.VoiceCount>(other.VoiceCount),
                new FollowValue<ExpressionData>(other.ExpressionData, e => new ExpressionData(e)),
                new FollowValue<SustainCommonTones>(other.SustainCommonTones, s => new SustainCommonTones(s)),
                new FollowValue<DataStructs.ChordPrefix>(other.ChordPrefix)) {}

        /// <summary>
        /// Copies every option through the copy constructor, then replaces both ids. The result is
        /// a copy filed under a new id and parent.
        /// </summary>
        public Setting(SettingId id, SettingId parentId, Setting other)
            : this(other) {
            SettingId = id;
            ParentId = parentId;
        }

        /// <summary>
        /// This order is the stored layout: moving, adding or removing a write changes what
        /// Deserialize must read and calls for a new Version.
        /// </summary>
        public void Serialize(IStreamWriter writer) {
            writer.WriteSerializable(ParentId);
            writer.WriteSerializable(SettingId);
            writer.WriteSerializable(VoiceLeadEnabled);
            writer.WriteSerializable(Chord);
            writer.WriteSerializable(Inversion);
            writer.WriteSerializable(Octave);
            writer.WriteSerializable(Bass);
            writer.WriteSerializable(Spacing);
            writer.WriteSerializable(SmartChord);
            writer.WriteSerializable(VoiceCount);
            writer.WriteSerializable(ExpressionData);
            writer.WriteSerializable(SustainCommonTones);
            writer.WriteSerializable(ChordPrefix);
        }

        /// <summary>
        /// ParentId goes through object.Equals, so two roots with null ParentId compare equal on
        /// that field. Repository and parent links play no part in equality.
        /// </summary>
        public bool Equals(Setting other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            return SettingId.Equals(other.SettingId) &&
                   object.Equals(ParentId, other.ParentId) &&
                   VoiceLeadEnabled.Equals(other.VoiceLeadEnabled) &&
                   Chord.Equals(other.Chord) &&
                   Inversion.Equals(other.Inversion) &&
                   Octave.Equals(other.Octave) &&
                   Bass.Equals(other.Bass) &&
                   Spacing.Equals(other.Spacing) &&
                   SmartChord.Equals(other.SmartChord) &&
                   VoiceCount.Equals(other.VoiceCount) &&
                   ExpressionData.Equals(other.ExpressionData) &&
                   SustainCommonTones.Equals(other.SustainCommonTones) &&
                   ChordPrefix.Equals(other.ChordPrefix);
        }

        /// <summary>
        /// With follow true, each option follows its parent; the stored values are used when follow
        /// is false or there is no parent. The starting values are a default triad, root inversion,
        /// octave 3 and any number of voices. Repository is assigned in the object initializer
        /// after the constructor runs, so the setter links the options to the parent's options.
        /// </summary>
        public static Setting Default(Repository repository, SettingId parentId, SettingId id, bool follow = true) {
            return new Setting(parentId, id,
                new FollowValue<bool>(follow, false),
                new FollowValue<DataStructs.Chord>(follow, DataStructs.Data.FindDefaultChord(DataStructs.ChordType.Triad)),
                new FollowValue<DataStructs.Inversion>(follow, DataStructs.Inversion.Root),
                new FollowValue<int>(follow, 3),
                new FollowValue<Bass>(follow, Values.Bass.Default()),
                new FollowValue<Spacing>(follow, Values.Spacing.Default()),
                new FollowValue<SmartChord>(follow, Values.SmartChord.Default()),
                new FollowValue<Values.Immutable.VoiceCount>(follow, Values.Immutable.VoiceCount.AnyNumberOfVoices),
                new FollowValue<ExpressionData>(follow, Values.ExpressionData.Default()),
                new FollowValue<SustainCommonTones>(follow, new SustainCommonTones(false, true)),
                new FollowValue<DataStructs.ChordPrefix>(follow, DataStructs.ChordPrefix.Letter)) {
                Repository = repository
            };
        }

        /// <summary>
        /// C# evaluates arguments left to right, so the reads happen in parameter order, which must
        /// match the order in Serialize. The result has no Repository, so the caller must assign
        /// one before any parent links exist.
        /// </summary>
        public static Setting Deserialize(IStreamReader reader, int version) {
            switch (version) {
                case 4:
                    return new Setting(
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<FollowValue<bool>>(),
                        reader.ReadSerializable<FollowValue<DataStructs.Chord>>(),
                        reader.ReadSerializable<FollowValue<DataStructs.Inversion>>(),
                        reader.ReadSerializable<FollowValue<int>>(),
                        reader.ReadSerializable<FollowValue<Bass>>(),
                        reader.ReadSerializable<FollowValue<Spacing>>(),
                        reader.ReadSerializable<FollowValue<SmartChord>>(),
                        reader.ReadSerializable<FollowValue<Values.Immutable.VoiceCount>>(),
                        reader.ReadSerializable<FollowValue<ExpressionData>>(),
                        reader.ReadSerializable<FollowValue<SustainCommonTones>>(),
                        reader.ReadSerializable<FollowValue<DataStructs.ChordPrefix>>());
                // Version 3 stored a chord type instead of a chord; everything else is read as in
                // version 4.
                case 3:
                    return new Setting(
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<FollowValue<bool>>(),
                        ReadV3ChordData(reader),
                        reader.ReadSerializable<FollowValue<DataStructs.Inversion>>(),
                        reader.ReadSerializable<FollowValue<int>>(),
                        reader.ReadSerializable<FollowValue<Bass>>(),
                        reader.ReadSerializable<FollowValue<Spacing>>(),
                        reader.ReadSerializable<FollowValue<SmartChord>>(),
                        reader.ReadSerializable<FollowValue<Values.Immutable.VoiceCount>>(),
                        reader.ReadSerializable<FollowValue<ExpressionData>>(),
                        reader.ReadSerializable<FollowValue<SustainCommonTones>>(),
                        reader.ReadSerializable<FollowValue<DataStructs.ChordPrefix>>());
                // Same as version 3 except that the bass was stored as two boolean FollowValues,
                // which ReadV2Bass turns into one Bass.
                case 2:
                    return new Setting(
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<SettingId>(),
                        reader.ReadSerializable<FollowValue<bool>>(),
                        ReadV3ChordData(reader),
                        reader.ReadSerializable<FollowValue<DataStructs.Inversion>>(),
                        reader.ReadSerializable<FollowValue<int>>(),
                        ReadV2Bass(reader),
                        reader.ReadSerializable<FollowValue<Spacing>>(),
                        reader.ReadSerializable<FollowValue<SmartChord>>(),
                        reader.ReadSerializable<FollowValue<Values.Immutable.VoiceCount>>(),
                        reader.ReadSerializable<FollowValue<ExpressionData>>(),
                        reader.ReadSerializable<FollowValue<SustainCommonTones>>(),
                        reader.ReadSerializable<FollowValue<DataStructs.ChordPrefix>>());
                // Any version other than 2, 3 or 4 is rejected, including versions newer than the
                // one this code writes.
                default:
                    throw new UnsupportedVersionException();
            }
        }

        /// <summary>
        /// The exact runtime type is compared, so an instance of a subclass never equals a plain
        /// Setting.
        /// </summary>
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Setting)obj);
        }

        /// <summary>
        /// The hash comes from the id alone. This agrees with Equals, since equal settings have
        /// equal SettingId, and it stays the same when option values change.
        /// </summary>
        public override int GetHashCode() {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Keeps the stored follow flag and swaps the type for that type's default chord. For
        /// example, a stored Triad with follow false becomes FindDefaultChord(Triad) with follow
        /// false.
        /// </summary>
        private static FollowValue<DataStructs.Chord> ReadV3ChordData(IStreamReader reader) {
            var chordType = reader.ReadSerializable<FollowValue<DataStructs.ChordType>>();
            return new FollowValue<DataStructs.Chord>(chordType.Follow, DataStructs.Data.FindDefaultChord(chordType.Value));
        }

        /// <summary>
        /// The follow state comes from the string-mode flag only. Third mode true maps to
        /// VoiceLead (the bass is a led chord voice) and false to Normal. Degree.I and 0 fill the two arguments version 2 did
        /// not store.
        /// </summary>
        private static FollowValue<Bass> ReadV2Bass(IStreamReader reader) {
            // The two reads must stay in this order, string mode first, to match the version 2
            // layout.
            var stringMode = reader.ReadSerializable<FollowValue<bool>>();
            var thirdMode = reader.ReadSerializable<FollowValue<bool>>();
            // The follow flag read with thirdMode is not used; only its value picks the bass mode.
            return new FollowValue<Bass>(stringMode.Follow, new Bass(stringMode.Value, thirdMode.Value ? BassMode.VoiceLead : BassMode.Normal, DataStructs.Degree.I, 0));
        }
    }
}
