using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides programmatic access to information about this assembly.
/// </summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.5.119.9565")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
	/// <summary>
	/// The build configuration, i.e. `Debug` or `Release`.
	/// </summary>
	internal const string AssemblyConfiguration = "Release";

	/// <summary>
	/// The git commit ID used to build this assembly.
	/// </summary>
	internal const string GitCommitId = "025da625d136f0ac0261cd907ce1375a937972b3";

	/// <summary>
	/// The UTC date the git commit used to build this assembly.
	/// </summary>
	internal static readonly DateTime GitCommitDate = new DateTime(638048199940000000L, DateTimeKind.Utc);

	/// <summary>
	/// The root namespace of the assembly.
	/// </summary>
	internal const string RootNamespace = "DE.Velmerix.Parser.A2L";

	/// <summary>
	/// The name of the assembly.
	/// </summary>
	internal const string AssemblyName = "A2lParser";

	/// <summary>
	/// The title of the assembly.
	/// </summary>
	internal const string AssemblyTitle = "A2lParser";

	/// <summary>
	/// The assembly version.
	/// </summary>
	internal const string AssemblyVersion = "2.6.0.0";

	/// <summary>
	/// The assembly file version.
	/// </summary>
	internal const string AssemblyFileVersion = "2.6.0.2";

	/// <summary>
	/// The assembly informational version.
	/// </summary>
	internal const string AssemblyInformationalVersion = "2.6.0.2+025da625d1";

	/// <summary>
	/// A value indicating whether this is a release build.
	/// </summary>
	internal const bool IsPublicRelease = true;

	/// <summary>
	/// The SemVer prerelease version.
	/// </summary>
	internal const bool IsPrerelease = false;
}
