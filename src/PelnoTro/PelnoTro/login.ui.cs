/*
 * Builds the login screen's controls into one vertical stack and sends the Login button's tap to
 * OnLoginSubmit.
 */
using Xamarin.Forms;

namespace PelnoTro
{
    // The part of login that XAML generates on the phone: its named controls, in screen order.
    public partial class login
    {
        MyEntry login_email, login_pw;
        Label login_pw_label, login_status;
        MySwitch login_updates;
        Button login_login;

        void InitializeComponent()
        {
            login_email = new MyEntry();
            login_pw_label = new Label { Text = "Password" };
            login_pw = new MyEntry();
            login_updates = new MySwitch();
            login_login = new Button { Text = "Login" };
            login_status = new Label();
            login_login.Clicked += OnLoginSubmit;
            Content = new StackLayout { Children = { new Label { Text = "Email" }, login_email, login_pw_label, login_pw,
                new Label { Text = "Updates" }, login_updates, login_login, login_status } };
        }
    }
}
