using System;

namespace ValveFentaVik
{
	public class WifiResponse
	{
		/// <summary>
		/// Initializes a new instance of <see cref="WifiResponse"/>.
		/// </summary>
		public WifiResponse()
		{
			// Each instance gets a new GUID, and the private setter keeps it fixed afterwards.
			Id = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		public object Data { get; set; }

		/// <summary>
		/// Gets or sets the error code.
		/// </summary>
		public WifiErrorCode ErrorCode { get; set; }

		/// <summary>
		/// Gets or sets the error message.
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Gets the unique ID of the response.
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// Gets a value indicating whether or not the action was successful.
		/// </summary>
		/// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
		public bool Success
		{
			// The default ErrorCode is None, so a new response reports success until an error code
			// is set.
			get
			{
				return ErrorCode == WifiErrorCode.None;
			}
		}
	}
}
