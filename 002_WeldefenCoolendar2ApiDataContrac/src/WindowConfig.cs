/*
 * A client-side user setting holding one Topmost flag, kept as an XML file named after the type.
 * Load reads and parses that file, then normalizes and validates it, and falls back to a default
 * instance if any of those steps fails. Save normalizes and validates before writing, so invalid
 * values throw and nothing is written.
 */
using System;
using System.CodeDom;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.DataContracts;


namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class WindowConfig : ClientUserConfig, IEquatable<WindowConfig>
	{
		/// <summary>
		/// Resolves to "WindowConfig.xml"; renaming the class renames the file, and files saved
		/// under the old name are no longer read.
		/// </summary>
		internal static readonly string FileName = typeof(WindowConfig).Name + ".xml";

		/// <summary>
		/// Joins the directory separator and the file name, for example "\WindowConfig.xml" on
		/// Windows; the path helpers receive this form.
		/// </summary>
		internal static readonly string AbsoluteFilePath =
			string.Concat(Path.DirectorySeparatorChar, FileName);


		private bool topmost;


		public const bool DefaultTopmost = false;


		public WindowConfig()
			: base()
		{

		}

		public WindowConfig(bool createDefault)
			: base(createDefault)
		{

		}

		/// <exception cref="ArgumentNullException" />
		public WindowConfig(WindowConfig objectToImport)
			: this()
		{
			Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			Topmost = DefaultTopmost;
		}

		[DataMember]
		public bool Topmost

		{
			get { return topmost; }

			set { SetProperty(ref topmost, value); }
		}


		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="PathTooLongException" />
		/// <exception cref="DirectoryNotFoundException" />
		/// <exception cref="IOException" />
		/// <exception cref="SecurityException" />
		/// <exception cref="UnauthorizedAccessException" />
		/// <exception cref="XmlException" />
		public static WindowConfig Load()
		{
			bool isBasePathFromAssembly;

			// The path lookup sits outside the try, so its exceptions reach the caller instead of
			// triggering the default fallback.
			string filePath = GetFilePathForRead(AbsoluteFilePath, out isBasePathFromAssembly);


			try
			{
				var windowConfig = Parse<WindowConfig>(ReadFromFile(filePath));

				windowConfig.IsBasePathFromAssembly = isBasePathFromAssembly;


				windowConfig.NormalizeNValidate();


				return windowConfig;
			}
			catch // FileNotFoundException, XmlException, InvalidOperationException, FormatException, ArgumentOutOfRangeException
			{
				// Any exception from reading, parsing, normalizing or validating ends up here, and
				// the result is a default instance that keeps the path-origin flag, so a missing
				// or corrupt file never makes Load fail.
				return new WindowConfig(true) { IsBasePathFromAssembly = isBasePathFromAssembly };
			}
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="PathTooLongException" />
		/// <exception cref="DirectoryNotFoundException" />
		/// <exception cref="IOException" />
		/// <exception cref="UnauthorizedAccessException" />
		public void Save()
		{
			// Runs before the path is resolved, so a failing check throws before any file is
			// touched.
			NormalizeNValidate();


			string filePath = GetFilePathForWrite(AbsoluteFilePath);


			WriteToFile(filePath, Serialize());
		}


		/// <exception cref="ArgumentNullException" />
		public void Import(WindowConfig objectToImport)
		{
			if (objectToImport == null)
			{
				throw (new ArgumentNullException("objectToImport"));
			}
			else
			{
				base.Import(objectToImport);


				this.Topmost = objectToImport.Topmost;
			}
		}


		public override int GetHashCode()
		{
			// Only Topmost feeds the hash; base state is left out, and equal objects still get
			// equal hashes.
			return ((!Topmost) ? -1 : 1);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as WindowConfig);
		}

		public bool Equals(WindowConfig other)
		{
			return ((other != null) && base.Equals(other) && (Topmost == other.Topmost));
		}
	}
}
