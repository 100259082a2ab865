/*
 * Builds the plate screen: image, plate entry, state picker, Submit to OnPlateSubmit, New to
 * OnPlateGet, then status and stats labels.
 */
using Xamarin.Forms;

namespace PelnoTro
{
    // The part of MainPage that XAML generates on the phone: its named controls, in screen order.
    public partial class MainPage
    {
        Image main_plate;
        Label main_enter_label_lp, main_enter_label_lps, main_status, main_stats_tc, main_stats_ts, main_stats_rs;
        MyEntry main_enter_lp;
        MyPicker main_enter_lps;
        Button main_submit, main_new;

        void InitializeComponent()
        {
            main_plate = new Image();
            main_enter_label_lp = new Label { Text = "Plate" };
            main_enter_lp = new MyEntry();
            main_enter_label_lps = new Label { Text = "State" };
            main_enter_lps = new MyPicker();
            // US states, then DC, PR, GU, VI; 'X' (no state shown) at index 54
            foreach (var state in ("AL AK AZ AR CA CO CT DE FL GA HI ID IL IN IA KS KY LA ME MD MA MI MN MS MO MT NE NV NH NJ " +
                "NM NY NC ND OH OK OR PA RI SC SD TN TX UT VT VA WA WV WI WY DC PR GU VI X").Split(' '))
                main_enter_lps.Items.Add(state);
            main_submit = new Button { Text = "Submit" };
            main_new = new Button { Text = "New" };
            main_status = new Label();
            main_stats_tc = new Label();
            main_stats_ts = new Label();
            main_stats_rs = new Label();
            main_submit.Clicked += OnPlateSubmit;
            main_new.Clicked += OnPlateGet;
            Content = new StackLayout { Children = { main_plate, main_enter_label_lp, main_enter_lp, main_enter_label_lps, main_enter_lps,
                main_submit, main_new, main_status, new Label { Text = "Total chars" }, main_stats_tc,
                new Label { Text = "Total states" }, main_stats_ts, new Label { Text = "Review score" }, main_stats_rs } };
        }
    }
}
