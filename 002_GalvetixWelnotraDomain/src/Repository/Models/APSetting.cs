/*
 * Holds one node in a tree of settings, where each setting can take its theme, key, matrix, voice
 * leading, sequencer, dynamics, MIDI devices and strum values from a parent setting. Once a
 * repository is assigned, the setting looks up its parent there and links each of its own
 * FollowValue fields to the parent's matching field through ActualParent. The setting is stored in
 * two ways: Json.net for the properties marked JsonProperty, and a binary stream through Serialize
 * and Deserialize. Deserialize fills in defaults for fields that older formats lack. Copies and
 * deserialized instances start with no repository, so the caller must assign one before using
 * Parent, ActiveTheme or Equals.
 */
using System;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Utils.Serialization;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Newtonsoft.Json;
using MidiDevices = Galvetix.Welnotra.Domain.Repository.Values.MidiDevices;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class APSetting : IEntry, ISerializable, IEquatable<APSetting>
    {
        // Json.net
        [JsonIgnore]
        private Repository _repository;
        [JsonIgnore]
        internal Repository Repository
        {
            get => _repository;
            set
            {
                // The field is stored before Parent is read, because Parent resolves through
                // Repository; reversing the order would look up the parent in the old repository
                // or in none.
                _repository = value;
                if (_repository != null)
                {
                    var parent = Parent;
                    
                    // A root setting (ParentId null) or a missing parent leaves the ActualParent
                    // links as they are.
                    if (parent != null)
                    {
                        // Each field is linked to the parent field of the same kind, so the
                        // FollowValue on this side can reach the parent's value.
                        ThemeId.ActualParent = parent.ThemeId;
                        Key.ActualParent = parent.Key;
                        Matrix.ActualParent = parent.Matrix;
                        VoiceLead.ActualParent = parent.VoiceLead;
                        Sequencer.ActualParent = parent.Sequencer;
                        Dynamics.ActualParent = parent.Dynamics;
                        MidiDevices.ActualParent = parent.MidiDevices;
                        Strum.ActualParent = parent.Strum;
                    }
                }
            }
        }
        
        [JsonProperty]
        public APSettingId ParentId { get; internal set; }
        [JsonProperty]
        public APSettingId APSettingId { get; }
        
        [JsonProperty]
        public FollowValue<ThemeId> ThemeId { get; set; }
        [JsonProperty]
        public FollowValue<Letter> Key { get; }
        [JsonProperty]
        public FollowValue<VoiceChannelMatrix> Matrix { get; }
        [JsonProperty] 
        public FollowValue<VoiceLeadSetting> VoiceLead { get; }
        [JsonProperty]
        public FollowValue<Values.Sequencer.Sequencer> Sequencer { get; }
        [JsonProperty]
        public FollowValue<Values.Dynamics> Dynamics { get; }
        [JsonProperty]
        public FollowValue<Values.MidiDevices> MidiDevices { get; }
        [JsonProperty]
        public FollowValue<Values.Strum> Strum { get; }
        
        [JsonIgnore]
        public Theme ActiveTheme => Repository.Themes[ThemeId.Value];
        [JsonIgnore]
        public APSetting Parent => ParentId == null ? null : Repository.APSettings[ParentId];
        [JsonIgnore]
        public Id Id => APSettingId;

        /// <summary>
        /// Matches the layout Serialize writes, with all ten fields; Deserialize also accepts 3 and
        /// 4.
        /// </summary>
        public int Version { get; } = 5;

        [JsonConstructor]
        public APSetting(APSettingId parentId, APSettingId apSettingId, FollowValue<ThemeId> themeId, FollowValue<Letter> key, 
            FollowValue<VoiceChannelMatrix> matrix, FollowValue<VoiceLeadSetting> voiceLead, FollowValue<Values.Sequencer.Sequencer> sequencer, 
            FollowValue<Values.Dynamics> dynamics, FollowValue<Values.MidiDevices> midiDevices, FollowValue<Values.Strum> strum)
        {
            ParentId = parentId;
            APSettingId = apSettingId;
            ThemeId = themeId;
            Key = key;
            Matrix = matrix;
            VoiceLead = voiceLead;
            Sequencer = sequencer;
            Dynamics = dynamics;
            MidiDevices = midiDevices;
            Strum = strum;
        }
        
        /// <summary>
        /// Keeps other's id but takes a new parent. ThemeId and Key are copied with the
        /// one-argument FollowValue constructor. The other fields get a factory that builds a fresh
        /// instance from the source value, so the copy and the original do not share those value
        /// objects. Repository is not carried over.
        /// </summary>
        public APSetting(APSetting other, APSettingId parentId) : this(parentId, other.APSettingId,
            new FollowValue<ThemeId>(other.ThemeId), new FollowValue<Letter>(other.Key),
            new FollowValue<VoiceChannelMatrix>(other.Matrix, m => new VoiceChannelMatrix(m)),
            new FollowValue<VoiceLeadSetting>(other.VoiceLead, vl => new VoiceLeadSetting(vl)),
            new FollowValue<Values.Sequencer.Sequencer>(other.Sequencer, a => new Values.Sequencer.Sequencer(a)), 
            new FollowValue<Values.Dynamics>(other.Dynamics, d => new Values.Dynamics(d)),
            new FollowValue<MidiDevices>(other.MidiDevices, d => new MidiDevices(d)),
            new FollowValue<Values.Strum>(other.Strum, s => new Values.Strum(s)))
        {
            
        }
        
        /// <summary>
        /// A plain copy: same id and same parent.
        /// </summary>
        public APSetting(APSetting other) : this(other, other.ParentId)
        {
        }

        /// <summary>
        /// Same copy as above, then the id is replaced, which gives a duplicate with its own
        /// identity under the chosen parent.
        /// </summary>
        public APSetting(APSettingId id, APSetting other, APSettingId parentId) : this(other, parentId)
        {
            APSettingId = id;
        }

        public void Serialize(IStreamWriter writer)
        {
            // The write order must match the version 5 branch of Deserialize, read for read.
            writer.WriteSerializable(ParentId);
            writer.WriteSerializable(APSettingId);
            
            writer.WriteSerializable(ThemeId);
            writer.WriteSerializable(Key);
            writer.WriteSerializable(Matrix);
            writer.WriteSerializable(VoiceLead);
            writer.WriteSerializable(Sequencer);
            writer.WriteSerializable(Dynamics);
            writer.WriteSerializable(MidiDevices);
            writer.WriteSerializable(Strum);
        }

        public bool Equals(APSetting other)
        {
            if (other == null) return false;
            // The reference check returns early before the field-by-field comparison.
            if (this == other) return true;
            
            // The static object.Equals handles a null ParentId on either side. ActiveTheme is
            // resolved through each side's repository, so both instances need Repository set.
            return Equals(ParentId, other.ParentId) && APSettingId.Equals(other.APSettingId) && ThemeId.Equals(other.ThemeId)
                   && Key.Equals(other.Key) && Dynamics.Equals(other.Dynamics) && VoiceLead.Equals(other.VoiceLead) 
                   && Sequencer.Equals(other.Sequencer) && Matrix.Equals(other.Matrix) && ActiveTheme.Equals(other.ActiveTheme)
                   && MidiDevices.Equals(other.MidiDevices) && Strum.Equals(other.Strum);
        }
        
        /// <summary>
        /// Every field gets the same follow flag. The new id comes from Guid.NewGuid(), and
        /// Repository is assigned in the initializer, after construction, so the setter can link
        /// the fields to the parent.
        /// </summary>
        public static APSetting Default(Repository repository, APSettingId parentId, ThemeId themeId, bool follow = true) => new APSetting(parentId, Guid.NewGuid(),
            new FollowValue<ThemeId>(follow, themeId), new FollowValue<Letter>(follow, Letter.C),
            new FollowValue<VoiceChannelMatrix>(follow, VoiceChannelMatrix.Default()),
            new FollowValue<VoiceLeadSetting>(follow, VoiceLeadSetting.Default()),
            new FollowValue<Values.Sequencer.Sequencer>(follow, Values.Sequencer.Sequencer.Default()),
            new FollowValue<Values.Dynamics>(follow, Values.Dynamics.Default()),
            new FollowValue<MidiDevices>(follow, new MidiDevices()),
            new FollowValue<Values.Strum>(follow, Values.Strum.Default)
            ) { Repository = repository};

        public static APSetting Deserialize(IStreamReader reader, int version)
        {
            // Version 3 streams stop after Dynamics. MidiDevices and Strum get fresh defaults,
            // with follow set to true.
            if (version == 3)
            {
                return new APSetting(reader.ReadSerializable<APSettingId>(),
                    reader.ReadSerializable<APSettingId>(),
                    reader.ReadSerializable<FollowValue<ThemeId>>(),
                    reader.ReadSerializable<FollowValue<Letter>>(),
                    reader.ReadSerializable<FollowValue<VoiceChannelMatrix>>(),
                    reader.ReadSerializable<FollowValue<VoiceLeadSetting>>(),
                    reader.ReadSerializable<FollowValue<Values.Sequencer.Sequencer>>(),
                    reader.ReadSerializable<FollowValue<Values.Dynamics>>(),
                    new FollowValue<MidiDevices>(true, new MidiDevices()),
                    new FollowValue<Values.Strum>(true, Values.Strum.Default)); 
            }

            // Version 4 adds MidiDevices but still has no Strum, so Strum gets the default with
            // follow set to true.
            if (version == 4)
            {
                return new APSetting(reader.ReadSerializable<APSettingId>(),
                    reader.ReadSerializable<APSettingId>(),
                    reader.ReadSerializable<FollowValue<ThemeId>>(),
                    reader.ReadSerializable<FollowValue<Letter>>(),
                    reader.ReadSerializable<FollowValue<VoiceChannelMatrix>>(),
                    reader.ReadSerializable<FollowValue<VoiceLeadSetting>>(),
                    reader.ReadSerializable<FollowValue<Values.Sequencer.Sequencer>>(),
                    reader.ReadSerializable<FollowValue<Values.Dynamics>>(),
                    reader.ReadSerializable<FollowValue<MidiDevices>>(),
                    new FollowValue<Values.Strum>(true, Values.Strum.Default)
                ); 
            }

            if (version == 5)
            {
                return new APSetting(reader.ReadSerializable<APSettingId>(), 
                    reader.ReadSerializable<APSettingId>(), 
                    reader.ReadSerializable<FollowValue<ThemeId>>(), 
                    reader.ReadSerializable<FollowValue<Letter>>(), 
                    reader.ReadSerializable<FollowValue<VoiceChannelMatrix>>(), 
                    reader.ReadSerializable<FollowValue<VoiceLeadSetting>>(), 
                    reader.ReadSerializable<FollowValue<Values.Sequencer.Sequencer>>(),
                    reader.ReadSerializable<FollowValue<Values.Dynamics>>(),
                    reader.ReadSerializable<FollowValue<MidiDevices>>(),
                    reader.ReadSerializable<FollowValue<Values.Strum>>());
            }

            // Any version other than 3, 4 or 5 is rejected.
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (this == obj) return true;
            // Requires the exact same runtime type, so an instance of a subclass never equals an
            // APSetting.
            if (obj.GetType() != GetType()) return false;
            return Equals((APSetting) obj);
        }

        public override int GetHashCode()
        {
            // Hashes only the id. Equal settings must have equal APSettingIds, so they hash alike.
            return Id.GetHashCode();
        }
    }
}
