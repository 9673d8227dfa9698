namespace ValveFentaVik
{
	/// <summary>
	/// Details of the current Wi-Fi connection; plain settable values with no validation or
	/// parsing.
	/// </summary>
	public class ConnectionInfo
	{
		/// <summary>
		/// Gets or sets the BSSID.
		/// </summary>
		public string BSSID { get; set; }

		/// <summary>
		/// Gets or sets the frequency.
		/// </summary>
		public int Frequency { get; set; }

		/// <summary>
		/// Gets or sets the IP address.
		/// </summary>
		public string IpAddress { get; set; }

		/// <summary>
		/// Gets or sets the Mac address.
		/// </summary>
		public string MacAddress { get; set; }

		/// <summary>
		/// Gets or sets the network ID.
		/// </summary>
		public int NetworkId { get; set; }

		/// <summary>
		/// Gets or sets the RSSI, Received Signal Strength Indication.
		/// </summary>
		public int Rssi { get; set; }

		/// <summary>
		/// Gets or sets the SSID.
		/// </summary>
		public string SSID { get; set; }
	}
}
