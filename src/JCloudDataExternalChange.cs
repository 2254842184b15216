#region using


#endregion

/// <summary>
/// Base struct definition for external changes in cloud data.
/// </summary>
public struct JCloudDataExternalChange
{
	/// <summary>
	/// Reason this notification was sent.
	/// </summary>
	public JCloudDataChangeReason Reason;

	/// <summary>
	/// Key-value pair modifications.
	/// </summary>
	public JCloudKeyValueChange[] ChangedKeyValues;
}
