/*
 * Adds per-group and per-user sharing entries to a folder record, on top of the base folder
 * fields. Import deep-copies both lists entry by entry, and Normalize turns each list into a
 * duplicate-free array, with an empty array in place of null. Validate runs the base checks, then
 * requires both lists to be non-null with no null entries, and validates each entry. Equality and
 * hashing combine the base result with the two lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// 폴더 정보.
    /// </summary>
    [DataContract]
    public class Folder : RawFolder, IEquatable<Folder>
    {
        #region Constructors

        /// <summary>
        /// 기본 생성자.
        /// </summary>
        public Folder() { }
        /// <summary>
        /// 기본값을 생성하는 생성자.
        /// </summary>
        /// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
        public Folder(bool createDefault)
            : base(createDefault) { }
        /// <summary>
        /// 다른 인스턴스에서 복사해 오는 생성자.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public Folder(Folder objectToImport) { this.Import(objectToImport); }

        #endregion

        #region Methods (protected, public)

        /// <summary>
        /// 기본값을 지정합니다.
        /// </summary>
        /// <remarks>제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.</remarks>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // Both lists start as empty arrays rather than null, so a default folder passes
            // ValidateSharedGroups and ValidateSharedUsers.
            this.SharedGroups = EmptyArray<FolderSharedGroup>.Value;
            this.SharedUsers = EmptyArray<FolderSharedUser>.Value;
        }

        #endregion

        #region 공개 속성 =================================================

        /// <summary>
        /// 그룹별 공유 속성.
        /// </summary>
        [DataMember]
        public IList<FolderSharedGroup> SharedGroups
        {
            get { return this.sharedGroups; }
            set { this.SetProperty(ref this.sharedGroups, value); }
        }
        private IList<FolderSharedGroup> sharedGroups;

        /// <summary>
        /// 사용자별 공유 속성.
        /// </summary>
        [DataMember]
        public IList<FolderSharedUser> SharedUsers
        {
            get { return this.sharedUsers; }
            set { this.SetProperty(ref this.sharedUsers, value); }
        }
        private IList<FolderSharedUser> sharedUsers;

        #endregion

        #region Methods (공개)

        /// <summary>
        /// 값을 보정합니다.
        /// </summary>
        /// <remarks>
        /// 1. base.Normalize()는 자식 클래스의 것이 다 호출된 다음에 호출합니다.
        /// </remarks>
        public override void Normalize()
        {
            base.Normalize();

            if (this.SharedGroups != null)
            {
                // Null entries are skipped here, but Distinct keeps one null, so a list holding
                // nulls still fails Validate after normalizing.
                foreach (FolderSharedGroup sharedGroup in this.SharedGroups)
                {
                    if (sharedGroup != null) { sharedGroup.Normalize(); }
                }
                // Distinct uses FolderSharedGroup.Equals and GetHashCode, so entries with the same
                // GroupKey and Authority collapse into one. The result is an array, so calling Add
                // on it afterwards throws NotSupportedException.
                this.SharedGroups = this.SharedGroups.Distinct().ToArray();
            }
            else { this.SharedGroups = EmptyArray<FolderSharedGroup>.Value; }

            if (this.SharedUsers != null)
            {
                foreach (FolderSharedUser sharedUser in this.SharedUsers)
                {
                    if (sharedUser != null) { sharedUser.Normalize(); }
                }
                this.SharedUsers = this.SharedUsers.Distinct().ToArray();
            }
            else { this.SharedUsers = EmptyArray<FolderSharedUser>.Value; }
        }

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(Folder objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            // Each entry is copied with its own copy constructor, so the two folders share no list
            // or entry instances.
            if (objectToImport.SharedGroups != null)
            {
                // The new array has the source's count and is then filled slot by slot; a null
                // source entry makes the copy constructor throw ArgumentNullException.
                this.SharedGroups = new FolderSharedGroup[objectToImport.SharedGroups.Count];
                for (int indexInImportData = 0; indexInImportData < this.SharedGroups.Count; indexInImportData++)
                {
                    this.SharedGroups[indexInImportData] = new FolderSharedGroup(objectToImport.SharedGroups[indexInImportData]);
                }
            }
            else { this.SharedGroups = null; }
            if (objectToImport.SharedUsers != null)
            {
                this.SharedUsers = new FolderSharedUser[objectToImport.SharedUsers.Count];
                for (int indexInImportData = 0; indexInImportData < this.SharedUsers.Count; indexInImportData++)
                {
                    this.SharedUsers[indexInImportData] = new FolderSharedUser(objectToImport.SharedUsers[indexInImportData]);
                }
            }
            else { this.SharedUsers = null; }
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // Only the base hash and the list counts are mixed, so entry contents do not change
            // the hash. A null list adds -1 where an empty list adds 0. Example: base hash 7 with
            // two groups and a null user list gives 7 ^ 2 ^ -1 = -6.
            return
                base.GetHashCode() ^
                (this.SharedGroups != null ? this.SharedGroups.Count : -1) ^
                (this.SharedUsers != null ? this.SharedUsers.Count : -1);
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as Folder); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(Folder other)
        {
            if (other == null) { return false; }

            // base.Equals binds to RawFolder.Equals(RawFolder), so all base fields, including
            // CreateDate, must match before the lists are compared.
            return
                base.Equals(other) &&
                DataContractBase.Equals(this.SharedGroups, other.SharedGroups) &&
                DataContractBase.Equals(this.SharedUsers, other.SharedUsers);
        }

        #endregion

        #region Methods (정적) ============================================

        /// <summary>
        /// 그룹별 공유 속성이 유효한지 검사합니다.
        /// </summary>
        /// <param name="sharedGroups">검사할 대상.</param>
        public static void ValidateSharedGroups(IList<FolderSharedGroup> sharedGroups)
        {
            // Null is rejected here, so Normalize must run first on a folder whose lists may be
            // null.
            if (sharedGroups == null) { throw new ArgumentNullException(string.Format(Properties.Resources.S_TheNameCanNotBeNull, "SharedGroups")); }
            foreach (FolderSharedGroup sharedGroup in sharedGroups)
            {
                // An entry is checked for null before Validate is called on it, so a null entry
                // raises ArgumentNullException rather than NullReferenceException.
                if (sharedGroup == null) { throw new ArgumentNullException(string.Format(Properties.Resources.S_TheNameCanNotContainNull, "SharedGroups")); }
                sharedGroup.Validate();
            }
        }
        /// <summary>
        /// 사용자별 공유 속성이 유효한지 검사합니다.
        /// </summary>
        /// <param name="sharedUsers">검사할 대상.</param>
        public static void ValidateSharedUsers(IList<FolderSharedUser> sharedUsers)
        {
            // This follows the same rules as ValidateSharedGroups, applied to the user entries.
            if (sharedUsers == null) { throw new ArgumentNullException(string.Format(Properties.Resources.S_TheNameCanNotBeNull, "SharedUsers")); }
            foreach (FolderSharedUser sharedUser in sharedUsers)
            {
                if (sharedUser == null) { throw new ArgumentNullException(string.Format(Properties.Resources.S_TheNameCanNotContainNull, "SharedUsers")); }
                sharedUser.Validate();
            }
        }

        #endregion

        #region Methods (공개 / 현재 인스턴스) =============================

        /// <summary>
        /// These wrappers let callers check a single list of this instance without running the
        /// whole Validate.
        /// </summary>
        public void ValidateSharedGroups() { ValidateSharedGroups(this.SharedGroups); }
        public void ValidateSharedUsers() { ValidateSharedUsers(this.SharedUsers); }

        #endregion

        #region Methods (오버라이드) ======================================

        /// <summary>
        /// 유효한 상태인지 검사합니다.
        /// </summary>
        /// <remarks>base.Validate()는 먼저 호출해 주어야 합니다.</remarks>
        public override void Validate()
        {
            // The base checks on name and description run first, so a bad name is reported before
            // any sharing-list problem.
            base.Validate();
            this.ValidateSharedGroups();
            this.ValidateSharedUsers();
        }

        #endregion
    }
}
