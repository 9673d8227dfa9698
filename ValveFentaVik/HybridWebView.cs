/*
 * Declares a view whose only state is a bindable string Uri property, default null, read and
 * written through GetValue and SetValue.
 */
using System;
using Xamarin.Forms;

namespace ValveFentaVik
{
	public class HybridWebView : View
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create(
		  propertyName: "Uri",
		  returnType: typeof(string),
		  declaringType: typeof(HybridWebView),
		  defaultValue: default(string));

		public string Uri
		{
			get { return (string)GetValue(UriProperty); }
			set { SetValue(UriProperty, value); }
		}
	}
}
