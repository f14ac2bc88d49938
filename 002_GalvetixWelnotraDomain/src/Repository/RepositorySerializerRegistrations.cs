/*
 * Registers a deserialize method with the Welnotra serializer for each repository type: ids,
 * reorderable id lists, entry collections, the repository models, their value types and
 * FollowValue wrappers. One static method makes eighty-seven Register calls. Each call pairs a
 * type argument with an integer from 0 to 86 and a method that rebuilds that type, and two calls
 * also pass a Transformer. A volatile flag makes every call after the flag is set return at once,
 * so callers can invoke the method repeatedly before reading data.
 */
namespace Galvetix.Welnotra.Domain.Repository
{
    /// <summary>
    /// Static holder for the registration routine. It keeps no state other than the flag below, and
    /// all of its work is done through Welnotra.Utils.Serialization.Serializer.Register.
    /// </summary>
    public static class RepositorySerializerRegistrations
    {
        /// <summary>
        /// Records that the registration body has started. It is volatile, so a write by one thread
        /// is seen by later reads on other threads without a lock. It is never reset, so nothing
        /// here registers the types a second time.
        /// </summary>
        private static volatile bool _registered;
        /// <summary>
        /// Call this before any code that depends on these types being registered with the
        /// serializer. Repeated calls are cheap, because after the first call they only read the
        /// flag.
        /// </summary>
        public static void RegisterDeserializers()
        {
            // Early exit that makes repeated calls harmless. With the flag already true, the
            // method touches the serializer no further.
            if (_registered) return;
            // The flag is set before any Register call. If a registration throws partway through,
            // a later call returns here at once and the types after the failing line stay
            // unregistered for the life of the process.
            _registered = true;
            // The integers run from 0 to 86 in file order, and each is used exactly once, so the
            // next free number for a new type is 87. The short names Welnotra, Repository and
            // Domain resolve by walking out through the enclosing namespaces. A type or namespace
            // with one of those names added to an inner namespace would change what these lines
            // bind to.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.AccountId>(0, Repository.Models.Ids.AccountId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.PaletteId>(1, Repository.Models.Ids.PaletteId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.BankId>(2, Repository.Models.Ids.BankId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.CymaticId>(3, Repository.Models.Ids.CymaticId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.SettingId>(4, Repository.Models.Ids.SettingId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.APSettingId>(5, Repository.Models.Ids.APSettingId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.BankTemplateId>(6, Repository.Models.Ids.BankTemplateId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.ThemeId>(7, Repository.Models.Ids.ThemeId.Deserialize);
            // Numbers 8 to 14 register ReorderableIdList closed over each id type from 1 to 7, in
            // the same order: PaletteId, BankId, CymaticId, SettingId, APSettingId,
            // BankTemplateId, ThemeId. AccountId, at number 0, has no list form here. Each closed
            // generic type is registered separately, so adding a list over a new id type needs its
            // own line and number.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.PaletteId>>(8, Repository.Values.ReorderableIdList<Repository.Models.Ids.PaletteId>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.BankId>>(9, Repository.Values.ReorderableIdList<Repository.Models.Ids.BankId>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.CymaticId>>(10, Repository.Values.ReorderableIdList<Repository.Models.Ids.CymaticId>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.SettingId>>(11, Repository.Values.ReorderableIdList<Repository.Models.Ids.SettingId>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.APSettingId>>(12, Repository.Values.ReorderableIdList<Repository.Models.Ids.APSettingId>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.BankTemplateId>>(13, Repository.Values.ReorderableIdList<Repository.Models.Ids.BankTemplateId>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ReorderableIdList<Repository.Models.Ids.ThemeId>>(14, Repository.Values.ReorderableIdList<Repository.Models.Ids.ThemeId>.Deserialize);
            // Numbers 15 to 21 register Collection keyed by each id type and holding its matching
            // model, in the same order as the id lists. For example, number 16 pairs BankId with
            // Bank. The model types themselves are registered further down, at 24 to 31.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.PaletteId, Repository.Models.Palette>>(15, Repository.EntryCollection.Collection<Repository.Models.Ids.PaletteId, Repository.Models.Palette>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.BankId, Repository.Models.Bank>>(16, Repository.EntryCollection.Collection<Repository.Models.Ids.BankId, Repository.Models.Bank>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.CymaticId, Repository.Models.Cymatic>>(17, Repository.EntryCollection.Collection<Repository.Models.Ids.CymaticId, Repository.Models.Cymatic>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.SettingId, Repository.Models.Setting>>(18, Repository.EntryCollection.Collection<Repository.Models.Ids.SettingId, Repository.Models.Setting>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.APSettingId, Repository.Models.APSetting>>(19, Repository.EntryCollection.Collection<Repository.Models.Ids.APSettingId, Repository.Models.APSetting>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.BankTemplateId, Repository.Models.BankTemplate>>(20, Repository.EntryCollection.Collection<Repository.Models.Ids.BankTemplateId, Repository.Models.BankTemplate>.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.ThemeId, Repository.Models.Theme>>(21, Repository.EntryCollection.Collection<Repository.Models.Ids.ThemeId, Repository.Models.Theme>.Deserialize);
            // Repository and PresentationRepository are the only registrations here that pass a
            // third argument, their own static Transformer member. Every other call passes only a
            // number and a deserialize method.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Repository>(22, Repository.Models.Repository.Deserialize, Repository.Models.Repository.Transformer);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.PresentationRepository>(23, Repository.Models.PresentationRepository.Deserialize, Repository.Models.PresentationRepository.Transformer);
            // Numbers 24 to 31 register the model types one by one: Account, APSetting, Bank,
            // BankTemplate, Cymatic, Palette, Setting and Theme. This is a different order from
            // the id and collection blocks above.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Account>(24, Repository.Models.Account.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.APSetting>(25, Repository.Models.APSetting.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Bank>(26, Repository.Models.Bank.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.BankTemplate>(27, Repository.Models.BankTemplate.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Cymatic>(28, Repository.Models.Cymatic.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Palette>(29, Repository.Models.Palette.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Setting>(30, Repository.Models.Setting.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Theme>(31, Repository.Models.Theme.Deserialize);
            // Numbers 32 to 34 register two sequencer algorithm types and then the Sequencer
            // itself. Each one is registered under its own concrete type.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Sequencer.Algorithms.CustomSequence>(32, Repository.Values.Sequencer.Algorithms.CustomSequence.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Sequencer.Algorithms.Shuffle>(33, Repository.Values.Sequencer.Algorithms.Shuffle.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Sequencer.Sequencer>(34, Repository.Values.Sequencer.Sequencer.Deserialize);
            // Numbers 35 to 40 register the value types in the Immutable namespace. AccountData
            // and EncryptedAccountData get separate numbers and separate deserialize methods.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Immutable.AccountData>(35, Repository.Values.Immutable.AccountData.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Immutable.EncryptedAccountData>(36, Repository.Values.Immutable.EncryptedAccountData.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Immutable.ScaleIndex>(37, Repository.Values.Immutable.ScaleIndex.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Immutable.Voice>(38, Repository.Values.Immutable.Voice.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Immutable.Voicing>(39, Repository.Values.Immutable.Voicing.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Immutable.VoiceCount>(40, Repository.Values.Immutable.VoiceCount.Deserialize);
            // Numbers 41 to 52 register the plain value types, with no FollowValue wrapper.
            // Several of them appear again below inside FollowValue, under a different number.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.VoiceLeadRange>(41, Repository.Values.VoiceLeadRange.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.VoiceLeadSetting>(42, Repository.Values.VoiceLeadSetting.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.VoiceChannelMatrix>(43, Repository.Values.VoiceChannelMatrix.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.SustainCommonTones>(44, Repository.Values.SustainCommonTones.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Spacing>(45, Repository.Values.Spacing.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.SmartChord>(46, Repository.Values.SmartChord.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.ExpressionData>(47, Repository.Values.ExpressionData.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Expression>(48, Repository.Values.Expression.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.EnharmonicSpelling>(49, Repository.Values.EnharmonicSpelling.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Dynamics>(50, Repository.Values.Dynamics.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.BankScales>(51, Repository.Values.BankScales.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.MidiMapping.MidiMapping>(52, Repository.Values.MidiMapping.MidiMapping.Deserialize);
            // From here on, FollowValue is registered once for each type it wraps, and the helper
            // depends on the wrapped type. bool and int have dedicated helpers. DeserializeEnum is
            // used for Letter, ChordType, Inversion, ChordPrefix and Tuplet. The generic
            // Deserialize<T> is used for every other wrapped type.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<bool>>(53, Repository.Values.FollowValueExtensions.DeserializeBool);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<int>>(54, Repository.Values.FollowValueExtensions.DeserializeInt);
            // DeserializeEnum is a generic method group closed over the wrapped type. Numbers 55
            // to 58 therefore use one helper for four different type arguments.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.DataStructs.Letter>>(55, Repository.Values.FollowValueExtensions.DeserializeEnum<Domain.DataStructs.Letter>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.DataStructs.ChordType>>(56, Repository.Values.FollowValueExtensions.DeserializeEnum<Domain.DataStructs.ChordType>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.DataStructs.Inversion>>(57, Repository.Values.FollowValueExtensions.DeserializeEnum<Domain.DataStructs.Inversion>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.DataStructs.ChordPrefix>>(58, Repository.Values.FollowValueExtensions.DeserializeEnum<Domain.DataStructs.ChordPrefix>);
            // Numbers 59 to 68 wrap types registered earlier in this method. For example,
            // FollowValue<Spacing> at 64 wraps Spacing, which is registered at 45.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Models.Ids.ThemeId>>(59, Repository.Values.FollowValueExtensions.Deserialize<Repository.Models.Ids.ThemeId>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.VoiceChannelMatrix>>(60, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.VoiceChannelMatrix>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.VoiceLeadSetting>>(61, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.VoiceLeadSetting>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Sequencer.Sequencer>>(62, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.Sequencer.Sequencer>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Dynamics>>(63, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.Dynamics>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Spacing>>(64, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.Spacing>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.SmartChord>>(65, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.SmartChord>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Immutable.VoiceCount>>(66, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.Immutable.VoiceCount>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.ExpressionData>>(67, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.ExpressionData>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.SustainCommonTones>>(68, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.SustainCommonTones>);
            // Here an inner type is registered just before its wrapper: MidiDevices at 69 and
            // FollowValue<MidiDevices> at 70. Bass at 71 and 72, and Strum at 73 and 74, follow
            // the same pattern.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.MidiDevices>(69, Repository.Values.MidiDevices.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.MidiDevices>>(70, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.MidiDevices>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Bass>(71, Repository.Values.Bass.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Bass>>(72, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.Bass>);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.Strum>(73, Repository.Values.Strum.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Strum>>(74, Repository.Values.FollowValueExtensions.Deserialize<Repository.Values.Strum>);
            // SharedItem, at number 75, lives in the Values namespace and not in Models. Its
            // collection at 76 is keyed by SharedItemId, which this method uses only as a key type
            // argument.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.SharedItem>(75, Repository.Values.SharedItem.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.SharedItemId, Repository.Values.SharedItem>>(76, Repository.EntryCollection.Collection<Repository.Models.Ids.SharedItemId, Repository.Values.SharedItem>.Deserialize);
            // Snapshot uses three consecutive numbers in a fixed pattern: id at 77, model at 78,
            // then the collection keyed by that id at 79. Song repeats the same pattern at 84 to
            // 86.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.SnapshotId>(77, Repository.Models.Ids.SnapshotId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Snapshot>(78, Repository.Models.Snapshot.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.SnapshotId, Repository.Models.Snapshot>>(79, Repository.EntryCollection.Collection<Repository.Models.Ids.SnapshotId, Repository.Models.Snapshot>.Deserialize);
            // This collection holds entries through the IShareableEntry interface rather than a
            // concrete model, keyed by ShareableId. Number 80 is the only collection here whose
            // entry type is an interface.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.ShareableId, Repository.Interface.IShareableEntry>>(80, Repository.EntryCollection.Collection<Repository.Models.Ids.ShareableId, Repository.Interface.IShareableEntry>.Deserialize);
            // The wrapper comes before its inner type here: FollowValue<Chord> takes number 81 and
            // Chord takes 82. So within this method a wrapper is not always registered after the
            // type it holds.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.DataStructs.Chord>>(81, Repository.Values.FollowValueExtensions.Deserialize<Domain.DataStructs.Chord>);
            // Chord comes from the Domain.DataStructs namespace, not from Repository. It is the
            // only type outside the Repository namespaces that gets a plain, unwrapped
            // registration in this method.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.DataStructs.Chord>(82, Domain.DataStructs.Chord.Deserialize);
            // Tuplet is in the Sequencer namespace but is read through DeserializeEnum, in the
            // same way as the DataStructs types at 55 to 58.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Values.FollowValue<Welnotra.Domain.Repository.Values.Sequencer.Tuplet>>(83, Repository.Values.FollowValueExtensions.DeserializeEnum<Repository.Values.Sequencer.Tuplet>);
            // Numbers 84 to 86 are the highest in use, so a new registration added after this line
            // starts at 87.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Ids.SongId>(84, Repository.Models.Ids.SongId.Deserialize);
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.Models.Song>(85, Repository.Models.Song.Deserialize);
            // This is the last registration. Any new type should go after it with the next unused
            // number, so that no integer passed to Register is used twice in this method.
            Welnotra.Utils.Serialization.Serializer.Register<Welnotra.Domain.Repository.EntryCollection.Collection<Repository.Models.Ids.SongId, Repository.Models.Song>>(86, Repository.EntryCollection.Collection<Repository.Models.Ids.SongId, Repository.Models.Song>.Deserialize);
        }

    }
}
