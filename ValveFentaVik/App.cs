/*
 * Sets the root page at construction: the portal page by default, or the no-connection page when
 * mainPage is false.
 */
using Xamarin.Forms;

namespace ValveFentaVik
{
	public class App : Application
	{
		public App(bool mainPage = true)
		{
			if (mainPage)
			{
				MainPage = new MainPage();
			}
			else
			{
				MainPage = new NoWifi();
			}
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}
	}
}
