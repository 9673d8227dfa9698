/*
 * Extension method that turns any object into JSON text through Json.NET.
 */
using Newtonsoft.Json;

namespace ValveFentaVik
{
	public static class Helpers
	{
		public static string ToJson(this object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
