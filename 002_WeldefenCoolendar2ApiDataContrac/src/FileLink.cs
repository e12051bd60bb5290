using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
	/// <summary>
	/// 파일 링크 정보.
	/// </summary>
	[DataContract]
    public class FileLink : DataContractBase, IEquatable<FileLink>
    {
        /// <summary>
        /// 기본 생성자.
        /// </summary>
        public FileLink() { }
        /// <summary>
        /// 기본값을 생성하는 생성자.
        /// </summary>
        /// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
        public FileLink(bool createDefault)
            : base(createDefault) { }
        /// <summary>
        /// 다른 인스턴스에서 복사해 오는 생성자.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public FileLink(FileLink objectToImport) { this.Import(objectToImport); }

        /// <summary>
        /// 기본값을 지정합니다.
        /// </summary>
		/// <remarks>제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.</remarks>
        public override void ResetToDefaults()
        {
            // Base defaults run first so the values set below are the ones this class leaves in
            // place.
            base.ResetToDefaults();

            // Each reset builds a new key object, so two defaulted links never share one key
            // instance.
            this.Key = new FileLinkKey(true);
            // -1 is only the default owner. FileLink.Validate checks the key but not OwnerKey.
            this.OwnerKey = -1;
            // Takes the current time with the local offset at the moment defaults are set.
            this.CreateDate = DateTimeOffset.Now;
        }

        #region 공개 속성 =================================================

        /// <summary>
        /// 키.
        /// </summary>
        /// <remarks>null이어서는 안 됩니다. OwnerKey는 키가 아닙니다.</remarks>
        [DataMember]
        public FileLinkKey Key
        {
            get { return this.key; }
            set { this.SetProperty(ref this.key, value); }
        }
        private FileLinkKey key;

        /// <summary>
        /// 소유자 개체 키.
        /// </summary>
        [DataMember]
        public int OwnerKey
        {
            get { return this.ownerKey; }
            set { this.SetProperty(ref this.ownerKey, value); }
        }
        private int ownerKey;

        /// <summary>
        /// 링크한 시간.
        /// </summary>
        [DataMember]
        public DateTimeOffset CreateDate
        {
            get { return this.createDate; }
            set { this.SetProperty(ref this.createDate, value); }
        }
        private DateTimeOffset createDate;

        /// <summary>
        /// 링크한 시간 (로컬 타임).
        /// </summary>
        public DateTime LocalCreateDate { get { return this.CreateDate.LocalDateTime; } }

        #endregion

        #region Methods (공개)

        /// <summary>
        /// 동결합니다.
        /// </summary>
		/// <remarks>동결 직전에 반드시 base.Freeze()를 호출해 주어야 합니다.</remarks>
        public override void Freeze()
        {
            base.Freeze();
            // The key is a separate object, so it is frozen together with this link. A null key is
            // skipped.
            if (this.Key != null) { this.Key.Freeze(); }
        }

        /// <summary>
        /// 값을 보정합니다.
        /// </summary>
        /// <remarks>base.Normalize()는 자식 클래스의 것이 다 호출된 다음에 호출합니다.</remarks>
        public override void Normalize()
        {
            base.Normalize();
            // The key normalizes itself after the base step. A null key is left as it is.
            if (this.Key != null) { this.Key.Normalize(); }
        }

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(FileLink objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            // The key is rebuilt through FileLinkKey's copy constructor, so the two links never
            // share one key instance. A null key stays null.
            if (objectToImport.Key != null) { this.Key = new FileLinkKey(objectToImport.Key); }
                else { this.Key = null; }
            this.OwnerKey = objectToImport.OwnerKey;
            this.CreateDate = objectToImport.CreateDate;
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // The hash depends only on Key, and a null key gives -1. OwnerKey and CreateDate can
            // change without changing the hash.
            if (this.Key == null) { return -1; }
            return this.Key.GetHashCode();
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as FileLink); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(FileLink other) { return this.EqualsExceptCreateDate(other) && this.CreateDate == other.CreateDate; }

        /// <summary>
        /// CreateDate를 제외하고 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool EqualsExceptCreateDate(FileLink other)
        {
            // A null other returns false here, so Equals never reads other.CreateDate. This check
            // ignores CreateDate, so two records of one link made at different times match here
            // but not in Equals.
            if (other == null) { return false; }
            return
                base.Equals(other) &&
                DataContractBase.Equals(this.Key, other.Key) &&
                this.OwnerKey == other.OwnerKey;
        }

        #endregion

        #region Methods (정적) ============================================

        /// <summary>
        /// 키가 유효한지 검사합니다.
        /// </summary>
        /// <param name="key">검사할 대상.</param>
        public static void ValidateKey(FileLinkKey key)
        {
            // A null key raises ArgumentException, with "Key" in the message. A non-null key then
            // runs its own Validate.
            if (key == null) { throw new ArgumentException(string.Format(Properties.Resources.S_TheNameCanNotBeNull, "Key")); }
            key.Validate();
        }

        #endregion

        #region Methods (공개 / 현재 인스턴스) =============================

        public void ValidateKey() { ValidateKey(this.Key); }

        #endregion

        #region Methods (오버라이드) ======================================

        /// <summary>
        /// 유효한 상태인지 검사합니다.
        /// </summary>
        /// <remarks>base.Validate()는 먼저 호출해 주어야 합니다.</remarks>
        public override void Validate()
        {
            base.Validate();
            // Because of this call, a link whose Key is null always fails Validate.
            this.ValidateKey();
        }

        #endregion
    }
}
