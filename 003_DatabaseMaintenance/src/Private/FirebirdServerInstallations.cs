/*
 * Keeps a fixed registry of two bundled Firebird client libraries, 2.5 and 3.0, each given as a
 * path relative to the application directory together with its version. Lookups select one entry
 * by exact version match with LINQ, or select the entry with the highest version.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DatabaseMaintenance.Private
{
	internal static class FirebirdServerInstallations
	{
		internal class FirebirdServerInstallation
		{
			internal FirebirdServerInstallation(string clientLibraryPath, Version version)
			{
				// Both values are required, so every lookup can compare versions and build paths
				// without null checks.
				ClientLibraryPath = clientLibraryPath ?? throw new ArgumentNullException(nameof(clientLibraryPath));
				Version = version ?? throw new ArgumentNullException(nameof(version));
			}
			public string ClientLibraryPath { get; }

			public Version Version { get; }
		}

		private static readonly FirebirdServerInstallation FirebirdTwo = new FirebirdServerInstallation(
															"Firebird2_x64\\fbembed.dll",
															new Version(2, 5));

		private static readonly FirebirdServerInstallation FirebirdThree = new FirebirdServerInstallation(
															"Firebird3_x64\\fbclient.dll",
															new Version(3, 0));

		private static readonly Collection<FirebirdServerInstallation> Installations = new Collection<FirebirdServerInstallation>()
		{
			FirebirdTwo,
			FirebirdThree
		};

		/// <summary>
		/// Each access wraps the shared list in a new read-only view, so callers cannot add or
		/// remove installations.
		/// </summary>
		public static ReadOnlyCollection<FirebirdServerInstallation> AllInstallations =>
																 new ReadOnlyCollection<FirebirdServerInstallation>(Installations);

		public static FirebirdServerInstallation GetLatestFirebirdServerInstallation()
		{
			// Max picks 3.0 from the current list. Single then throws if two entries share that
			// version.
			Version latestVersion = (from f in Installations select f.Version).Max();
			return (from f in Installations where f.Version.Equals(latestVersion) select f).Single();
		}

		public static FirebirdServerInstallation GetFirebirdServerInstallation(Version version)
		{
			// Single throws InvalidOperationException when no entry, or more than one entry, has
			// exactly this version; Version(3, 0) does not equal Version(3, 0, 0).
			return (from f in Installations where f.Version.Equals(version) select f).Single();
		}

		public static FirebirdServerInstallation GetFirebirdServerTwoInstallation()
		{
			return (from f in Installations where f.Version.Equals(new Version(2, 5)) select f).Single();
		}

		public static FirebirdServerInstallation GetFirebirdServerThreeInstallation()
		{
			return (from f in Installations where f.Version.Equals(new Version(3, 0)) select f).Single();
		}
	}
}
