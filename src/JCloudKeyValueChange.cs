#region using

#endregion

/// <summary>
/// Struct that defines changes in a key-value pair.
/// </summary>
public struct JCloudKeyValueChange
{
	/// <summary>
	/// Data key
	/// </summary>
	public string Key;

	/// <summary>
	/// Value type before the change.
	/// </summary>
	public JCloudDataValueType OldValueType;

	/// <summary>
	/// value before the change.
	/// </summary>
	public object OldValue;

	/// <summary>
	/// Value type after the change.
	/// </summary>
	public JCloudDataValueType NewValueType;

	/// <summary>
	/// value after the change.
	/// </summary>
	public object NewValue;
}
