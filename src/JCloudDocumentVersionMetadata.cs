#region using

#endregion

/// <summary>
/// Struct that defines the metadata for a simple version.
/// </summary>
/// <description>
/// The documentation states that versions aren't ordered, relying only in the date ("modification date") for this purpose.
/// </description>
public struct JCloudDocumentVersionMetadata
{
	/// <summary>
	/// Unique global id for this version, useful for subsequent operations requiring a specific version, like Delete, Keep, etc.
	/// </summary>
	public byte[] uniqueIdentifier;

	/// <summary>
	/// Last time this version was saved by a device.
	/// </summary>
	public System.DateTime modificationDate;

	/// <summary>
	/// There is always one version flagged as current. Useful for continuing modifying where you left off.
	/// </summary>
	public bool isCurrent;
}
