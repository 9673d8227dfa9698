namespace ValveFentaVik
{
	/// <summary>
	/// One network entry; Level is stored as given, with no range check or unit conversion.
	/// </summary>
	public class WifiNetwork
	{
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="WifiNetwork"/> is active.
		/// </summary>
		/// <value>
		/// <c>true</c> if active; otherwise, <c>false</c>.
		/// </value>
		public bool Active { get; set; }

		/// <summary>
		/// Gets or sets the capabilities.
		/// </summary>
		public string Capabilities { get; set; }

		/// <summary>
		/// Gets or sets the level.
		/// </summary>
		public int Level
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the SSID.
		/// </summary>
		public string SSID { get; set; }
	}
}
