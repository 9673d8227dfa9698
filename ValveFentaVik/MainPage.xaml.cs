/*
 * Shows the portal in a full-size HybridWebView; Content is set after InitializeComponent, so it
 * overrides any XAML content, and only iOS gets a 20-unit top inset.
 */
using Xamarin.Forms;
using System;
using Xamarin.Forms.Xaml;

namespace ValveFentaVik
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			InitializeComponent();
			Content = new HybridWebView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Uri = "https://waterleakprotection.example/"
			};
			Padding = Device.RuntimePlatform == "iOS" ? new Thickness(0, 20, 0, 0) : new Thickness(0);
		}
	}
}
