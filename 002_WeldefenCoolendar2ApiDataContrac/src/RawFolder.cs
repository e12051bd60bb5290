using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// 하위 폴더 공유 속성 정보가 없는 폴더 정보.
    /// </summary>
    /// <remarks>
    /// 1. db 테이블에 저장되는 폴더 정보에 대응됩니다.
    /// </remarks>
    [DataContract]
    public class RawFolder : DataContractBase, IEquatable<RawFolder>
    {
        #region 객체의 기본값 (정적) =======================================|

        /// <summary>
        /// 폴더 이름의 제약 조건.
        /// </summary>
        static private Data.DataConstraint NameConstraint { get; set; }

        /// <summary>
        /// 폴더 설명의 제약 조건.
        /// </summary>
        static private Data.DataConstraint DescriptionConstraint { get; set; }

        /// <summary>
        /// These limits are built once for the type. Name may not be null and holds at most 255
        /// characters. Description has only the 1000-character limit, and its Nullable is left as
        /// DataConstraint sets it. These are the lengths noted on FolderFilter.SearchWords.
        /// </summary>
        static RawFolder()
        {
            DataConstraint nameConstraint = new DataConstraint();
            nameConstraint.Nullable = false;
            nameConstraint.MaximumLength = 255;
            NameConstraint = nameConstraint;

            DataConstraint descriptionConstraint = new DataConstraint();
            descriptionConstraint.MaximumLength = 1000;
            DescriptionConstraint = descriptionConstraint;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 기본 생성자.
        /// </summary>
        public RawFolder() { }
        /// <summary>
        /// 기본값을 생성하는 생성자.
        /// </summary>
        /// <param name="createDefault">기본값을 생성할 것인지 알려주는 값.</param>
        public RawFolder(bool createDefault)
            : base(createDefault) { }
        /// <summary>
        /// 다른 인스턴스에서 복사해 오는 생성자.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public RawFolder(RawFolder objectToImport) { this.Import(objectToImport); }

        #endregion

        #region Methods (protected, public)

        /// <summary>
        /// 기본값을 지정합니다.
        /// </summary>
        /// <remarks>
        /// 제일 처음에 반드시 base.ResetToDefaults()를 호출해 주어야 합니다.
        /// 또한 부모 폴더 키를 null로 설정해 둡니다.
        /// </remarks>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            this.ParentKey = null;
            // Key and OwnerKey start at -1 until real keys are assigned.
            this.Key = -1;
            this.OwnerKey = -1;
            // The default name is non-null, so a freshly defaulted folder passes ValidateName,
            // whose constraint is not nullable.
            this.Name = "Unnamed folder";
            this.Description = null;
            // Takes the current time with the local offset at the moment defaults are set. Import
            // copies the source's time instead.
            this.CreateDate = DateTimeOffset.Now;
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
        /// 키.
        /// </summary>
        [DataMember]
        public int Key
        {
            get { return this.key; }
            set { this.SetProperty(ref this.key, value); }
        }
        private int key;

        /// <summary>
        /// 소유자 사용자 키.
        /// </summary>
        [DataMember]
        public int OwnerKey
        {
            get { return this.ownerKey; }
            set { this.SetProperty(ref this.ownerKey, value); }
        }
        private int ownerKey;

        /// <summary>
        /// 이름.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.SetProperty(ref this.name, value); }
        }
        private string name;

        /// <summary>
        /// 설명.
        /// </summary>
        [DataMember]
        public string Description
        {
            get { return this.description; }
            set { this.SetProperty(ref this.description, value); }
        }
        private string description;

        /// <summary>
        /// 생성 시간.
        /// </summary>
        [DataMember]
        public DateTimeOffset CreateDate
        {
            get { return this.createDate; }
            set { this.SetProperty(ref this.createDate, value); }
        }
        private DateTimeOffset createDate;

        /// <summary>
        /// 생성 시간 (로컬 타임).
        /// </summary>
        public DateTime LocalCreateDate { get { return this.CreateDate.LocalDateTime; } }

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
            // Empty and whitespace-only descriptions become null, so "", "  " and null compare
            // equal after Normalize. Name is not changed here.
            if (string.IsNullOrWhiteSpace(this.Description) == true) { this.Description = null; }
        }

        /// <summary>
        /// 다른 인스턴스를 복사해 옵니다.
        /// </summary>
        /// <param name="objectToImport">복사해 올 대상.</param>
        public void Import(RawFolder objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }

            base.Import(objectToImport);
            this.ParentKey = objectToImport.ParentKey;
            this.Key = objectToImport.Key;
            this.OwnerKey = objectToImport.OwnerKey;
            this.Name = objectToImport.Name;
            this.Description = objectToImport.Description;
            this.CreateDate = objectToImport.CreateDate;
        }

        /// <summary>
        /// 해시 코드를 계산합니다.
        /// </summary>
        /// <returns>해시 코드.</returns>
        public override int GetHashCode()
        {
            // The hash is the key alone. Folders that are equal always have equal keys, so this
            // agrees with Equals. For example, folder 42 hashes to 42.
            return
                this.Key;
        }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="obj">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public override bool Equals(object obj) { return this.Equals(obj as RawFolder); }

        /// <summary>
        /// 같은 개체인지 비교합니다.
        /// </summary>
        /// <param name="other">비교할 개체.</param>
        /// <returns>같으면 true, 같지 않으면 false.</returns>
        public bool Equals(RawFolder other)
        {
            if (other == null) { return false; }

            // CreateDate uses DateTimeOffset ==, which compares the instant itself. 09:00 +09:00
            // therefore equals 00:00 +00:00. Name and Description are compared ordinal and
            // case-sensitive.
            return
                base.Equals(other) &&
                this.ParentKey == other.ParentKey &&
                this.Key == other.Key &&
                this.OwnerKey == other.OwnerKey &&
                this.Name == other.Name &&
                this.Description == other.Description &&
                this.CreateDate == other.CreateDate;
        }

        #endregion

        #region Methods (정적) ============================================

        /// <summary>
        /// 이름에 대한 문자열의 유효성을 검사합니다. (Validate 메소드의 단계 중에서 문자열 유효성 검사에 해당)
        /// </summary>
        /// <param name="name">검사할 문자열.</param>
        public static void ValidateName(string name)
        {
            // The resource string names the field in the constraint's error text.
            NameConstraint.Validate(Properties.Resources.N_FolderName, name);
        }

        /// <summary>
        /// 설명에 대한 문자열의 유효성을 검사합니다. (Validate 메소드의 단계 중에서 문자열 유효성 검사에 해당)
        /// </summary>
        /// <param name="description">검사할 문자열.</param>
        public static void ValidateDescription(string description)
        {
            // Null passes here unless the constraint's default forbids it. Only the length rule is
            // set for Description.
            DescriptionConstraint.Validate(Properties.Resources.N_Description, description);
        }

        #endregion

        #region Methods (공개 / 현재 인스턴스) =============================

        public void ValidateName() { ValidateName(this.Name); }
        public void ValidateDescription() { ValidateDescription(this.Description); }

        #endregion


        #region Methods (오버라이드)

        /// <summary>
        /// 유효한 상태인지 검사합니다.
        /// </summary>
        /// <remarks>
        ///  1. base.Validate()는 먼저 호출해 주어야 합니다.
        /// </remarks>
        public override void Validate()
        {
            base.Validate();
            this.ValidateName();
            this.ValidateDescription();
        }

        #endregion
    }
}
