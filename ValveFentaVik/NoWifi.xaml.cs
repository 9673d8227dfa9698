/*
 * Builds a bilingual no-connection page entirely in code. A five-row, four-column grid holds a
 * logo banner, a warning heading, and the English and French messages, and a yellow Retry button
 * and a spacer follow it. Pressing Retry swaps the application's root page for a new portal page.
 * MidPointColor averages two colors channel by channel to tint the banner.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValveFentaVik
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoWifi : ContentPage
	{
		public NoWifi()
		{
			string englishMessage = "Please check if your Internet connection is working, then press \"Retry\"";
			string frenchMessage = "Veuillez vérifier que votre connexion Internet fonctionne, puis appuyez sur « Réessayer »";


			// Rows are 45 fixed for the banner and 25 fixed, with star rows splitting the leftover
			// height 6:3:10; columns split the width 2:6:7:2, so the outer two act as side
			// margins.
			Grid grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = 45, },
					new RowDefinition { Height = new GridLength (6, GridUnitType.Star) },
					new RowDefinition { Height = 25 },
					new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(10, GridUnitType.Star) },
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
				},
				ColumnSpacing = 0,
				RowSpacing = 0,
				Margin = 0,
				Padding = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// Add takes left, right, top and bottom with exclusive right and bottom, so 0, 4, 0, 1
			// spans all four columns of the first row.
			grid.Children.Add(
				new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 45,
					BackgroundColor = MidPointColor(Color.FromRgb(234, 234, 234), Color.FromRgb(242, 242, 242)),
					Padding = new Thickness(10, 9.625, 0, 4),
					Margin = new Thickness(0, 0, 0, 0),
					Children =
					{
						new Image
						{
							// Loads the logo from an embedded resource by its full manifest name.
							Source = ImageSource.FromResource("ValveFentaVik.Images.sinopeleakprotectionlogo.png"),
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							HeightRequest = 29.75,
						},
					}
				}, 0, 4, 0, 1
			);

			// Icon and two-line heading span columns 1-2 and rows 1-2, the 6-star row plus the
			// fixed 25 row.
			grid.Children.Add(
				new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.EndAndExpand,
					Margin = new Thickness(0, 0, 0, 5),
					Children =
					{
						new Image
					{
						Source = ImageSource.FromResource("ValveFentaVik.Images.warninglogo.png"),
						HorizontalOptions = LayoutOptions.End,
						VerticalOptions = LayoutOptions.End,
						HeightRequest = 50
					}
					,
						new StackLayout
						{
							Orientation = StackOrientation.Vertical,
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.CenterAndExpand,
							Spacing = 0,
							HeightRequest = 50,
							Children =
							{
								new Label { Text="Warning", HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.End, HeightRequest = 25, FontAttributes = FontAttributes.Bold},
								new Label { Text="Attention", HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Start, HeightRequest = 25, FontAttributes = FontAttributes.Bold}
							}
						}
					}
				}, 1, 3, 1, 3
			);

			// English text sits in row 3, bottom-aligned with a 10-unit bottom margin, just above
			// the French text.
			grid.Children.Add(
				new Label
				{
					Text = englishMessage,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.End,
					Margin = new Thickness(0, 0, 0, 10)
				}, 1, 3, 3, 4
			);

			// French text in row 4 is top-aligned, so the two messages meet at the row boundary.
			grid.Children.Add(
				new Label
				{
					Text = frenchMessage,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Start,
				}, 1, 3, 4, 5
			);

			// The button is not in the grid; the outer StackLayout places it below the grid.
			var button = new Button
			{
				Text = "Retry / Réessayer",
				WidthRequest = 200,
				HeightRequest = 40,

				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 12,
				BackgroundColor = Color.FromRgb(255, 220, 41)
			};
			button.Clicked += OnButtonClicked;

			// Build the page.
			this.Content = new StackLayout
			{
				Children = {
					grid,
					button,
					new BoxView {HeightRequest = 120}
				},
				BackgroundColor = Color.FromRgb(249, 249, 249)

			};
			// Same iOS-only 20-unit top inset as the portal page.
			Padding = Device.RuntimePlatform == "iOS" ? new Thickness(0, 20, 0, 0) : new Thickness(0);
		}

		/// <summary>
		/// Replaces the root page with a new portal page and does not check the connection first.
		/// </summary>
		public void OnButtonClicked(object sender, EventArgs args)
		{
			App.Current.MainPage = new MainPage();
		}

		public Color MidPointColor(Color c1, Color c2)
		{
			// Color channels are doubles from 0 to 1, so averaging 234/255 and 242/255 yields
			// 238/255, a gray between both inputs.
			return new Color ((c1.R + c2.R)/2, (c1.G + c2.G)/2, (c1.B + c2.B)/2);
		}

	}
}
