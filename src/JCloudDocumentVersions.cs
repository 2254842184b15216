#region using

#endregion

/// <summary>
/// Struct that defines conflicting document versions.
/// </summary>
public struct JCloudDocumentVersions
{
	/// <summary>
	/// The documentation states that versions aren't ordered, so we add a handy hash to double check that the version list 
	/// requested (@see jCloudDocumentMgrGetVersions) hasn't changed.
	/// </summary>
	public string versionsHash;

	/// <summary>
	/// Each version may have its own metadata, stored in a struct.
	/// </summary>
	public JCloudDocumentVersionMetadata[] versionsMetadata;
}
