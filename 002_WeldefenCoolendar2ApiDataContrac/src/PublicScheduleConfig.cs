/*
 * Holds a server-side user setting, named "Coolendar PublicScheduleConfig", made of two flags and
 * a list of per-calendar PublicCalendarUserSetting entries. Normalize normalizes each entry and
 * removes entries that compare equal. ValidatePublicCalendarUserSettings rejects a null list, null
 * entries, entries whose own Validate fails, and two entries sharing a PublicCalendarKey. Because
 * entry equality compares key, IsInUse and Color, two entries with the same key but different
 * colors both survive Normalize and are then refused by Validate. Import builds new entry objects,
 * so the copy shares no entries with its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    /// <summary>
    /// 사용자단 공개 캘린더 설정값을 편집하는 기능과 관련된 환경 설정값을 저장하는 클래스입니다.
    /// </summary>
    [DataContract]
    public class PublicScheduleConfig : ServerUserConfig, IEquatable<PublicScheduleConfig>
        {
        #region Private Fields

        /// <summary>
        /// Backing field of IsInUse; ResetToDefaults sets it to DefaultIsInUse, which is true.
        /// </summary>
        private Boolean isInUse;

        /// <summary>
        /// Backing field of IsSearchEnabled; ResetToDefaults sets it to false.
        /// </summary>
        private Boolean isSearchEnabled;

        /// <summary>
        /// Backing field of PublicCalendarUserSettings; it can be null until Normalize or
        /// ResetToDefaults assigns an empty array.
        /// </summary>
        private IList<PublicCalendarUserSetting> publicCalendarUserSetting;

        #endregion Private Fields

        #region Public Constructors

        public PublicScheduleConfig()
            {
            }

        /// <summary>
        /// createDefault goes to the base constructor unchanged.
        /// </summary>
        public PublicScheduleConfig(Boolean createDefault)
            : base(createDefault)
            {
            }

        public PublicScheduleConfig(PublicScheduleConfig objectToImport)
            {
            // Throws ArgumentNullException through Import when the source is null.
            this.Import(objectToImport);
            }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Returned by ConfigName for every instance of this type.
        /// </summary>
        public const String ServerUserConfigName = "Coolendar PublicScheduleConfig";
        /// <summary>
        /// IsInUse의 기본값입니다(true).
        /// </summary>
        public const Boolean DefaultIsInUse = true;
        /// <summary>
        /// IsSearchEnabled의 기본값입니다(false).
        /// </summary>
        public const Boolean DefaultIsSearchEnabled = false;

        #endregion Public Properties

        #region Public Methods

        public override void ResetToDefaults()
            {
            base.ResetToDefaults();

            this.IsInUse = DefaultIsInUse;
            this.IsSearchEnabled = DefaultIsSearchEnabled;
            // An empty array, not null, so ValidatePublicCalendarUserSettings passes on a freshly
            // reset config.
            this.PublicCalendarUserSettings = Data.EmptyArray<PublicCalendarUserSetting>.Value;
            }

        public override String ConfigName
            {
            get
                {
                return ServerUserConfigName;
                }
            }

        [DataMember]
        public Boolean IsInUse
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

        [DataMember]
        public Boolean IsSearchEnabled
            {
            get
                {
                return this.isSearchEnabled;
                }
            set
                {
                this.SetProperty(ref this.isSearchEnabled, value);
                }
            }

        /// <example>{ { Key = 98765 , IsInUse = True , Color = R.G.B } , { Key = 98766 , IsInUse = False , Color = R.G.B } }</example>
        [DataMember]
        public IList<PublicCalendarUserSetting> PublicCalendarUserSettings
            {
            get
                {
                return this.publicCalendarUserSetting;
                }
            set
                {
                this.SetProperty(ref this.publicCalendarUserSetting, value);
                }
            }

        #endregion Public Methods

        #region Public Methods

        public override void Normalize()
            {
            base.Normalize();

            if (this.PublicCalendarUserSettings != null)
                {
                // Null entries are skipped here, and Distinct keeps one of them, so a list holding
                // null stays invalid for Validate.
                foreach (var v in this.PublicCalendarUserSettings)
                    {
                    if (v != null)
                        {
                        v.Normalize();
                        }
                    }

                // Distinct uses the entries' Equals and GetHashCode, which compare key, IsInUse
                // and Color; e.g. two entries with key 98765, one with IsInUse true and one with
                // false, are both kept.
                this.PublicCalendarUserSettings = this.PublicCalendarUserSettings.Distinct().ToArray();
                }
            else
                {
                // A null list becomes an empty array rather than staying null.
                this.PublicCalendarUserSettings = Data.EmptyArray<PublicCalendarUserSetting>.Value;
                }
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
        public void Import(PublicScheduleConfig objectToImport)
            {
            if (objectToImport == null)
                {
                throw new ArgumentNullException("objectToImport");
                }

            base.Import(objectToImport);

            this.IsInUse = objectToImport.IsInUse;
            this.IsSearchEnabled = objectToImport.IsSearchEnabled;

            if (objectToImport.PublicCalendarUserSettings != null)
                {
                // Each entry is rebuilt through the PublicCalendarUserSetting copy constructor. A
                // null entry in the source therefore throws ArgumentNullException, after the base
                // state and both flags are already copied and before the list is replaced.
                var newPublicCalendarUserSetting = new PublicCalendarUserSetting[objectToImport.PublicCalendarUserSettings.Count];
                for (int i = 0; i < newPublicCalendarUserSetting.Length; i++)
                    {
                    newPublicCalendarUserSetting[i] = new PublicCalendarUserSetting(objectToImport.PublicCalendarUserSettings[i]);
                    }
                this.PublicCalendarUserSettings = newPublicCalendarUserSetting;
                }
            else
                {
                // A null source list stays null here; only Normalize turns it into an empty array.
                this.PublicCalendarUserSettings = null;
                }
            }

        /// <summary>
        /// 이 인스턴스의 해시 코드를 반환합니다.
        /// </summary>
        public override Int32 GetHashCode()
            {
            // XORs the flags, as 0 or 1, with the entry count, e.g. IsInUse true, IsSearchEnabled
            // false and 3 entries give 1 ^ 0 ^ 3 = 2. Entry contents are not read, and a null list
            // counts as 0.
            return Convert.ToInt32(this.IsInUse) ^ Convert.ToInt32(this.IsSearchEnabled) ^
                   (this.PublicCalendarUserSettings == null ? 0 : this.PublicCalendarUserSettings.Count);
            }

        /// <summary>
        /// 이 인스턴스가 지정된 개체와 같은지 여부를 나타내는 값을 반환합니다.
        /// </summary>
        /// <param name="obj">현재 인스턴스와 비교할 개체</param>
        public override Boolean Equals(Object obj)
            {
            return this.Equals(obj as PublicScheduleConfig);
            }

        /// <summary>
        /// 이 인스턴스가 지정된 개체와 같은지 여부를 나타내는 값을 반환합니다.
        /// </summary>
        /// <param name="other">현재 인스턴스와 비교할 <see cref="PublicScheduleConfig"/> 개체</param>
        public Boolean Equals(PublicScheduleConfig other)
            {
            if (other == null)
                {
                return false;
                }

            // The lists are compared through DataContractBase.Equals, after the base state and
            // both flags.
            return base.Equals(other)
                && this.IsInUse == other.IsInUse
                && this.IsSearchEnabled == other.IsSearchEnabled
                && DataContractBase.Equals(this.PublicCalendarUserSettings, other.PublicCalendarUserSettings);
            }

        public static void ValidatePublicCalendarUserSettings(IList<PublicCalendarUserSetting> publicCalendarUserSettings)
            {
            if (publicCalendarUserSettings == null)
                {
                // A null list is refused with ArgumentException before any entry is looked at.
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNull, Resources.N_PublicCalendarUserSettingCollection));
                }

            foreach (var v in publicCalendarUserSettings)
                {
                if (v == null)
                    {
                    throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNull, Resources.N_PublicCalendarUserSetting));
                    }
                // Each entry must pass its own Validate; an exception from it propagates
                // unchanged.
                v.Validate();
                }

            // Compares keys over every index pair i < j; with zero or one entry the outer loop
            // does not run. For keys { 98765, 98766, 98765 }, the pair i = 0, j = 2 matches and
            // S_DuplicatedPublicCalendarKeyExist is thrown.
            for (Int32 i = 0; i < publicCalendarUserSettings.Count - 1; i++)
                {
                for (Int32 j = i + 1; j < publicCalendarUserSettings.Count; j++)
                    {
                    if (publicCalendarUserSettings[i].PublicCalendarKey == publicCalendarUserSettings[j].PublicCalendarKey)
                        {
                        throw new ArgumentException(Resources.S_DuplicatedPublicCalendarKeyExist);
                        }
                    }
                }
            }

        public void ValidatePublicCalendarUserSettings()
            {
            PublicScheduleConfig.ValidatePublicCalendarUserSettings(this.PublicCalendarUserSettings);
            }

        /// <summary>
        /// 해당 클래스의 유효성을 검토합니다.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public override void Validate()
            {
            base.Validate();

            // Runs after the base checks, so base failures surface first.
            this.ValidatePublicCalendarUserSettings();
            }

        #endregion Public Methods
        }
    }
