/*
 * Creates, throws and recognizes two kinds of server-side SOAP fault. Each kind is marked by a
 * fixed code name, which is placed as the sub code of a receiver fault code. The Create methods
 * build the exception, the Throw methods raise it, and the extension methods test a fault code's
 * name against the same constants. Sender and checker therefore agree only while they share these
 * names.
 */
using System;
using System.ServiceModel;
using Weldefen.Coolendar2Api.Properties;

namespace Weldefen.Coolendar2Api.WcfServices {
    public static class FaultHelper {
        #region Not Licensed Fault
        private const string NotLicensedFaultCodeName = "Coolendar2WebServiceNotLicensed";

        public static FaultException CreateNotLicensedFaultException() {
            return new FaultException(Resources.FaultCodeHelper_S_NotLicensed, FaultCode.CreateReceiverFaultCode(new FaultCode(NotLicensedFaultCodeName)));
        }

        public static void ThrowNotLicensedFaultException() {
            throw CreateNotLicensedFaultException();
        }

        /// <summary>
        /// This compares only the given code's own Name. It therefore matches the sub code of a
        /// created fault, not the outer receiver code.
        /// </summary>
        public static bool IsNotLicensed(this FaultCode faultCode) {
            if (faultCode == null)
                throw new ArgumentNullException("faultCode");

            return faultCode.Name == NotLicensedFaultCodeName;
        }
        #endregion

        #region Fatal Error Fault
        private const string FatalErrorFaultCodeName = "Coolendar2WebServiceFatalError";

        public static FaultException CreateFatalErrorFaultException(string fatalErrorMessage) {
            if (fatalErrorMessage == null)
                throw new ArgumentNullException("fatalErrorMessage");

            return new FaultException(fatalErrorMessage, FaultCode.CreateReceiverFaultCode(new FaultCode(FatalErrorFaultCodeName)));
        }

        public static void ThrowFatalErrorFaultException(string fatalErrorMessage) {
            throw CreateFatalErrorFaultException(fatalErrorMessage);
        }

        public static bool IsFatalError(this FaultCode faultCode) {
            if (faultCode == null)
                throw new ArgumentNullException("faultCode");

            return faultCode.Name == FatalErrorFaultCodeName;
        }
        #endregion
    }
}
