using System;
using System.Reflection;

namespace Weldefen.CoolendarCommonApi.Data {
    /// <summary>
    /// Base implementation of an <see cref="IDbHandlerFactory{T}"/>.
    /// </summary>
    /// <typeparam name="TInterface">The type of the interface that this 
    /// factory will return.</typeparam>
    /// <typeparam name="TClass">The type of the class that this factory will 
    /// instantiate.</typeparam>
    public abstract class DbHandlerFactory<TInterface, TClass> :
        IDbHandlerFactory<TInterface>
        where TInterface : IDbHandler where TClass : TInterface {
        /// <summary>
        /// Instantiates the <see cref="IDbHandler"/> implementation.
        /// </summary>
        /// <returns>An instance of the implementation of the 
        /// <see cref="IDbHandler"/>.</returns>
        public virtual TInterface CreateInstance() {
            // TClass must have a public parameterless constructor, or Activator fails.
            try {
                return (TInterface)Activator.CreateInstance<TClass>();
            }
            catch (TargetInvocationException ex) {
                // Exceptions thrown by the constructor arrive wrapped in
                // TargetInvocationException. The inner exception is rethrown so callers see the
                // constructor's own error type.
                throw ex.InnerException;
            }
            catch {
                // All other exceptions are rethrown unchanged.
                throw;
            }
        }
    }
}
