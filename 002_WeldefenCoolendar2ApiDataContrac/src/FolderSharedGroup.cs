using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// 폴더 그룹 공유 속성.
    /// </summary>
    /// <remarks>
    /// 1. db 테이블에 저장되는 폴더 그룹 공유 정보에 대응됩니다.
    /// </remarks>
    [DataContract]
    public class FolderSharedGroup : DataContractBase, IEquatable<FolderSharedGroup>
    {
		#region Constructors

		/// <summary>
		/// 기본 생성자.
		/// </summary>
		public FolderSharedGroup() { }
		/// <summary>
		/// 기본값을 생성하는 생성자.
		/// </summary>
		/// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
		public FolderSharedGroup(bool createDefault)
			: base(createDefault) { }
		/// <summary>
		/// 다른 인스턴스에서 복사해 오는 생성자.
		/// </summary>
		/// <param name="objectToImport">복사해 올 대상.</param>
		public FolderSharedGroup(FolderSharedGroup objectToImport) { this.Import(objectToImport); }

        #endregion

        #region Methods (protected, public)

        /// <summary>
        /// 기본값을 지정합니다.
        /// </summary>
        /// <remarks>
        /// 1. 제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.
        /// 2. groupKey = -1는 어디까지나 기본값에 불과합니다. FolderSharedGroup 객체가 가지고 있는 groupKey이 기본값 상태라고 해서, 인증 과정 등을 면제해 줄 필요가 전혀 없습니다.
        /// </remarks>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            this.GroupKey = -1;
            // A new group share starts with Read authority.
            this.Authority = FolderAuthority.Read;
        }

        #endregion

        #region 공개 속성 =================================================

        /// <summary>
        /// 그룹 키.
        /// </summary>
        [DataMember]
        public int GroupKey
        {
            get { return this.groupKey; }
            set { this.SetProperty(ref this.groupKey, value); }
        }
        private int groupKey;

        /// <summary>
        /// 권한.
        /// </summary>
        [DataMember]
        public FolderAuthority Authority
        {
            get { return this.authority; }
            set { this.SetProperty(ref this.authority, value); }
        }
        private FolderAuthority authority;

        #endregion

        #region Methods (공개)

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(FolderSharedGroup objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            // Only these two fields are added on top of what base.Import copies.
            this.GroupKey = objectToImport.GroupKey;
            this.Authority = objectToImport.Authority;
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // For example, GroupKey 6 and an Authority whose int value is 2 give 6 ^ 2 = 4. Equal
            // entries share both fields, so the hash agrees with Equals.
            return
                this.GroupKey ^
                (int)this.Authority;
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as FolderSharedGroup); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(FolderSharedGroup other)
        {
            if (other == null) { return false; }

            // Authority is part of equality, so one group listed twice with different authorities
            // counts as two shares. Folder.Normalize keeps both.
            return
                base.Equals(other) &&
                this.GroupKey == other.GroupKey &&
                this.Authority == other.Authority;
        }

        #endregion
    }
}
