/*
 * Finds database handler factories in plug-in assemblies with MEF and picks one community factory
 * and one Coolendar factory by name. The constructor resolves the base folder, builds a catalog
 * over it and every subfolder, and composes this object so the two ImportMany fields get filled.
 * It then selects one factory from each list by name, and throws if either name has no match.
 * After construction, the Create methods and Metadata properties only use the two selected Lazy
 * entries.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.Data;

namespace Weldefen.Coolendar2Api.Data
{
	/// <summary>
	/// Imports DbHandler from files with MEF. The search path is "[Application Folder]\DbHandlers".
	/// </summary>
	public class DbHandlerImporter
	{
		/// <summary>
		/// Holds the composed catalogs. It stays alive as a field so the selected Lazy exports can
		/// still be created after the constructor returns.
		/// </summary>
		private CompositionContainer compositionContainer;
		private Lazy<ICommunityDbHandlerFactory, IDbHandlerMetadata> communityDbHandlerFactory;
		private Lazy<ICoolendarDbHandlerFactory, IDbHandlerMetadata> coolendarDbHandlerFactory;
		/// <summary>
		/// Filled by ComposeParts with every export of this factory type found in the catalogs;
		/// each entry carries its metadata without creating the factory yet.
		/// </summary>
		[ImportMany]
		private IEnumerable<Lazy<ICommunityDbHandlerFactory, IDbHandlerMetadata>> communityDbHandlerFactories;
		[ImportMany]
		private IEnumerable<Lazy<ICoolendarDbHandlerFactory, IDbHandlerMetadata>> coolendarDbHandlerFactories;

		public DbHandlerImporter( string communityDbHandlerFactoryName, string coolendarDbHandlerFactoryName )
			: this( communityDbHandlerFactoryName, coolendarDbHandlerFactoryName, "DbHandlers" )
		{
		}

		public DbHandlerImporter( string communityDbHandlerFactoryName, string coolendarDbHandlerFactoryName, string dbHandlerBasePath )
		{
			if( communityDbHandlerFactoryName == null )
				throw new ArgumentNullException( "communityDbHandlerFactoryName" );

			if( coolendarDbHandlerFactoryName == null )
				throw new ArgumentNullException( "coolendarDbHandlerFactoryName" );

			if( dbHandlerBasePath == null )
				throw new ArgumentNullException( "dbHandlerBasePath" );

			// A relative path is resolved against the folder of the executing assembly, not the
			// working directory; for example "DbHandlers" becomes "<assembly folder>\DbHandlers".
			if( Path.IsPathRooted( dbHandlerBasePath ) == false )
				dbHandlerBasePath = Path.Combine( Path.GetDirectoryName( new Uri( Assembly.GetExecutingAssembly().CodeBase ).LocalPath ), dbHandlerBasePath );

			if( Directory.Exists( dbHandlerBasePath ) == false )
				throw new InvalidOperationException( string.Format( "The DbHandler Base Path '{0}' does not exist.", Path.GetFullPath( dbHandlerBasePath ) ) );

			// Catalog 합치기.
			AggregateCatalog aggregateCatalog = new AggregateCatalog();
			// Breadth-first walk: each dequeued folder gets its own DirectoryCatalog, and its
			// subfolders are queued, so plug-ins at any depth below the base path are found.
			Queue<string> jobPaths = new Queue<string>();
			jobPaths.Enqueue( dbHandlerBasePath );

			while( jobPaths.Count > 0 )
			{
				string jobPath = jobPaths.Dequeue();
				string fullPath = Path.GetFullPath( jobPath );
				aggregateCatalog.Catalogs.Add( new DirectoryCatalog( jobPath ) );

				foreach( string subDirectoryItem in Directory.GetDirectories( jobPath ) )
				{
					jobPaths.Enqueue( subDirectoryItem );
				}
			}

			// Container 만들기.
			compositionContainer = new CompositionContainer( aggregateCatalog, false );
			// Satisfies the ImportMany fields on this instance; the loops below depend on them
			// being populated here.
			AttributedModelServices.ComposeParts( compositionContainer, this );

			// 이름으로 Communityce DbHandler Factory 얻어오기.
			foreach( Lazy<ICommunityDbHandlerFactory, IDbHandlerMetadata> item in communityDbHandlerFactories )
			{
				// Names match case-insensitively, and the first match in catalog order wins if
				// several exports share a name.
				if( string.Compare( item.Metadata.Name, communityDbHandlerFactoryName, true ) == 0 )
				{
					communityDbHandlerFactory = item;
					break;
				}
			}

			if( communityDbHandlerFactory == null )
				throw new ArgumentException( string.Format( "The CommunityDbHandler Factory '{0}' does not exist.", communityDbHandlerFactoryName ) );

			// 이름으로 Coolendar2 DbHandler Factory 얻어오기.
			foreach( Lazy<ICoolendarDbHandlerFactory, IDbHandlerMetadata> item in coolendarDbHandlerFactories )
			{
				if( string.Compare( item.Metadata.Name, coolendarDbHandlerFactoryName, true ) == 0 )
				{
					coolendarDbHandlerFactory = item;
					break;
				}
			}

			if( coolendarDbHandlerFactory == null )
				throw new ArgumentException( string.Format( "The CoolendarDbHandler Factory '{0}' does not exist.", coolendarDbHandlerFactoryName ) );
		}

		/// <summary>
		/// The first call creates the factory through the Lazy's Value and reuses it afterwards;
		/// every call asks that factory for a new handler.
		/// </summary>
		public ICommunityDbHandler CreateCommunityDbHandler()
		{
			return communityDbHandlerFactory.Value.CreateInstance();
		}

		/// <summary>
		/// Returns the metadata of the selected export without instantiating its factory.
		/// </summary>
		public IDbHandlerMetadata CommunityDbHandlerMetadata
		{
			get { return communityDbHandlerFactory.Metadata; }
		}


		public ICoolendarDbHandler CreateCoolendarDbHandler()
		{
			return coolendarDbHandlerFactory.Value.CreateInstance();
		}

		public IDbHandlerMetadata CoolendarDbHandlerMetadata
		{
			get { return coolendarDbHandlerFactory.Metadata; }
		}
	}
}
