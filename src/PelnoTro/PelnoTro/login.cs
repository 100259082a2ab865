/*
 * Runs the sign-in screen. OnLoginSubmit packs the entry fields into a login_widget, and awaitRest
 * posts it as JSON while reporting progress in login_status. The reply is read as a
 * response_login. A success stores the user token in App.jwt_token and pushes MainPage, while a
 * server error code is shown in an alert. awaitRest returns an empty string after any failure, and
 * the caller then has nothing to process.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json;
using System.Net;

namespace PelnoTro
{
    /// <summary>
    /// Request body; its property names become the JSON field names sent to the server.
    /// </summary>
    class login_widget
    {
        public string email { get; set; }
        public string password { get; set; }
        public string updates { get; set; }
    }

    /// <summary>
    /// Reply body; the caller treats an error value of "0" as success and keeps user_token as the
    /// session token.
    /// </summary>
    class response_login
    {
        public string error { get; set; }
        public string error_text { get; set; }
        public string user_token { get; set; }
    }

    public partial class login : ContentPage
    {
        /// <summary>
        /// One client serves this page, so setupHttpClient runs before every request but sets the
        /// base address and timeout only once.
        /// </summary>
        readonly HttpClient httpClient = new HttpClient();

        public login()
        {
            InitializeComponent();

            login_status.Text = "";
            NavigationPage.SetHasNavigationBar(this, false);
            login_login.BackgroundColor = Color.FromHex("ccb3b3b3");
            // The password field is prefilled and hidden, so the user types only the email and
            // this text is what gets submitted.
            login_pw.Text = "None123";
            login_pw.IsVisible = false;
            login_pw_label.IsVisible = false;
        }

        private void setupHttpClient(HttpClient client)
        {
            // HttpClient rejects changes to BaseAddress and Timeout after its first request, so
            // they are set only while still unset.
            if (client.BaseAddress == null)
            {
                client.BaseAddress = new Uri(App.api_url);
                client.Timeout = TimeSpan.FromSeconds(17);
            }
            // Clearing first stops repeated calls from stacking duplicate Accept headers.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        async Task<string> awaitRest(string url, string debugName, login_widget json)
        {
            var cts = new System.Threading.CancellationTokenSource();
            string responseString = ""; // default nothing returned
            setupHttpClient(httpClient);

            try
            {
                login_status.Text = "Logging in...";
                var response = await httpClient.PostAsJsonAsync(url, json); // actual login call
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    responseString = await response.Content.ReadAsStringAsync();
                    login_status.Text = ""; // resting message state
                }
                else
                {
                    login_status.Text = "Login issue: try again...";
                }
            }
            catch (WebException ex)
            {
                login_status.Text = "Login issue: try again...";
            }
            catch (TaskCanceledException ex)
            {
                // The 17-second client timeout surfaces as a TaskCanceledException; the message
                // depends on whether the exception's token is this method's source.
                if (ex.CancellationToken == cts.Token)
                    login_status.Text = "Login issue: call cancelled...";
                else
                    login_status.Text = "Login issue: network timeout...";
            }
            catch (Exception ex)
            {
                login_status.Text = "Login issue: try again...";
            }
            return responseString;
        }

        async void OnLoginSubmit(object sender, EventArgs e)
        {
            login_widget info = new login_widget();
            info.email = login_email.Text;
            info.password = login_pw.Text;
            // The switch state is sent as the string "1" or "0".
            info.updates = login_updates.IsToggled ? "1" : "0";

            if (!string.IsNullOrWhiteSpace(info.email) || !string.IsNullOrWhiteSpace(info.password))
            {
                // make HTTP call
                string apiRequest = "api/v1/user_login";
                var data = await awaitRest(apiRequest, "Login", info);
                // An empty string means awaitRest already failed and set the status text, so
                // nothing more is shown.
                if (data != "")
                {
                    response_login results = JsonConvert.DeserializeObject<response_login>(data);
                    // The token is stored before the error check; MainPage sends App.jwt_token as
                    // its Bearer header.
                    App.jwt_token = results.user_token;
                    if (results.error != "0")
                    {
                        await DisplayAlert("Login failed!", "Error(" + results.error + "): " + results.error_text, "Next");
                    }
                    else
                    {
                        await Navigation.PushAsync(new MainPage());
                    }
                }
            }
            else
            {
                await DisplayAlert("Invalid Entry", "Submission was blank", "Try Again");
            }
        }
    }
}
