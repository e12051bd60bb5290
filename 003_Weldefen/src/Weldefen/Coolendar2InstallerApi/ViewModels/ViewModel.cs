/*
 * Base class for view models. Derived setters call SetProperty, which stores the value and raises
 * PropertyChanged through OnPropertyChanged, and subclasses may override OnPropertyChanged.
 */
namespace Weldefen.Coolendar2InstallerApi.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public abstract class ViewModel : INotifyPropertyChanged
    {
        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Stores the value and raises PropertyChanged for every name given; returns false, and
        /// raises nothing, when the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, params string[] propertyNames)
        {
            // Uses the type's default equality. When no names are passed and the value changes, it
            // is stored, nothing is raised and the method still returns true.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            foreach (string propertyName in propertyNames)
            {
                this.OnPropertyChanged(propertyName);
            }

            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // leave a null delegate.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
