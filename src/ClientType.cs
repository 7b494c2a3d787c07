/// <summary>
/// Numeric codes identifying the client platform.
/// </summary>
public enum ClientType
	{
		Editor = 1,
		/// <summary>
		/// Shares value 1 with Editor, so the two compare equal.
		/// </summary>
		Android = 1,
		IOS    = 2,
		Amazon = 3,
	}
