namespace ChartboostSDK
{
	/// <summary>
	/// Defines the reason why a Chartboost impression failed to show.
	/// </summary>
	public enum CBImpressionError
	{
		/// <summary>
		/// An internal error occurred in the Chartboost SDK.
		/// </summary>
		Internal				= 0,

		/// <summary>
		/// Internet unavailable
		/// </summary>
		InternetUnavailable 	= 1,

		/// <summary>
		/// Too many connections
		/// </summary>
		TooManyConnections		= 2,

		/// <summary>
		/// Wrong orientation
		/// </summary>
		WrongOrientation 		= 3,

		/// <summary>
		/// First Session Interstitials Disabled
		/// </summary>
		FirstSessionInterstitialsDisabled	= 4,

		/// <summary>
		/// Network failure
		/// </summary>
		NetworkFailure			= 5,

		/// <summary>
		/// No ad found
		/// </summary>
		NoAdFound				= 6,

		/// <summary>
		/// Impression already visible
		/// </summary>
		ImpressionAlreadyVisible = 8,

		/// <summary>
		/// No host activity
		/// </summary>
		NoHostActivity			= 9,


		/// <summary>
		/// User cancellation
		/// </summary>
		UserCancellation 		= 10,

		/// <summary>
		/// Invalid Location
		/// </summary>
		InvalidLocation		 	= 11,

		/// <summary>
		/// Video not available
		/// </summary>
		VideoUnAvailable 		= 12,

		/// <summary>
		/// Video ID not found
		/// </summary>
		VideoIdMissing 			= 13,

		/// <summary>
		/// Error playing video
		/// </summary>
		ErrorPlayingVideo 		= 14,

		/// <summary>
		/// Invalid server response
		/// </summary>
		InvalidResponse 		= 15,

		/// <summary>
		/// Error occurred when downloading ad assets
		/// </summary>
		AssetsDownloadFailure   = 16,

		/// <summary>
		/// Error occurred when creating Chartboost view
		/// </summary>
		ErrorCreatingView       = 17,

		/// <summary>
		/// Error occurred when displaying Chartboost view
		/// </summary>
		ErrorDisplayingView		= 18,
	}
}
