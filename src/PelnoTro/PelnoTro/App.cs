using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json;

namespace PelnoTro
{
	public class App : Application
	{
        /// <summary>
        /// Sent as the Bearer token on every MainPage request; emptied here and filled from the
        /// login reply.
        /// </summary>
        public static string jwt_token { get; set; }
        /// <summary>
        /// Read only when a page's HttpClient has no base address yet.
        /// </summary>
        public static string api_url { get; set; } = "https://203.0.113.10/";
        public App()
		{
            jwt_token = "";
            MainPage = new NavigationPage(new login());
		}

		protected override void OnStart()
		{
			// Handle when your app starts
		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}
	}
}
