using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Folder security filter by a list of group keys and an optional user key. Both are null after
    /// ResetToDefaults.
    /// </summary>
    [DataContract]
    public class FolderSecurityFilter : SecurityFilter, IEquatable<FolderSecurityFilter>
    {
        #region Constructors

		/// <summary>
		/// 기본 생성자.
		/// </summary>
		public FolderSecurityFilter() { }

		/// <summary>
		/// 기본값을 생성하는 생성자.
		/// </summary>
		/// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
		public FolderSecurityFilter(bool createDefault)
			: base(createDefault) { }

		/// <summary>
		/// 다른 인스턴스에서 복사해 오는 생성자.
		/// </summary>
		/// <param name="objectToImport">복사해 올 대상.</param>
		public FolderSecurityFilter(FolderSecurityFilter objectToImport) { this.Import(objectToImport); }

        #endregion

		#region Methods (protected, public)

		/// <summary>
		/// 기본값을 지정합니다.
		/// </summary>
		/// <remarks>제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.</remarks>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
            this.GroupKeys = null;
            this.UserKey = null;
		}

        /// <summary>
        /// 값을 보정합니다.
        /// </summary>
        /// <remarks>
        /// 1. base.Normalize()는 자식 클래스의 것이 다 호출된 다음에 호출합니다.
        /// </remarks>
        public override void Normalize()
        {
            base.Normalize();
            if (this.GroupKeys != null)
            {
                // Duplicates are dropped and the first-seen order is kept, for example {3, 7, 3}
                // becomes {3, 7}. An empty list is replaced by NoDataReturnedButNotEmptyKeyArray,
                // so an empty GroupKeys never survives Normalize. A null list stays null.
                if (this.GroupKeys.Any() == true) { this.GroupKeys = this.GroupKeys.Distinct().ToArray(); }
                else { this.GroupKeys = NoDataReturnedButNotEmptyKeyArray; }
            }
        }

        #endregion

        #region 공개 속성 =================================================

        /// <summary>
        /// 그룹 대상.
        /// </summary>
        [DataMember]
        public IList<int> GroupKeys
        {
            get { return this.groupKeys; }
            set { this.SetProperty(ref this.groupKeys, value); }
        }
        private IList<int> groupKeys;

        [DataMember]
        public int? UserKey
        {
            get { return this.userKey; }
            set { this.SetProperty(ref this.userKey, value); }
        }
        private int? userKey;

        #endregion

        #region Methods (공개)

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(FolderSecurityFilter objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            // The keys are copied into a new array, so later changes to the source list do not
            // reach this filter. A null list is copied as null.
            if (objectToImport.GroupKeys != null) { this.GroupKeys = objectToImport.GroupKeys.ToArray(); }
                else { this.GroupKeys = null; }
            this.UserKey = objectToImport.UserKey;
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // Only the group count and the user key feed the hash, so the order of the keys does
            // not matter. For example, two groups and UserKey 5 give 2 ^ 5 = 7. A null list and a
            // null user each count as 0.
            return
                (this.GroupKeys == null ? 0 : this.GroupKeys.Count) ^
                (this.UserKey.HasValue == false ? 0 : this.UserKey.Value);
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as FolderSecurityFilter); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(FolderSecurityFilter other)
        {
            if (other == null) { return false; }

            // UserKey uses nullable ==, so two null user keys compare equal.
            return
                base.Equals(other) &&
                DataContractBase.Equals(this.GroupKeys, other.GroupKeys) &&
                this.UserKey == other.UserKey;
        }

        #endregion
	}
}
