#region using

#endregion

/// <summary>
/// Reasons why the cloud data changed externally.
/// </summary>
public enum JCloudDataChangeReason
{
	/// <summary>
	/// A value changed on the server.
	/// </summary>
	JCloudDataServerChange = 0,

	/// <summary>
	/// Initial synchronization with the server.
	/// </summary>
	JCloudDataInitialSyncChange,

	/// <summary>
	/// The storage quota was exceeded.
	/// </summary>
	JCloudDataQuotaViolationChange,

	/// <summary>
	/// The cloud account changed.
	/// </summary>
	JCloudDataAccountChange
}
