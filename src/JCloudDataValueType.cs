#region using

#endregion

/// <summary>
/// Enum of the possible types of values stored in the Cloud Data.
/// </summary>
public enum JCloudDataValueType
{
	/// <summary>
	/// Null value.
	/// </summary>
	JCloudDataNull,

	/// <summary>
	/// Integer.
	/// </summary>
	JCloudDataInt,

	/// <summary>
	/// Floating point number.
	/// </summary>
	JCloudDataFloat,

	/// <summary>
	/// String.
	/// </summary>
	JCloudDataString
}
