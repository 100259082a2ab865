/*
 * Runs the review screen. Each round fetches a review item from the API, shows its image and the
 * user's running stats, and takes an answer either as typed text or as a picker choice. OnPlateGet
 * GETs a new item and OnPlateSubmit POSTs the answer, and both pass the reply to process_response,
 * which updates the UI and the three id fields. Those fields hold the ids of the item on screen
 * and are echoed back on the next submit. Until a fetch succeeds they stay "0", and OnPlateSubmit
 * then finds no answer and shows the blank-entry alert. Every request carries App.jwt_token, set
 * at sign-in, as a Bearer token.
 */
using System;
using System.Linq;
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
    /// Submit body: the answer plus the ids of the item being answered, copied from the page's id
    /// fields.
    /// </summary>
    class review_widget
    {
        public string answer { get; set; }
        public string review_type { get; set; }
        public string review_id { get; set; }
        public string review_id_id { get; set; }
    }

    /// <summary>
    /// Reply shape shared by fetch and submit; every value arrives as a string, including the stats
    /// and ids.
    /// </summary>
    class response_widget
    {
        public string error { get; set; }
        public string error_text { get; set; }
        public string review { get; set; }
        public string review_type { get; set; }
        public string stats_total_chars { get; set; }
        public string stats_total_states { get; set; }
        public string stats_review_score { get; set; }
        public string review_id { get; set; }
        public string review_id_id { get; set; }
    }

    public partial class MainPage : ContentPage
    {
        readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// Ids of the item on screen, replaced by each successful reply; review_id selects the
        /// input mode, with "1" for text and "2" for the picker.
        /// </summary>
        private string review_id = "0";
        private string review_id_id = "0";
        private string review_type = "0";

        /// <summary>
        /// The constructor ends by starting the first fetch; OnPlateGet is async void, so the page
        /// is built before the image arrives.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Preselects entry 54 of the picker's items as the default choice.
            main_enter_lps.SelectedIndex = 54; // 'X', index on most licenses plates
            main_new.BackgroundColor = Color.FromHex("ccb3b3b3");
            main_submit.BackgroundColor = Color.FromHex("ccb3b3b3");

            // Grab a new plate
            OnPlateGet(null, null);
        }

        private void setupHttpClient(HttpClient client)
        {
            if (client.BaseAddress == null)
            {
                client.BaseAddress = new Uri(App.api_url);
                client.Timeout = TimeSpan.FromSeconds(17);
            }
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Set on every call, not only the first, so the header always carries the current
            // App.jwt_token.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.jwt_token);
        }

        /// <summary>
        /// Same flow as awaitRest_get, but it posts json as the body; it returns the reply text, or
        /// an empty string after any failure with the reason left in main_status.
        /// </summary>
        async Task<string> awaitRest_post(string url, string debugName, review_widget json = null) 
        {
            var cts = new System.Threading.CancellationTokenSource();
            string responseString = ""; // default nothing returned
            setupHttpClient(httpClient);

            try
            {
                main_status.Text = "Submit and grab new image...";
                var response = await httpClient.PostAsJsonAsync(url, json);
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    responseString = await response.Content.ReadAsStringAsync();
                    main_status.Text = ""; // resting message state
                }
                else
                {
                    main_status.Text = "Image loading issue: try again...";
                }
            }
            catch (WebException ex)
            {
                main_status.Text = "Image loading issue: try again...";
            }
            catch (TaskCanceledException ex)
            {
                // Timeouts after 17 seconds end here; the message depends on whether the
                // exception's token is cts.Token.
                if (ex.CancellationToken == cts.Token)
                    main_status.Text = "Image loading issue: call cancelled...";
                else
                    main_status.Text = "Image loading issue: network timeout...";
            }
            catch (Exception ex)
            {
                main_status.Text = "Image loading issue: try again...";
            }
            return responseString;
        }

        /// <summary>
        /// Returns the reply text of a GET, or an empty string after any failure, with the reason
        /// left in main_status.
        /// </summary>
        async Task<string> awaitRest_get(string url, string debugName)
        {
            var cts = new System.Threading.CancellationTokenSource();
            string responseString = ""; // default nothing returned
            setupHttpClient(httpClient);

            try
            {
                main_status.Text = "Grabbing new image...";
                var response = await httpClient.GetAsync(url);
                response.EnsureSuccessStatusCode();

                if (response.IsSuccessStatusCode)
                {
                    responseString = await response.Content.ReadAsStringAsync();
                    main_status.Text = ""; // resting message state
                }
                else
                {
                    main_status.Text = "Image loading issue: try again...";
                }
            }
            catch (WebException ex)
            {
                main_status.Text = "Image loading issue: try again...";
            }
            catch (TaskCanceledException ex)
            {
                if (ex.CancellationToken == cts.Token)
                    main_status.Text = "Image loading issue: call cancelled...";
                else
                    main_status.Text = "Image loading issue: network timeout...";
            }
            catch (Exception ex)
            {
                main_status.Text = "Image loading issue: try again...";
            }
            return responseString;
        }

        private async void process_response(string content)
        {
            // Empty content means the request already failed; the alert adds to the status text
            // set there.
            if (content != "")
            {
                response_widget results = JsonConvert.DeserializeObject<response_widget>(content);
                // Any error other than "0" is shown with the server's code and text and leaves the
                // current item and ids unchanged.
                if (results.error != "0")
                {
                    await DisplayAlert("Login failed!", "Error(" + results.error + "): " + results.error_text, "Next");
                }
                else
                {
                    review_id = results.review_id;
                    review_id_id = results.review_id_id;
                    review_type = results.review_type;

                    main_stats_tc.Text = results.stats_total_chars;
                    main_stats_ts.Text = results.stats_total_states;
                    // The score arrives without a unit, so the percent sign is appended here.
                    main_stats_rs.Text = results.stats_review_score + "%";

                    string url = results.review;

                    // toggle between lp or lps path
                    if (review_id == "1") // license plate with keyboard input
                    {
                        main_enter_label_lps.IsVisible = false;
                        main_enter_lps.IsVisible = false;

                        main_enter_label_lp.IsVisible = true;
                        main_enter_lp.IsVisible = true;

                    }
                    else if (review_id == "2") // license plate with picker input
                    {
                        main_enter_label_lp.IsVisible = false;
                        main_enter_lp.IsVisible = false;

                        main_enter_label_lps.IsVisible = true;
                        main_enter_lps.IsVisible = true;
                    }

                    // The text entry is cleared for each new item, while the picker keeps its last
                    // selection.
                    main_enter_lp.Text = "";
                    main_plate.Source = url;
                    main_plate.Aspect = Aspect.AspectFit;
                }
            }
            else
            {
                await DisplayAlert("Error from server", "Error: Please try again or contact support...", "Ok");
            }
        }

        async void OnPlateGet(object sender, EventArgs e)
        {
            // make HTTP call
            string apiRequest = "api/v1/review_new";
            var data = await awaitRest_get(apiRequest, "Get New Plate");
            // process_response is async void and is not awaited, so this handler does not wait for
            // any alert it shows.
            process_response(data);
        }

        async void OnPlateSubmit(object sender, EventArgs e)
        {
            review_widget info = new review_widget();
            info.answer = "";
            info.review_type = review_type;
            info.review_id_id = review_id_id;
            info.review_id = review_id;
            // The answer comes from the input shown for the current mode: the text entry for "1"
            // or the picker's selected item for "2".
            if (review_id == "1")
            {
                info.answer = main_enter_lp.Text;
            }
            else if (review_id == "2")
            {
                info.answer = main_enter_lps.Items[main_enter_lps.SelectedIndex];
            }

            // Blank answers, including the case where no item has loaded yet, never reach the
            // server.
            if (!string.IsNullOrWhiteSpace(info.answer))
            {
                // make HTTP call
                string apiRequest = "api/v1/review_submit";
                // The reply to a submit carries the next item, so no separate fetch follows.
                var data = await awaitRest_post(apiRequest, "Submit Plate", info);
                process_response(data);
            }
            else
            {
                await DisplayAlert("Invalid Entry", "Submission was blank", "Try Again");
            }
        }
    }
}
