#region using

#endregion

/// <summary>
/// Specifies the kind of change
/// </summary>
public enum JCloudDocumentChangeType
{
	/// <summary>
	/// New Document discovered in the cloud
	/// </summary>
	Added,

	/// <summary>
	/// Document modification is available
	/// </summary>
	Changed,

	/// <summary>
	/// Document is going to be removed. Close it to allow removal
	/// </summary>
	Removed
}
