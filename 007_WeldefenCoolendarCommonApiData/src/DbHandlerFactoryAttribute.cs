using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reflection;

namespace Weldefen.CoolendarCommonApi.Data {
    /// <summary>
    /// Specifies that the attributed type provides a DbHandler factory.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class DbHandlerFactoryAttribute : ExportAttribute {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbHandlerFactoryAttribute"/>
        /// class with the specified name.
        /// </summary>
        /// <param name="type">
        /// The type for which the attributed type serves as a factory.
        /// </param>
        /// <param name="name">The name for the exported factory.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public DbHandlerFactoryAttribute(Type type, string name) : base(type) {
            // Name is required because discovery code reads it back as export metadata;
            // Description may stay null.
            if (name == null) {
                throw new ArgumentNullException("name");
            }

            // MEF exposes these public properties as metadata, matched by name to
            // IDbHandlerMetadata.
            Name = name;
            // This is the version of the assembly that defines this attribute class, not of the
            // assembly holding the attributed factory.
            Version = Assembly.GetExecutingAssembly().GetName().
                Version.ToString();
        }

        /// <summary>
        /// Gets the name assigned to a <see cref="IDbHandlerFactory{T}"/>.
        /// </summary>
        /// <value>
        /// The name assigned to an <see cref="IDbHandlerFactory{T}"/>.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the assembly version associated with a
        /// <see cref="IDbHandlerFactory{T}"/>.
        /// </summary>
        /// <value>
        /// The assembly version associated with an
        /// <see cref="IDbHandlerFactory{T}"/>.
        /// </value>
        public string Version { get; private set; }

        /// <summary>
        /// Gets or sets the description associated with a
        /// <see cref="IDbHandlerFactory{T}"/>.
        /// </summary>
        /// <value>
        /// The description associated with a <see cref="IDbHandlerFactory{T}"/>.
        /// </value>
        [DefaultValue(null)]
        public string Description { get; set; }
    }
}
