namespace ValveFentaVik
{
	/// <summary>
	/// DHCP lease details; every address is kept as an unparsed string.
	/// </summary>
	public class DhcpInfo
	{
		/// <summary>
		/// Gets or sets the DNS 1.
		/// </summary>
		public string Dns1 { get; set; }

		/// <summary>
		/// Gets or sets the DNS 2.
		/// </summary>
		public string Dns2 { get; set; }

		/// <summary>
		/// Gets or sets the gateway.
		/// </summary>
		public string Gateway { get; set; }

		/// <summary>
		/// Gets or sets the IP address.
		/// </summary>
		public string IpAddress { get; set; }

		/// <summary>
		/// Gets or sets the netmask.
		/// </summary>
		public string Netmask { get; set; }

		/// <summary>
		/// Gets or sets the server address.
		/// </summary>
		public string ServerAddress { get; set; }
	}
}
