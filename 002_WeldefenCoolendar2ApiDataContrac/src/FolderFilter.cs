using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// 폴더 목록 검색 필터.
    /// </summary>
    [DataContract]
    public class FolderFilter : Filter, IEquatable<FolderFilter>
    {

        #region 상수 =======================================================

        /// <summary>
        /// The ParentKey value that IsRootParentKey matches.
        /// </summary>
        public const int RootParentKey = -1;
        /// <summary>
        /// Holds the same value ResetToDefaults assigns to SearchTargets. The two need to stay the
        /// same.
        /// </summary>
        public const FolderSearchTargets DefaultSearchTargets = FolderSearchTargets.All;

        #endregion

        #region Constructors

		/// <summary>
		/// 기본 생성자.
		/// </summary>
		public FolderFilter() { }

		/// <summary>
		/// 기본값을 생성하는 생성자.
		/// </summary>
		/// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
		public FolderFilter(bool createDefault)
			: base(createDefault) { }

		/// <summary>
		/// 다른 인스턴스에서 복사해 오는 생성자.
		/// </summary>
		/// <param name="objectToImport">복사해 올 대상.</param>
		public FolderFilter(FolderFilter objectToImport) { this.Import(objectToImport); }

        #endregion

        #region Methods (public)

        /// <summary>
        /// 기본값을 지정합니다.
        /// </summary>
        /// <remarks>제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.</remarks>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.ParentKey = null;
            this.OwnerKeys = null;
            this.SearchTargets = FolderSearchTargets.All;
            this.SearchWords = null;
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
            // Duplicate owners are removed and the first-seen order is kept. Unlike
            // FolderSecurityFilter.GroupKeys, an empty list stays empty here and null stays null.
            if (this.OwnerKeys != null) { this.OwnerKeys = this.OwnerKeys.Distinct().ToArray(); }
            this.SearchWords = NormalizeSearchWords(this.SearchWords);
        }

        #endregion

        #region 공개 속성 ==================================================

        /// <summary>
        /// 부모 폴더 키.
        /// </summary>
        [DataMember]
        public int? ParentKey
        {
            get { return this.parentKey; }
            set { this.SetProperty(ref this.parentKey, value); }
        }
        private int? parentKey;
        /// <summary>
        /// This is true only when ParentKey is -1. A null ParentKey is not treated as root here.
        /// </summary>
        public bool IsRootParentKey { get { return this.ParentKey == RootParentKey; } }

        /// <summary>
        /// 소유자 사용자 키.
        /// </summary>
        [DataMember]
        public IList<int> OwnerKeys
        {
            get { return this.ownerKeys; }
            set { this.SetProperty(ref this.ownerKeys, value); }
        }
        private IList<int> ownerKeys;

        /// <summary>
        /// 검색 기준.
        /// </summary>
        [DataMember]
        public FolderSearchTargets SearchTargets
        {
            get { return this.searchTargets; }
            set { this.SetProperty(ref this.searchTargets, value); }
        }
        private FolderSearchTargets searchTargets;

        /// <summary>
        /// 검색어.
        /// </summary>
        /// <remarks>설명 최대 길이: 1000, 폴더 이름 최대 길이: 255</remarks>
        [DataMember]
        public string SearchWords
        {
            get { return this.searchWords; }
            set { this.SetProperty(ref this.searchWords, value); }
        }
        private string searchWords;

        #endregion

        #region Methods (공개)

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(FolderFilter objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            this.ParentKey = objectToImport.ParentKey;
            // Owner keys are copied into a new array, so the two filters do not share one list.
            if (objectToImport.OwnerKeys != null) { this.OwnerKeys = objectToImport.OwnerKeys.ToArray(); }
                else { this.OwnerKeys = null; }
            this.SearchTargets = objectToImport.SearchTargets;
            this.SearchWords = objectToImport.SearchWords;
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // Only ParentKey and the owner count feed the hash, so filters that differ only in
            // SearchTargets or SearchWords share a hash. A null ParentKey hashes like 0. For
            // example, the root parent -1 with 3 owners gives -1 ^ 3 = -4.
            return
                (this.ParentKey.HasValue == false ? 0 : this.ParentKey.Value) ^
                (this.OwnerKeys == null ? 0 : this.OwnerKeys.Count);
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as FolderFilter); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(FolderFilter other)
        {
            if (other == null) { return false; }

            // SearchWords uses string ==, which is ordinal and case-sensitive. Null equals only
            // null.
            return
                base.Equals(other) &&
                this.ParentKey == other.ParentKey &&
                DataContractBase.Equals(this.OwnerKeys, other.OwnerKeys) &&
                this.SearchTargets == other.SearchTargets &&
                this.SearchWords == other.SearchWords;
        }

        #endregion

        #region Methods (정적) ============================================

        /// <summary>
        /// 검색 대상 매개 변수가 유효한지 검사합니다.
        /// </summary>
        /// <param name="searchTargets">검사할 대상.</param>
        public static void ValidateSearchTargets(FolderSearchTargets searchTargets)
        {
            // Only the value 0 is rejected. Any other value passes this check.
            if (searchTargets == 0) { throw new ArgumentException(Properties.Resources.S_SearchTargetsCanNotBeZero); }
        }

        #endregion

        #region Methods (공개 / 현재 인스턴스) =============================

        public void ValidateSearchTargets() { ValidateSearchTargets(this.SearchTargets); }
        public void ValidateSearchWords() { ValidateSearchWords(this.SearchWords); }

        #endregion

        #region Methods (오버라이드) ======================================

        /// <summary>
        /// 유효한 상태인지 검사합니다.
        /// </summary>
        /// <remarks>base.Validate()는 먼저 호출해 주어야 합니다.</remarks>
        public override void Validate()
        {
            base.Validate();
            this.ValidateSearchTargets();
            this.ValidateSearchWords();
        }

        #endregion
    }
}
