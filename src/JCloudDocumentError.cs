#region using

#endregion

/// <summary>
/// Document manager error types.
/// </summary>
/// <description>
/// This list must always be in sync with the list in DocumentManagerError.h (native plugin)
/// </description>
public enum JCloudDocumentError
{
	/// <summary>
	/// Any kind of plugin processing error.
	/// </summary>
	PluginError,

	/// <summary>
	/// Invalid arguments received.
	/// </summary>
	InvalidArguments,

	/// <summary>
	/// Document not found in cloud.
	/// </summary>
	DocumentNotFound,

	/// <summary>
	/// Trying to overwrite a document with no version info?
	/// </summary>
	OverwriteError,

	/// <summary>
	/// Any kind of native error.
	/// </summary>
	NativeError,

	/// <summary>
	/// Cannot communicate with iCloud server.
	/// </summary>
	CloudUnavailable,

	/// <summary>
	/// Wrong file version identifier received to perform an operation.
	/// </summary>
	InvalidVersionIdentifier,

	/// <summary>
	/// Wrong versions hash received to perform an operation.
	/// </summary>
	InvalidVersionsHash,

	/// <summary>
	/// Could not download the file in time.
	/// </summary>
	DownloadTimeout,

	/// <summary>
	/// Only iOS.
	/// </summary>
	InvalidPlatform,

	/// <summary>
	/// Problem arised during document sync.
	/// </summary>
	SyncError
}
