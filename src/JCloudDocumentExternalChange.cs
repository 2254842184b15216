#region using


#endregion

/// <summary>
/// Base struct definition for external changes in documents.
/// </summary>
public struct JCloudDocumentExternalChange
{
	/// <summary>
	/// Relative path to the affected document.
	/// </summary>
	public string path;

	/// <summary>
	/// Reason this notification was sent.
	/// </summary>
	public JCloudDocumentChangeType change;
}
