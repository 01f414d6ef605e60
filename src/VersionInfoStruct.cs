using UnityEngine;
using System;

/// <summary>
/// Class that stores version information and have functions to
/// compare these informations with a actual string.
/// </summary>
[Serializable]
[AddComponentMenu ("Teltatix Assets NG/Service/Main/VersionInfo")]
public class VersionInfoStruct {
	public int	major;
	public int	minor;
	public int	revision;

	/// <summary>
	/// Initializes a new instance of the <see cref="VersionInfoStruct"/> class.
	/// </summary>
	/// <param name="versionString">Version String, typically in the format "<major>.<minor>.<revision>".</param>
	public VersionInfoStruct (string versionString) {
		// Unparsed parts stay 0, so an empty or partial string such as "2" reads as 2.0.0.
		major = 0;
		minor = 0;
		revision = 0;

		string[] versionStringArray = versionString.Split(new	char[]{'.'});
		// A bad part stops parsing but keeps the parts already read: "1.x.3" gives 1.0.0, since
		// revision is never reached.
		try {
			if (versionStringArray.Length > 0) {
				major	= Convert.ToInt32(versionStringArray[0]);
			}

			if (versionStringArray.Length > 1) {
				minor	= Convert.ToInt32(versionStringArray[1]);
			}

			if (versionStringArray.Length > 2) {
				revision	= Convert.ToInt32(versionStringArray[2]);
			}
		}
		catch (Exception) {}
	}
	
	/// <summary>
	/// Compares the version info to the given major, minor and revision numbers.
	/// Returns -1 if the given version is greater, 0 if equal, or 1 if the class is greater.
	/// </summary>
	/// <returns>Comparison result, -1, 0 or 1.</returns>
	/// <param name="_major">Major number to Test.</param>
	/// <param name="_minor">Minor number to Test.</param>
	/// <param name="_revision">Revision number to Test.</param>
	public virtual int	CompareTo (int _major, int _minor, int _revision) {
		// Parts are compared in order major, minor, revision, and a lower part decides before any
		// later one is looked at.
		if (major < _major) {
			return(-1);
		}
		if (major > _major) {
			return(1);
		}

		if (minor < _minor) {
			return(-1);
		}
		if (minor > _minor) {
			return(1);
		}

		if (revision < _revision) {
			return(-1);
		}
		if (revision > _revision) {
			return(1);
		}

		return(0);
	}

	/// <summary>
	/// Compares the version info to a string encoded in the format "<major>.<minor>.<revision>".
	/// Returns -1 if the string is greater, 0 if equal, or 1 if the class is greater.
	/// </summary>
	/// <returns>Comparison result, -1, 0 or 1.</returns>
	/// <param name="versionString">Slibing of a version number. Typically in the format major.minor.revision.</param>
	public virtual int	CompareTo (string versionString) {
		// The string gets the same lenient parsing, so "1.2" compares as 1.2.0.
		VersionInfoStruct _tempInfo = new VersionInfoStruct(versionString);
	
		return(CompareTo(_tempInfo.major, _tempInfo.minor, _tempInfo.revision));
	}
}
