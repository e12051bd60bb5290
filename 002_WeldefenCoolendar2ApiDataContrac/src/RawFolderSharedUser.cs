using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// 폴더 ID 정보가 추가된 폴더 사용자 공유 속성.
    /// </summary>
    /// <remarks>
    /// 1. db 테이블에 저장되는 폴더 사용자 공유 정보에 대응됩니다.
    /// </remarks>
    [DataContract]
    public class RawFolderSharedUser : FolderSharedUser, IEquatable<RawFolderSharedUser>
    {
		#region Constructors

		/// <summary>
		/// 기본 생성자.
		/// </summary>
		public RawFolderSharedUser() { }
		/// <summary>
		/// 기본값을 생성하는 생성자.
		/// </summary>
		/// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
		public RawFolderSharedUser(bool createDefault)
			: base(createDefault) { }
		/// <summary>
		/// 다른 인스턴스에서 복사해 오는 생성자.
		/// </summary>
		/// <param name="objectToImport">복사해 올 대상.</param>
		public RawFolderSharedUser(RawFolderSharedUser objectToImport) { this.Import(objectToImport); }

        #endregion

        #region Methods (protected, public)

        /// <summary>
        /// 기본값을 지정합니다.
        /// </summary>
        /// <remarks>
        /// 1. 제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.
        /// 2. folderKey = -1는 어디까지나 기본값에 불과합니다. RawFolderSharedUser 객체가 가지고 있는 folderKey이 기본값 상태라고 해서, 인증 과정 등을 면제해 줄 필요가 전혀 없습니다.
        /// </remarks>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            // Base defaults have already set UserKey and Authority. Only FolderKey is added here.
            this.FolderKey = -1;
        }

        #endregion

        #region 공개 속성 =================================================

        /// <summary>
        /// 폴더 키.
        /// </summary>
        [DataMember]
        public int FolderKey
        {
            get { return this.folderKey; }
            set { this.SetProperty(ref this.folderKey, value); }
        }
        private int folderKey;

        #endregion

        #region Methods (공개)

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(RawFolderSharedUser objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            // base.Import copies the user key and authority. Only FolderKey is copied here.
            this.FolderKey = objectToImport.FolderKey;
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // The hash is FolderKey alone and ignores UserKey and Authority. Equal entries always
            // share a FolderKey, so it still agrees with Equals. For example, FolderKey 12 hashes
            // to 12.
            return
                this.FolderKey;
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as RawFolderSharedUser); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(RawFolderSharedUser other)
        {
            if (other == null) { return false; }

            // base.Equals resolves to FolderSharedUser.Equals(FolderSharedUser), so UserKey and
            // Authority are compared before FolderKey.
            return
                base.Equals(other) &&
                this.FolderKey == other.FolderKey;
        }

        #endregion
    }
}
