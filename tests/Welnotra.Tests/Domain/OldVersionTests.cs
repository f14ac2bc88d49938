using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Sequencer;
using Galvetix.Welnotra.Utils.Serialization;
using Xunit;

namespace Welnotra.Tests.Domain
{
    // RegisterDeserializers returns at once while another thread is still registering, so the
    // classes that read and write records run one at a time.
    [Collection("Serializer")]
    public class OldVersionTests
    {
        /// <summary>
        /// A setting as version 3 wrote it: the chord as a ChordType.
        /// </summary>
        private class SettingV3 : ISerializable
        {
            public Setting Of;
            public int Version => 3;

            public void Serialize(IStreamWriter w)
            {
                w.WriteSerializable(Of.ParentId);
                w.WriteSerializable(Of.SettingId);
                w.WriteSerializable(Of.VoiceLeadEnabled);
                w.WriteSerializable(new FollowValue<ChordType>(false, ChordType.Seventh));
                foreach (var value in new ISerializable[] { Of.Inversion, Of.Octave, Of.Bass, Of.Spacing, Of.SmartChord,
                             Of.VoiceCount, Of.ExpressionData, Of.SustainCommonTones, Of.ChordPrefix })
                    w.WriteSerializable(value);
            }
        }

        [Fact]
        public void Version_3_setting_loads_with_the_default_chord_of_its_type()
        {
            RepositorySerializerRegistrations.RegisterDeserializers();
            var current = Setting.Default(null, null, System.Guid.NewGuid(), false);
            // The old record is written under a test tag whose reader is Setting's own.
            Serializer.Register<SettingV3>(9501, (r, v) => null);
            Serializer.Register<ISerializable>(9501, Setting.Deserialize);

            var loaded = Serializer.Deserialize<Setting>(Serializer.Serialize(new SettingV3 { Of = current }));

            Assert.Equal(current.SettingId, loaded.SettingId);
            Assert.False(loaded.Chord.Follow);
            Assert.Equal(Data.FindDefaultChord(ChordType.Seventh), loaded.Chord.Value);
            Assert.Equal(current.Spacing, loaded.Spacing);
        }

        /// <summary>
        /// A sequencer as version 9 wrote it: a swing-enabled flag before the swing amount.
        /// </summary>
        private class SequencerV9 : ISerializable
        {
            public Sequencer Of;
            public bool SwingEnabled;
            public int Version => 9;

            public void Serialize(IStreamWriter w)
            {
                w.Write(Of.Enabled); w.Write(Of.Direction); w.Write(Of.BPM); w.Write(Of.Subdivisions); w.Write(Of.Deviation);
                w.Write(Of.Loop); w.Write(Of.Latch); w.Write(Of.Sustain); w.Write(Of.IncludeBass); w.Write(Of.DAWSync);
                w.Write(Of.PPQN); w.Write(Of.Tuplet); w.Write(SwingEnabled); w.Write(Of.Swing); w.Write(Of.ContinuePlaying);
                w.WriteSerializable(Of.Shuffle);
                w.WriteSerializable(Of.CustomSequence);
            }
        }

        [Fact]
        public void Version_9_sequencer_with_swing_off_loads_straight_and_with_swing_on_keeps_it()
        {
            RepositorySerializerRegistrations.RegisterDeserializers();
            var current = Sequencer.Default();
            current.Swing = Sequencer.SwingTriplet;
            Serializer.Register<SequencerV9>(9502, (r, v) => null);
            Serializer.Register<ISerializable>(9502, Sequencer.Deserialize);

            var off = Serializer.Deserialize<Sequencer>(Serializer.Serialize(new SequencerV9 { Of = current }));
            var on = Serializer.Deserialize<Sequencer>(Serializer.Serialize(new SequencerV9 { Of = current, SwingEnabled = true }));

            Assert.Equal(Sequencer.SwingStraight, off.Swing);
            Assert.Equal(current.ContinuePlaying, off.ContinuePlaying);
            Assert.Equal(Sequencer.SwingTriplet, on.Swing);
        }
    }
}
