using System;
using Weldefen.Coolendar2InstallerApi.Properties;

namespace Weldefen.Coolendar2InstallerApi.ViewModels
{
    /// <summary>
    /// Exception that is thrown when user cancels MSI processing or wizard window.<br/>
    /// </summary>
    public class CanceledByUserException : Exception
    {
        /// <summary>
        /// Default constructor<br/>
        /// Moves exception message with translation<br/>
        /// </summary>
        public CanceledByUserException()
            : base(Resources.S_OperationIsCanceledByUser)
        { }
    }
}
