/*
 * Holds a window's close mode both as one WindowCloseMode property and as three boolean flags, one
 * per mode, for two-way binding such as a group of radio buttons. The flag setters write through
 * CloseMode, and their getters read the same field. A CloseRequested event is raised through the
 * overridable OnCloseRequested.
 */
namespace Weldefen.Coolendar2InstallerApi.ViewModels
{
    using System;
    using System.Windows.Threading;

    public abstract class WindowViewModel : DispatcherViewModel
    {
        #region Public Properties

        public WindowCloseMode CloseMode
        {
            get
            {
                return this.closeMode;
            }

            set
            {
                // The three flag names are passed along with CloseMode because each flag is
                // computed from closeMode. For example, changing Prompt to Allowed turns
                // IsPromptCloseMode false and IsAllowedCloseMode true in one set.
                this.SetProperty(ref this.closeMode, value, "CloseMode", "IsPromptCloseMode", "IsNotAllowedCloseMode", "IsAllowedCloseMode");
            }
        }

        public bool IsPromptCloseMode
        {
            get
            {
                return this.closeMode == WindowCloseMode.Prompt;
            }

            set
            {
                // Setting true switches the mode to Prompt. Setting false assigns the current mode
                // again, which leaves it unchanged, because a cleared flag does not say which mode
                // to choose.
                this.CloseMode = value ? WindowCloseMode.Prompt : this.CloseMode;
            }
        }

        public bool IsNotAllowedCloseMode
        {
            get
            {
                return this.closeMode == WindowCloseMode.NotAllowed;
            }

            set
            {
                this.CloseMode = value ? WindowCloseMode.NotAllowed : this.CloseMode;
            }
        }

        public bool IsAllowedCloseMode
        {
            get
            {
                return this.closeMode == WindowCloseMode.Allowed;
            }

            set
            {
                this.CloseMode = value ? WindowCloseMode.Allowed : this.CloseMode;
            }
        }

        #endregion

        #region Public Events

        public event EventHandler CloseRequested;

        #endregion

        #region Constructors and Destructors

        protected WindowViewModel(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        #endregion

        #region Methods

        protected virtual void OnCloseRequested()
        {
            EventHandler handler = this.CloseRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Fields

        private WindowCloseMode closeMode;

        #endregion
    }
}
