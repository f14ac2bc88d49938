using System;
using System.Collections.Generic;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values
{
    /// <summary>
    /// A setting value of one layer. While Follow is set and a parent is linked (ActualParent, set
    /// by the owning Setting or APSetting), Value reads the parent's value; otherwise it reads the
    /// layer's own LocalValue. Writing Value writes LocalValue.
    /// </summary>
    public class FollowValue<T> : IFollowValue, ISerializable, IEquatable<FollowValue<T>>
    {
        [JsonProperty]
        public bool Follow { get; set; }

        [JsonProperty]
        public T LocalValue { get; set; }

        [JsonIgnore]
        public FollowValue<T> ActualParent { get; set; }

        [JsonIgnore]
        public IFollowValue Parent => ActualParent;

        [JsonIgnore]
        public T Value
        {
            get => Follow && ActualParent != null ? ActualParent.Value : LocalValue;
            set => LocalValue = value;
        }

        public int Version => 1;

        [JsonConstructor]
        public FollowValue(bool follow, T localValue)
        {
            Follow = follow;
            LocalValue = localValue;
        }

        /// <summary>
        /// Copies the flag and the local value (shared, for immutable values); the parent link is
        /// not copied.
        /// </summary>
        public FollowValue(FollowValue<T> other) : this(other.Follow, other.LocalValue) { }

        /// <summary>
        /// Copies the flag and a copy of the local value made by copy.
        /// </summary>
        public FollowValue(FollowValue<T> other, Func<T, T> copy) : this(other.Follow, copy(other.LocalValue)) { }

        public void ToggleFollow() => Follow = !Follow;

        /// <summary>
        /// The follow flag, then the local value: bools and ints plainly, enums as enums, anything
        /// else as a tagged serializable (read back by FollowValueExtensions).
        /// </summary>
        public void Serialize(IStreamWriter writer)
        {
            writer.Write(Follow);
            switch (LocalValue)
            {
                case bool b: writer.Write(b); break;
                case int i: writer.Write(i); break;
                case Enum e: writer.Write(e); break;
                default: writer.WriteSerializable((ISerializable)LocalValue); break;
            }
        }

        public bool Equals(FollowValue<T> other) =>
            other != null && Follow == other.Follow && EqualityComparer<T>.Default.Equals(LocalValue, other.LocalValue);

        public override bool Equals(object obj) => obj is FollowValue<T> other && Equals(other);

        public override int GetHashCode() => Follow.GetHashCode();

        public static implicit operator T(FollowValue<T> value) => value.Value;
    }
}
