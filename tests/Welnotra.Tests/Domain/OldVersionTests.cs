using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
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
    }
}
