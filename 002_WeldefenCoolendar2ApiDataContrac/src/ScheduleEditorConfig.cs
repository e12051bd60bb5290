/*
 * Holds a server-side user setting, named "Coolendar ScheduleEditorConfig", whose only own data is
 * LastInsertedCalendarKeys, a list of calendar keys. Normalize drops repeated keys or, for a null
 * list, assigns the shared empty DefaultLastInsertedCalendarKeys. ResetToDefaults assigns that
 * same shared object. Validate adds a null check only, so any non-null list, empty or not, passes.
 * Import copies the keys into a new array, so a copy never holds its source's list object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    /// <summary>
    /// 일정 편집기 관련 설정값입니다.
    /// </summary>
    [DataContract]
    public class ScheduleEditorConfig : ServerUserConfig, IEquatable<ScheduleEditorConfig>
        {
        #region Public Constructors

        public ScheduleEditorConfig()
            {
            }

        /// <summary>
        /// createDefault goes to the base constructor unchanged.
        /// </summary>
        public ScheduleEditorConfig(Boolean createDefault)
            : base(createDefault)
            {
            }

        public ScheduleEditorConfig(ScheduleEditorConfig objectToImport)
            {
            // Import throws ArgumentNullException for a null source, so this constructor does too.
            this.Import(objectToImport);
            }

        #endregion Public Constructors

        #region Public Methods

        public override void ResetToDefaults()
            {
            base.ResetToDefaults();

            // Assigns the static DefaultLastInsertedCalendarKeys object itself, not a copy, so
            // every reset instance holds the same list reference.
            this.LastInsertedCalendarKeys = DefaultLastInsertedCalendarKeys;
            }

        #endregion Public Methods

        #region Public Constructors

        public override String ConfigName
            {
            get
                {
                // The constant declared near the end of the class, identical for all instances.
                return ServerUserConfigName;
                }
            }

        [DataMember]
        public IList<Int32> LastInsertedCalendarKeys
            {
            get
                {
                return this.lastInsertedCalendarKeys;
                }
            set
                {
                this.SetProperty(ref this.lastInsertedCalendarKeys, value);
                }
            }

        #endregion Public Constructors

        #region Public Methods

        public override void Normalize()
            {
            base.Normalize();

            if (this.LastInsertedCalendarKeys != null)
                {
                // Removes repeated keys, e.g. { 7, 9, 7 } becomes a new two-element array holding
                // 7 and 9.
                this.LastInsertedCalendarKeys = this.LastInsertedCalendarKeys.Distinct().ToArray();
                }
            else
                {
                // A null list becomes the shared default empty list instead of staying null.
                this.LastInsertedCalendarKeys = DefaultLastInsertedCalendarKeys;
                }
            }

        /// <summary>
        /// 다른 객체의 속성을 가져옵니다.
        /// <para> 객체는 'deep-copy' 됩니다. </para>
        /// </summary>
        /// <example>
        /// <para>instance.Import(new Sample());</para>
        /// </example>
        /// <param name="objectToImport"> Import 할 객체.</param>
        /// /// <exception cref="System.ArgumentNullException"> <paramref name="objectToImport"/>이(가)널(null) 참조인 경우 예외가 발생합니다</exception>
        public void Import(ScheduleEditorConfig objectToImport)
            {
            if (objectToImport == null)
                {
                throw new ArgumentNullException("objectToImport");
                }

            base.Import(objectToImport);

            if (objectToImport.LastInsertedCalendarKeys != null)
                {
                // ToArray detaches the copy from the source's list; a null source list is copied
                // as null and is only replaced later by Normalize.
                this.LastInsertedCalendarKeys = objectToImport.LastInsertedCalendarKeys.ToArray();
                }
            else
                {
                this.LastInsertedCalendarKeys = null;
                }

            }

        /// <summary>
        /// 이 인스턴스의 해시 코드를 반환합니다.
        /// </summary>
        public override Int32 GetHashCode()
            {
            if (this.LastInsertedCalendarKeys == null)
                return -1;

            // Starts from the count and XORs in each key, e.g. { 3, 5 } gives 2 ^ 3 ^ 5 = 4.
            // Reordering the keys gives the same value, and a null list returns -1.
            var hashCode = this.LastInsertedCalendarKeys.Count;
            foreach (var item in this.LastInsertedCalendarKeys)
                {
                hashCode ^= item;
                }
            return hashCode;
            }

        /// <summary>
        /// 이 인스턴스가 지정된 개체와 같은지 여부를 나타내는 값을 반환합니다.
        /// </summary>
        /// <param name="obj">현재 인스턴스와 비교할 개체</param>
        public override Boolean Equals(Object obj)
            {
            return this.Equals(obj as ScheduleEditorConfig);
            }

        /// <summary>
        /// 이 인스턴스가 지정된 개체와 같은지 여부를 나타내는 값을 반환합니다.
        /// </summary>
        /// <param name="other">현재 인스턴스와 비교할 <see cref="ScheduleEditorConfig"/> 개체</param>
        public Boolean Equals(ScheduleEditorConfig other)
            {
            if (other == null)
                {
                return false;
                }
            // The base state and the key lists, compared through DataContractBase.Equals, must
            // both match.
            return base.Equals(other) && DataContractBase.Equals(this.LastInsertedCalendarKeys, other.LastInsertedCalendarKeys);
            }

        public static void ValidateLastInsertedCalendarKeys(IList<Int32> lastInsertedCalendarKeys)
            {
            if (lastInsertedCalendarKeys == null)
                {
                // A null list is rejected with ArgumentException; empty lists and repeated keys
                // are not checked here.
                throw new ArgumentException(String.Format(Properties.Resources.S_TheNameCanNotBeNull, "LastInsertedCalendarKeys"));
                }
            }

        public void ValidateLastInsertedCalendarKeys()
            {
            ValidateLastInsertedCalendarKeys(this.LastInsertedCalendarKeys);
            }

        #endregion Public Methods

        #region Protected and Private Methods

        /// <summary>
        /// 해당 클래스의 유효성을 검토합니다.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public override void Validate()
            {
            base.Validate();

            this.ValidateLastInsertedCalendarKeys();
            }

        #endregion Protected and Private Methods

        #region Public Static Fields

        public const String ServerUserConfigName = "Coolendar ScheduleEditorConfig";

        /// <summary>
        /// Static readonly, so it is set once when the type is initialized. The same object is then
        /// handed to every instance that resets or normalizes a null list.
        /// </summary>
        public static readonly IList<Int32> DefaultLastInsertedCalendarKeys = Weldefen.Coolendar2Api.DataContracts.Data.EmptyArray<Int32>.Value;

        #endregion Public Static Fields

        #region Private Fields

        /// <summary>
        /// Backing field of LastInsertedCalendarKeys; it stays null until something assigns the
        /// property.
        /// </summary>
        private IList<Int32> lastInsertedCalendarKeys;

        #endregion Private Fields
        }
    }
