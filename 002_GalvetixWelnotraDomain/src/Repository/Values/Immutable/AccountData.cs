/*
 * Holds one user's login name or email, password, remaining pro minutes, session token, display
 * names and completed tutorial ids, all as get-only properties with a versioned binary form.
 * Serialize writes the seven fields in constructor order. Deserialize reads them back in that
 * order for version 3. Versions 2 and 1 read shorter records and fill the missing fields with
 * defaults. The copy constructor and InvalidateToken each give the new instance its own copy of
 * the tutorial list, so editing one list never shows in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Utils.Serialization;

namespace Galvetix.Welnotra.Domain.Repository.Values.Immutable
{
    public class AccountData : IEquatable<AccountData>, ISerializable
    {
        public string UsernameOrEmail { get; }
        public string Password { get; }
        public int MinutesLeftOfPro { get; }
        public string Token { get; }
        public string Username { get; }
        public string Name { get; }
        /// <summary>
        /// The property is get-only but the list itself can still be changed in place, and such
        /// changes affect Equals and GetHashCode.
        /// </summary>
        public List<int> TutorialsCompleted { get; }
        
        /// <summary>
        /// Layout number for what Serialize writes now; Deserialize needs a branch for every value
        /// this has had.
        /// </summary>
        public int Version => 3;
        
        public AccountData(string usernameOrEmail, string password, int minutesLeftOfPro, string token, string username, string name, List<int> tutorialsCompleted)
        {
            UsernameOrEmail = usernameOrEmail;
            Password = password;
            MinutesLeftOfPro = minutesLeftOfPro;
            Token = token;
            Username = username;
            Name = name;
            TutorialsCompleted = tutorialsCompleted;
        }

        /// <summary>
        /// Strings start null and minutes at zero, but the list is empty rather than null, so
        /// Serialize, Equals and the copy constructor can call ToArray, SequenceEqual and ToList on
        /// it.
        /// </summary>
        public AccountData() : this(null, null, default, null, null, null, new List<int>()) {}
        public AccountData(AccountData other) : this (other.UsernameOrEmail, other.Password, other.MinutesLeftOfPro, other.Token, other.Username, other.Name, other.TutorialsCompleted.ToList()) {}       

        public bool Equals(AccountData other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            // Tutorials compare in order, so lists [1,2] and [2,1] make two otherwise identical
            // accounts unequal.
            return UsernameOrEmail == other.UsernameOrEmail && Password == other.Password && MinutesLeftOfPro == other.MinutesLeftOfPro && Token == other.Token && Username == other.Username && Name == other.Name && TutorialsCompleted.SequenceEqual(other.TutorialsCompleted);
        }
        public void Serialize(IStreamWriter writer)
        {
            writer.Write(UsernameOrEmail);
            writer.Write(Password);
            writer.Write(MinutesLeftOfPro);
            writer.Write(Token);
            writer.Write(Username);
            writer.Write(Name);
            // The list goes last as an int array, matching the final ReadIntArray in the version 3
            // branch.
            writer.Write(TutorialsCompleted.ToArray());
        }

        /// <summary>
        /// Builds a new instance with Token set to null and every other field kept; the original is
        /// unchanged.
        /// </summary>
        public AccountData InvalidateToken() => new AccountData(UsernameOrEmail, Password, MinutesLeftOfPro, null, Username, Name, TutorialsCompleted.ToList());

        public static AccountData Deserialize(IStreamReader reader, int version)
        {
            // Arguments are evaluated left to right, so the reads happen in exactly the field
            // order Serialize writes.
            if (version == 3) return new AccountData(reader.ReadString(), reader.ReadString(), reader.ReadInt(), reader.ReadString(), reader.ReadString(), reader.ReadString(), reader.ReadIntArray().ToList());
            // Version 2 records end after Name, so the tutorial list starts empty.
            if (version == 2) return new AccountData(reader.ReadString(), reader.ReadString(), reader.ReadInt(), reader.ReadString(), reader.ReadString(), reader.ReadString(), new List<int>());
            // Version 1 records hold only the first four fields, so Username and Name come back
            // null.
            if (version == 1) return new AccountData(reader.ReadString(), reader.ReadString(), reader.ReadInt(), reader.ReadString(), null, null, new List<int>());
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass instance never equals a base instance, even
            // with equal fields.
            if (obj.GetType() != GetType()) return false;
            return Equals((AccountData) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds each field into the hash by multiplying by 31 and adding, with null
                // strings counting as 0 and overflow wrapping inside unchecked. With every string
                // null, zero minutes and no tutorials, each step only multiplies, giving 17·31^6
                // wrapped to 32 bits.
                int hash = 17;
                hash = hash * 31 + (UsernameOrEmail?.GetHashCode() ?? 0);
                hash = hash * 31 + (Password?.GetHashCode() ?? 0);
                hash = hash * 31 + MinutesLeftOfPro;
                hash = hash * 31 + (Token?.GetHashCode() ?? 0);
                hash = hash * 31 + (Username?.GetHashCode() ?? 0);
                hash = hash * 31 + (Name?.GetHashCode() ?? 0);
                // Tutorial ids are folded in list order, which matches the ordered SequenceEqual
                // used by Equals.
                if (TutorialsCompleted != null)
                    foreach (var tutorial in TutorialsCompleted) hash = hash * 31 + tutorial;
                return hash;
            }
        }
    }
}
