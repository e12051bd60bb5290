/*
 * Describes one window's saved placement and appearance for a user config data contract: its type
 * name, position, size, opacity, window state and an opaque view-model string. Property setters
 * route through the base class's SetProperty. Normalize repairs out-of-range values, and Validate
 * throws on values that cannot be stored. Equality compares every field, while the hash uses only
 * TypeFullName. Callers normally normalize before validating, as WindowPersistenceConfig does for
 * each window in its lists.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class WindowPersistence : ClientUserConfig, IEquatable<WindowPersistence>
    {
        // Note: The properties of this class are part of the public API, since this could be a component of the user config data contract.
        // To change the def. value : Just change DefaultOpacity.

        public const double DefaultOpacity = 1;

        #region Fields

        private string typeFullName;
        private double left;
        private double top;
        private double width;
        private double height;
        private double opacity;
        private WindowStateEx state;
        private string viewModelPersistence;

        #endregion

        #region Constructors

        public WindowPersistence()
        {
        }

        public WindowPersistence(bool createDefault)
            : base(createDefault)
        {
        }

        public WindowPersistence(WindowPersistence objectToImport)
        {
            // NOTE: This constructor can be protected or private, since WCF does not require it, but if it causes problems then simply set it to public like the other constructors.
            Import(objectToImport);
        }

        /// <summary>
        /// Calls the base reset first, then sets this class's values. NaN geometry is the default
        /// and passes ValidateWidth and ValidateHeight. The placeholder TypeFullName is non-null,
        /// so a freshly reset object passes Validate.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            TypeFullName = "Invalid type full name";
            Left = double.NaN;
            Top = double.NaN;
            Width = double.NaN;
            Height = double.NaN;
            Opacity = DefaultOpacity;
            State = WindowStateEx.Normal;
            ViewModelPersistence = null;
        }

        #endregion

        #region Properties
        
        [DataMember]
        public string TypeFullName
        {
            get
            {
                return typeFullName;
            }
            set
            {
                SetProperty(ref typeFullName, value);
            }
        }
        
        [DataMember]
        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                SetProperty(ref left, value);
            }
        }
        
        [DataMember]
        public double Top
        {
            get
            {
                return top;
            }
            set
            {
                SetProperty(ref top, value);
            }
        }
        
        [DataMember]
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                SetProperty(ref width, value);
            }
        }
        
        [DataMember]
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                SetProperty(ref height, value);
            }
        }

        [DataMember]
        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                SetProperty(ref opacity, value);
            }
        }

        [DataMember]
        public WindowStateEx State
        {
            get
            {
                return state;
            }
            set
            {
                SetProperty(ref state, value);
            }
        }

        [DataMember]
        public string ViewModelPersistence
        {
            get
            {
                return viewModelPersistence;
            }
            set
            {
                SetProperty(ref viewModelPersistence, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Repairs values instead of rejecting them, so a following Validate only fails on cases no
        /// repair is defined for. For example, Width -5 becomes 0 and Height NaN stays NaN. A Width
        /// of +Infinity is left unchanged for ValidateWidth to reject, while -Infinity becomes 0.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            if (!double.IsNaN(Width) && Width < 0)
            {
                Width = 0;
            }

            if (!double.IsNaN(Height) && Height < 0)
            {
                Height = 0;
            }

            // A NaN opacity is left as is, so ValidateOpacity later rejects it. Out-of-range
            // values are reset to DefaultOpacity rather than clamped to the nearer bound: -0.2
            // becomes 1 and 1.5 becomes 1. Either infinity also becomes 1.
            if (!double.IsNaN(Opacity) && Opacity < 0)
            {
                Opacity = DefaultOpacity;
            }
            if (Opacity > 1)
            {
                Opacity = DefaultOpacity;
            }
        }
        
        /// <summary>
        /// Copies every value from the source after the base class imports its own part. A null
        /// source throws ArgumentNullException before anything on this object is changed.
        /// </summary>
        public void Import(WindowPersistence objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            TypeFullName = objectToImport.TypeFullName;
            Left = objectToImport.Left;
            Top = objectToImport.Top;
            Width = objectToImport.Width;
            Height = objectToImport.Height;
            Opacity = objectToImport.Opacity;
            State = objectToImport.State;
            ViewModelPersistence = objectToImport.ViewModelPersistence; // No copy necessary, since immutable type.
        }

        /// <summary>
        /// Only TypeFullName feeds the hash. Objects that Equals treats as equal share that name,
        /// so they always hash alike. Windows with the same type but different geometry land in the
        /// same bucket. A null name hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            if (TypeFullName == null)
            {
                return -1; // Allowed to return negative int even though in general this is not recommended.
            }

            return TypeFullName.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WindowPersistence);
        }

        public bool Equals(WindowPersistence other)
        {
            if (other == null)
            {
                return false;
            }

            // double.Equals treats NaN as equal to NaN, so two windows that both keep the NaN
            // default for position or size still compare equal.
            return base.Equals(other) &&
                   TypeFullName == other.TypeFullName &&
                   Left.Equals(other.Left) &&
                   Top.Equals(other.Top) &&
                   Width.Equals(other.Width) &&
                   Height.Equals(other.Height) &&
                   Opacity == other.Opacity &&
                   State == other.State &&
                   ViewModelPersistence == other.ViewModelPersistence;
        }

        #endregion

        #region Validation

        public static void ValidateTypeFullName(string typeFullName)
        {
            if (typeFullName == null)
            {
                throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotBeNull, "TypeFullName"));
            }
        }

        public void ValidateTypeFullName()
        {
            ValidateTypeFullName(TypeFullName);
        }

        /// <summary>
        /// NaN is accepted because it is the reset default. Infinity is tested before the sign, so
        /// -Infinity reports the infinity message rather than the less-than-zero one.
        /// </summary>
        public static void ValidateWidth(double width)
        {
            if (double.IsNaN(width))
            {
                // NOTE: Allowed.
            }
            else if (double.IsInfinity(width))
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeInfinity, "Width"));
            }
            else if (width < 0)
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeLessThanZero, "Width"));
            }
        }

        public void ValidateWidth()
        {
            ValidateWidth(Width);
        }

        public static void ValidateHeight(double height)
        {
            if (double.IsNaN(height))
            {
                // NOTE: Allowed.
            }
            else if (double.IsInfinity(height))
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeInfinity, "Height"));
            }
            else if (height < 0)
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeLessThanZero, "Height"));
            }
        }

        public void ValidateHeight()
        {
            ValidateHeight(Height);
        }

        /// <summary>
        /// Unlike width and height, opacity must be a finite number in the closed range 0 to 1. For
        /// example, 0 and 1 pass, while NaN, -0.1 and 1.01 throw.
        /// </summary>
        public static void ValidateOpacity(double opacity)
        {
            if (double.IsNaN(opacity))
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNan, "Opacity"));
            }
            else if (double.IsInfinity(opacity))
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeInfinity, "Opacity"));
            }
            else if (opacity < 0)
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeLessThanZero, "Opacity"));
            }
            else if (opacity > 1)
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeGreaterThanTheValue, "Opacity", 1));
            }
        }

        public void ValidateOpacity()
        {
            ValidateOpacity(Opacity);
        }

        #endregion

        /// <summary>
        /// Runs the base checks first, then each checked property in turn, and stops at the first
        /// exception. Left, Top, State and ViewModelPersistence are not checked here.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            ValidateTypeFullName();
            ValidateWidth();
            ValidateHeight();
            ValidateOpacity();
        }
    }
}
