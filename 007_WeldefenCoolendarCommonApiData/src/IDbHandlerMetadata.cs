using System.ComponentModel;

namespace Weldefen.CoolendarCommonApi.Data {
    /// <summary>
    /// Defines the metadata of the <see cref="IDbHandlerFactory{T}"/>.
    /// </summary>
    public interface IDbHandlerMetadata {
        /// <summary>
        /// Gets the name assigned to a <see cref="IDbHandlerFactory{T}"/>.
        /// </summary>
        /// <value>
        /// The name assigned to an <see cref="IDbHandlerFactory{T}"/>.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the description associated with a
        /// <see cref="IDbHandlerFactory{T}"/>.
        /// </summary>
        /// <value>
        /// The description associated with a <see cref="IDbHandlerFactory{T}"/>.
        /// </value>
        [DefaultValue(null)]
        string Description { get; }

        /// <summary>
        /// Gets the assembly version associated with a
        /// <see cref="IDbHandlerFactory{T}"/>.
        /// </summary>
        /// <value>
        /// The assembly version associated with an
        /// <see cref="IDbHandlerFactory{T}"/>.
        /// </value>
        [DefaultValue(null)]
        string Version { get; }
    }
}
