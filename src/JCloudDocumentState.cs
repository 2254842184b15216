#region using

#endregion

/// <summary>
/// Specifies the current document state
/// </summary>
public enum JCloudDocumentState
{
	/// <summary>
	/// Default state before the document has been opened
	/// </summary>
	JCloudDocumentStateClosed = 0,

	/// <summary>
	/// Opening process is running
	/// </summary>
	JCloudDocumentStateOpening,

	/// <summary>
	/// Document is available with no issues, it is ok to read and write.
	/// </summary>
	JCloudDocumentStateNormal,

	/// <summary>
	/// Document has conflicts, please check versions. @see jCloudDocumentMgrNumberOfVersionsInConflict
	/// </summary>
	JCloudDocumentStateInConflict,

	/// <summary>
	/// Something bad happened, we aren't able to provide data from the document
	/// </summary>
	JCloudDocumentStateEditingDisabled
}
