/*
 * Carries the outcome of a sign-in: the signed-in User and a ticket string. Import deep-copies the
 * user through the User copy constructor. Normalize normalizes the user and passes the ticket
 * through Ticket.NormalizeValue. Validate requires a non-null, valid user and a ticket that
 * Ticket.ValidateValue accepts. Reset gives a default User and the fixed ticket text "Invalid
 * Ticket".
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "User")]
    public class SignInResult : DataContractBase, IEquatable<SignInResult>
    {
        #region Fields

        private User user;
        private string ticket;

        #endregion

        #region Constructors

        public SignInResult()
        {
        }

        public SignInResult(bool createDefault)
            : base(createDefault)
        {
        }

        public SignInResult(SignInResult objectToImport)
        {
            this.Import(objectToImport);
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // The user is a fresh User built with createDefault true, so a reset result does not
            // hold a null user.
            this.User = new User(true);
            this.Ticket = "Invalid Ticket";
        }

        #endregion

        #region User

        #region Declaration

        [DataMember]
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "User")]
        public User User
        {
            get { return this.user; }
            set { this.SetProperty(ref this.user, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region Ticket

        #region Declaration

        [DataMember]
        public string Ticket
        {
            get { return this.ticket; }
            set { this.SetProperty(ref this.ticket, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region Normalization

        public override void Normalize()
        {
            base.Normalize();

            if (this.User != null)
            {
                this.User.Normalize();
            }

            // The type name is written in full because inside this class the bare name Ticket
            // resolves to the Ticket property, not the Ticket type.
            this.Ticket = Weldefen.Coolendar2Api.DataContracts.Ticket.NormalizeValue(this.Ticket);
        }

        #endregion

        #region Import

        public void Import(SignInResult objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            if (objectToImport.User != null)
            {
                // A new User copy, so later changes to the imported result's user do not reach
                // this one.
                this.User = new User(objectToImport.User);
            }
            else
            {
                this.User = null;
            }

            // Strings are immutable, so sharing the reference is enough.
            this.Ticket = objectToImport.Ticket;
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // A null member contributes -1, so a result with both members null hashes to -1 ^ -1 =
            // 0.
            return (this.User != null ? this.User.GetHashCode() : -1)
                ^ (this.Ticket != null ? this.Ticket.GetHashCode() : -1);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SignInResult);
        }

        public bool Equals(SignInResult other)
        {
            if (ReferenceEquals(other, null)) return false;
            return base.Equals(other)
                && DataContractBase.Equals(this.User, other.User)
                && this.Ticket == other.Ticket;
        }

        #endregion

        #region Validation

        /// <exception cref="ArgumentException">user is null</exception>
        /// <exception cref="ArgumentException">user is not valid.</exception>
        public static void ValidateUser(User user)
        {
            if (user == null)
            {
                // A null user raises ArgumentException, not ArgumentNullException, with the
                // resource message filled in with "User".
                throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeNull, "User"));
            }

            user.Validate();
        }

        /// <exception cref="ArgumentException">User is null</exception>
        /// <exception cref="ArgumentException">User is not valid.</exception>
        public void ValidateUser()
        {
            ValidateUser(this.User);
        }

        /// <exception cref="ArgumentException">ticket is not valid.</exception>
        public static void ValidateTicket(string ticket)
        {
            Weldefen.Coolendar2Api.DataContracts.Ticket.ValidateValue(ticket);
        }

        /// <exception cref="ArgumentException">Invalid ticket</exception>
        public void ValidateTicket()
        {
            ValidateTicket(this.Ticket);
        }

        /// <summary>
        /// Checks run in this order: base, user, ticket. The first failure throws and the remaining
        /// checks are skipped.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            this.ValidateUser();
            this.ValidateTicket();
        }

        #endregion
    }
}
