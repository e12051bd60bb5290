using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    /// <summary>
    /// 사용자별 공개 달력의 정보를 저장합니다.
    /// </summary>
    [DataContract]
    public class PublicCalendarUserSetting : DataContractBase, IEquatable<PublicCalendarUserSetting>
        {
        #region Public Constructors

        public PublicCalendarUserSetting()
            {
            }

        public PublicCalendarUserSetting(Boolean createDefault)
            : base(createDefault)
            {
            }

        public PublicCalendarUserSetting(PublicCalendarUserSetting objectToImport)
            {
            this.Import(objectToImport);
            }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// PublicCalendarKey의 기본값입니다(-1).
        /// </summary>
        public const Int32 DefaultPublicCalendarKey = -1;

        /// <summary>
        /// IsInUse의 기본값입니다(null).
        /// </summary>
        public static readonly Boolean? DefaultIsInUse = null;

        /// <summary>
        /// Color의 기본값입니다.
        /// </summary>
        public static readonly Color? DefaultColor = null;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Null IsInUse and null Color are kept as null, which is distinct from false and from any
        /// colour.
        /// </summary>
        public override void ResetToDefaults()
            {
            base.ResetToDefaults();

            this.PublicCalendarKey = DefaultPublicCalendarKey;
            this.IsInUse = DefaultIsInUse;
            this.Color = DefaultColor;
            }

        #endregion Public Methods

        #region Public Methods

        /// <summary>
        /// 다른 객체의 속성을 가져옵니다.
        /// <para> 객체는 'deep-copy' 됩니다. </para>
        /// </summary>
        /// <example>
        /// <para>instance.Import(new Sample());</para>
        /// </example>
        /// <param name="objectToImport"> Import 할 객체.</param>
        /// /// <exception cref="System.ArgumentNullException"> <paramref name="objectToImport"/>이(가)널(null) 참조인 경우 예외가 발생합니다</exception>
        public void Import(PublicCalendarUserSetting objectToImport)
            {
            if (objectToImport == null)
                {
                throw new ArgumentNullException("objectToImport");
                }

            base.Import(objectToImport);

            // All three fields are value types, so plain assignment leaves no state shared with
            // the source.
            this.PublicCalendarKey = objectToImport.PublicCalendarKey;
            this.IsInUse = objectToImport.IsInUse;
            this.Color = objectToImport.Color;
            }

        /// <summary>
        /// 이 인스턴스의 해시 코드를 반환합니다.
        /// </summary>
        public override Int32 GetHashCode()
            {
            // Only the key is hashed. Settings that are equal under Equals always share a key, so
            // this stays consistent with Equals.
            return this.PublicCalendarKey;
            }

        /// <summary>
        /// 이 인스턴스가 지정된 개체와 같은지 여부를 나타내는 값을 반환합니다.
        /// </summary>
        /// <param name="obj">현재 인스턴스와 비교할 개체</param>
        public override Boolean Equals(Object obj)
            {
            return this.Equals(obj as PublicCalendarUserSetting);
            }

        /// <summary>
        /// 이 인스턴스가 지정된 개체와 같은지 여부를 나타내는 값을 반환합니다.
        /// </summary>
        /// <param name="other">현재 인스턴스와 비교할 <see cref="PublicCalendarUserSetting"/> 개체</param>
        public Boolean Equals(PublicCalendarUserSetting other)
            {
            if (other == null)
                {
                return false;
                }
            // All three fields must match, and a null IsInUse equals only another null, not false.
            // Two settings with the same key but different colours are therefore not equal.
            return base.Equals(other)
                && this.PublicCalendarKey == other.PublicCalendarKey
                && this.IsInUse == other.IsInUse
                && this.Color == other.Color;
            }

        #endregion Public Methods

        #region Public Properties

        /// <example>
        /// Int32
        /// </example>
        [DataMember]
        public Int32 PublicCalendarKey
            {
            get
                {
                return this.publicCalendarKey;
                }
            set
                {
                this.SetProperty(ref this.publicCalendarKey, value);
                }
            }

        /// <example>
        /// null ( 참조 설정되어 있지 않은 Nullable, 데이터 형식. )
        /// </example>
        [DataMember]
        public Boolean? IsInUse
            {
            get
                {
                return this.isInUse;
                }
            set
                {
                this.SetProperty(ref this.isInUse, value);
                }
            }

        /// <example>
        /// null ( 참조 설정되어 있지 않은 Nullable, 데이터 형식. )
        /// </example>
        [DataMember]
        public Color? Color
            {
            get
                {
                return this.color;
                }
            set
                {
                this.SetProperty(ref this.color, value);
                }
            }

        #endregion Public Properties

        #region Private Fields

        private Int32 publicCalendarKey;

        private Boolean? isInUse;

        private Color? color;

        #endregion Private Fields
        }
    }
