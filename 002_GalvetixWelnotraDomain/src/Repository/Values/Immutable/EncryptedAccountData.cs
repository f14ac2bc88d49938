/*
 * Pairs an AccountData with its encrypted, serialized form and keeps the two in step. Building
 * from plain data serializes and encrypts it. Building from a ciphertext string decrypts and
 * deserializes it. Serialize writes only the ciphertext, and Equals compares only the ciphertext.
 * The Set methods leave the instance unchanged: each builds a new AccountData and passes it
 * through the encrypting constructor, so the ciphertext is recomputed.
 */
using System;
using System.Linq;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Utils.Cryptography;
using Galvetix.Welnotra.Utils.Serialization;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.Repository.Values.Immutable
{
    public class EncryptedAccountData : IRepository, ISerializable, IEquatable<EncryptedAccountData>
    {
        /// <summary>
        /// Both EncryptData and the string constructor use this value, so stored ciphertext is read
        /// back with the same value it was written with.
        /// </summary>
        private const string EncryptPass = "<ACCOUNT_DATA_ENCRYPTION_PASSPHRASE>";
        
        public AccountData Data { get; }
        
        private string EncryptedData { get; }

        public int Version => 1;

        /// <summary>
        /// JSON and Deserialize both come through here. The ciphertext is kept as given and
        /// decrypted once to fill Data.
        /// </summary>
        [JsonConstructor]
        public EncryptedAccountData(string encryptedData)
        {
            EncryptedData = encryptedData;
            Data = Serializer.DeserializeServer<AccountData>(Cryptography.Decrypt(encryptedData, EncryptPass));
        }

        /// <summary>
        /// Encrypts an empty AccountData, so even a default instance holds a non-null ciphertext.
        /// </summary>
        public EncryptedAccountData() : this(new AccountData()) {}

        public EncryptedAccountData(AccountData data)
        {
            EncryptedData = EncryptData(data);
            Data = data;
        }

        /// <summary>
        /// Shares the same AccountData reference rather than copying it. Clone relies on this, so
        /// in-place edits to Data.TutorialsCompleted show in both instances.
        /// </summary>
        public EncryptedAccountData(EncryptedAccountData other)
        {
            EncryptedData = other.EncryptedData;
            Data = other.Data;
        }       

        public bool Equals(EncryptedAccountData other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            
            // Only the ciphertext strings are compared. Two instances with equal Data are equal
            // only if their encrypted strings match.
            return EncryptedData == other.EncryptedData;
        }

        public IRepository Clone() => new EncryptedAccountData(this);

        public void Serialize(IStreamWriter writer)
        {
            writer.Write(EncryptedData);
        }

        public static EncryptedAccountData Deserialize(IStreamReader reader, int version)
        {
            if (version == 1) return new EncryptedAccountData(reader.ReadString());
            throw new UnsupportedVersionException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((EncryptedAccountData) obj);
        }

        public override int GetHashCode() => Data.GetHashCode();

        public EncryptedAccountData SetMinutesLeftOfPro(int minutesLeftOfPro)
        {
            // The tutorial list is copied, so the new instance does not share this one's list.
            return new EncryptedAccountData(new AccountData(Data.UsernameOrEmail, Data.Password, minutesLeftOfPro,
                Data.Token, Data.Username, Data.Name, Data.TutorialsCompleted.ToList()));
        }
        
        /// <summary>
        /// The given tutorials list is stored as passed, without copying, so the caller's later
        /// edits to it show in Data.
        /// </summary>
        public EncryptedAccountData SetNameAndTutorials(string username, string name, System.Collections.Generic.List<int> tutorials)
        {
            return new EncryptedAccountData(new AccountData(Data.UsernameOrEmail, Data.Password, Data.MinutesLeftOfPro,
                Data.Token, username, name, tutorials));
        }

        private static string EncryptData(AccountData data) => Cryptography.Encrypt(Serializer.SerializeServer(data), EncryptPass);
    }
}
