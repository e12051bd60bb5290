namespace Weldefen.CoolendarCommonApi.Data {
    /// <summary>
    /// Defines a factory that can produce implementations of the
    /// <see cref="IDbHandler"/> interface.
    /// </summary>
    /// <typeparam name="T">A type that derives from <see cref="IDbHandler"/>.
    /// </typeparam>
    public interface IDbHandlerFactory<T> {
        /// <summary>
        /// Instantiates the <see cref="IDbHandler"/> implementation.
        /// </summary>
        /// <returns>An instance of the implementation of the 
        /// <see cref="IDbHandler"/>.</returns>
        T CreateInstance();
    }
}
