/*
 * Models a cymatic, a setting entry inside a bank that holds several expressions and an active
 * index; the scale, the spelling and the setting id all forward to the active expression. Its
 * position in the parent bank, shifted by the bank and palette rotations, gives the 0 to 11 index
 * used for enharmonic lookups. Parent, the rotations and Index all reach through Repository, so
 * Repository must be assigned first. Assigning it also pushes it to the expressions. The sort
 * order on the first expression drives expression changes: GetDefaultExpression picks a start,
 * CalculateNextExpression computes a next index without applying it, and SetActiveExpression
 * stores one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;
using Galvetix.Welnotra.Utils.Threading;

namespace Galvetix.Welnotra.Domain.Repository.Models
{
    public class Cymatic : SettingEntry, IEquatable<Cymatic>, ISerializable
    {

        /// <summary>
        /// The raw stored index may be out of range, because the ActiveExpression getter bounds it
        /// on every read.
        /// </summary>
        int _activeExpression;

        private Repository _repository;
        public override Repository Repository
        {
            get { return _repository; }
            // The repository is pushed only to the expressions in the list at the time of
            // assignment.
            set
            {
                _repository = value;
                foreach (var expression in Expressions)
                {
                    expression.Repository = _repository;
                }
            }
        }

        public CymaticId CymaticId { get; }
        public BankId ParentId { get; }
        public List<Expression> Expressions { get; }

        public int ActiveExpression
        {
            // The index is bounded to 0 to Count-1 at read time, so it stays valid if the
            // expression list changes size.
            get { return MathE.Wrap(_activeExpression, 0, Expressions.Count - 1); }
            private set { _activeExpression = value; }
        }

        public Scale Scale
        {
            get { return Expressions[ActiveExpression].Scale; }
            set { Expressions[ActiveExpression].Scale = value; }
        }

        public EnharmonicSpelling EnharmonicSpelling => Expressions[ActiveExpression].EnharmonicSpelling;
        public bool CanTogglePrefix(Letter key) => EnharmonicSpelling.CanToggle(Setting.ChordPrefix.Value, Index, key);
        /// <summary>
        /// This always reads the first expression's setting, not the active one, so the sort order
        /// comes from one place however the active index moves.
        /// </summary>
        public ExpressionData ExpressionData => Expressions[0].Setting.ExpressionData.Value;


        /// <summary>
        /// This looks up the bank by ParentId and needs Repository to be set.
        /// </summary>
        public Bank Parent => Repository.Banks[ParentId];

        /// <summary>
        ///     The rotation of the bank that this cymatic is a member of
        /// </summary>
        public int LocalRotation => Parent.Rotation;

        /// <summary>
        ///     The rotation of the palette that the bank that this cymatic is a member of is a member of
        /// </summary>
        public int GlobalRotation => Parent.Parent.Rotation;

        /// <summary>
        ///     The index of this banks cymatics with consideration for the local rotation only
        /// </summary>
        public int Index => MathE.Wrap(Parent.CymaticIds.IndexOf(CymaticId) + LocalRotation, 0, 11);

        /// <summary>
        ///     The index of this banks cymatics with consideration for local and global rotations
        /// </summary>
        public int RotatedIndex => MathE.Wrap(Parent.CymaticIds.IndexOf(CymaticId) + LocalRotation + GlobalRotation, 0, 11);

        /// <summary>
        /// The reported setting id follows the active expression and changes whenever the active
        /// index changes.
        /// </summary>
        public override SettingId SettingId => Expressions[ActiveExpression].SettingId;

        public override Id Id => CymaticId;
        public override int Version => 1;

        /// <summary>
        /// The active index is stored before validation. The constructor throws if no expression
        /// carries the given setting id, so an empty list always throws.
        /// </summary>
        public Cymatic(SettingId id, CymaticId cymaticId, BankId parentId, List<Expression> expressions,
            int activeExpression) :
            base(id)
        {
            CymaticId = cymaticId;
            ParentId = parentId;
            Expressions = expressions;
            ActiveExpression = activeExpression;

            if (!expressions.Any(e => e.SettingId.Equals(id)))
                throw new InvalidOperationException("Given setting id must be contained in expressions");
        }

        /// <summary>
        /// The first expression's setting id is used, so an empty list fails on expressions[0]
        /// before any other check.
        /// </summary>
        public Cymatic(CymaticId cymaticId, BankId parentId, List<Expression> expressions, int activeExpression) : this(
            expressions[0].SettingId, cymaticId, parentId, expressions, activeExpression)
        {
        }

        /// <summary>
        /// Each Expression is rebuilt through its copy constructor, and the copy keeps the source's
        /// current setting id and bounded active index. Repository is not assigned here.
        /// </summary>
        public Cymatic(Cymatic other) :
            this(other.SettingId, other.CymaticId, other.ParentId,
                other.Expressions.Select(e => new Expression(e)).ToList(),
                other.ActiveExpression) { }

        public bool Equals(Cymatic other)
        {
            if (other == null)
                return false;

            if (this == other)
                return true;

            // LocalRotation and GlobalRotation go through Parent, so both cymatics need a
            // repository that holds their parent bank and its palette.
            return ParentId.Equals(other.ParentId) &&
                   ActiveExpression == other.ActiveExpression && Expressions.SequenceEqual(other.Expressions) &&
                   LocalRotation == other.LocalRotation && GlobalRotation == other.GlobalRotation &&  base.Equals(other);
        }

        /// <summary>
        /// No setting id is written. On read, the four-argument constructor passes the first
        /// expression's setting id to the base.
        /// </summary>
        public override void Serialize(IStreamWriter writer)
        {
            writer.WriteSerializable(CymaticId);
            writer.WriteSerializable(ParentId);
            writer.WriteListSerializable(Expressions);
            // The bounded value of ActiveExpression is written, not the raw field.
            writer.Write(ActiveExpression);
        }

        public static Cymatic Deserialize(IStreamReader reader, int version)
        {
            switch (version)
            {
                case 1:
                    return new Cymatic(
                        reader.ReadSerializable<CymaticId>(),
                        reader.ReadSerializable<BankId>(),
                        reader.ReadListSerializable<Expression>(),
                        reader.ReadInt());
            }

            throw new UnsupportedVersionException();
        }

        public Degree EnharmonicDegree(Letter key) => EnharmonicSpelling.Degree(Index, key);
        public Solfege EnharmonicSolfege(Letter key) => EnharmonicSpelling.Solfege(Index, key);
        public Letter EnharmonicPrefix(Letter key) => EnharmonicSpelling.Prefix(Index, key);
        public bool EnharmonicValue(Letter key) => EnharmonicSpelling.Value(key);

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((Cymatic) obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// No range check is done here, because the getter bounds the value on read.
        /// </summary>
        public void SetActiveExpression(int expression) => ActiveExpression = expression;
        public int GetDefaultExpression()
        {
            // Ascending starts at the first expression and Descending at the last, while Random
            // and Locked keep the current index.
            return ExpressionData.SortOrder switch
            {
                SortOrder.Ascending => 0,
                SortOrder.Descending => Expressions.Count - 1,
                SortOrder.Random => ActiveExpression,
                SortOrder.Locked => ActiveExpression,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Ascending and Descending step by one and wrap within 0 to max. Random returns 0 when
        /// there are fewer than two expressions, and otherwise may return the current index. The
        /// result is only computed; the caller must pass it to SetActiveExpression.
        /// </summary>
        public int CalculateNextExpression()
        {
            var before = ActiveExpression;
            var max = Expressions.Count - 1;

            return ExpressionData.SortOrder switch
            {
                SortOrder.Ascending => MathE.Wrap(before + 1, 0, max),
                SortOrder.Descending => MathE.Wrap(before - 1, 0, max),
                SortOrder.Random => max < 1 ? 0 : ThreadSafeRandom.Next(0, max + 1),
                SortOrder.Locked => ActiveExpression,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
