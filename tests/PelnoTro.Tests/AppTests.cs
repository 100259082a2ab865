/*
 * Drives the app end to end against a running server process. Each test builds App, sets private
 * controls by reflection, taps buttons inside AsyncContext so that async handlers finish, and then
 * checks the controls, the static App fields and the captured console output. One Server serves
 * every test in the class, so each test logs in with its own email to start from fresh stats.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Nito.AsyncEx;
using PelnoTro;
using Xamarin.Forms;
using Xunit;

// Starts the server stand-in on a free loopback port for the tests, and stops it after them.
public class Server : IDisposable
{
    public readonly string url;
    readonly System.Diagnostics.Process process;

    public Server()
    {
        int port = free_port();
        url = $"http://127.0.0.1:{port}/";
        process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", $"PelnoTroServer.dll --urls {url}")
            { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
        // Tries up to 300 times, 100 ms apart (about 30 s), and returns at the first TCP
        // connection the server accepts.
        for (int i = 0; i < 300; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); return; }
            catch (SocketException) { System.Threading.Thread.Sleep(100); }
        }
    }

    public static int free_port()
    {
        // Port 0 lets the OS pick an unused port. Stopping the listener frees that port for the
        // server, or leaves it with nothing listening, as login_with_no_server_says_try_again
        // needs.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() => process.Kill();
}

public class AppTests : IClassFixture<Server>
{
    readonly StringWriter output = new StringWriter();

    public AppTests(Server server)
    {
        App.api_url = server.url;
        // Each test gets its own writer, so alert lines printed by DisplayAlert are searched only
        // within that test.
        Console.SetOut(output);
    }

    /// <summary>
    /// Reads a private instance field by name, such as those declared in the ui.cs files; a wrong
    /// name makes GetField return null and GetValue throw.
    /// </summary>
    static T control<T>(Page page, string name) =>
        (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

    static Page top(App app) => ((NavigationPage)app.MainPage).CurrentPage;

    /// <summary>
    /// AsyncContext.Run returns only after the click's async void handlers finish, so the checks
    /// after a tap see the server's reply.
    /// </summary>
    static void tap(Page page, string button) => AsyncContext.Run(() => control<Button>(page, button).SendClicked());

    static App login(string email)
    {
        App app = null;
        AsyncContext.Run(() => app = new App());
        control<Entry>(top(app), "login_email").Text = email;
        control<MySwitch>(top(app), "login_updates").IsToggled = true;
        tap(top(app), "login_login");
        return app;
    }

    static string[] stats(Page page) => new[] { control<Label>(page, "main_stats_tc").Text,
        control<Label>(page, "main_stats_ts").Text, control<Label>(page, "main_stats_rs").Text };

    [Fact]
    public void log_in_shows_a_plate_to_type()
    {
        var page = top(login("log_in@x.com"));
        Assert.IsType<MainPage>(page);
        Assert.NotEmpty(App.jwt_token);
        Assert.StartsWith(App.api_url + "plates/", control<Image>(page, "main_plate").Source.ToString());
        Assert.Equal(new[] { "0", "0", "0%" }, stats(page));
        Assert.True(control<Entry>(page, "main_enter_lp").IsVisible);
        Assert.False(control<Picker>(page, "main_enter_lps").IsVisible);
    }

    [Fact]
    public void login_refused_alerts_and_stays()
    {
        var app = login("nobody");
        // "nobody" has no '@', so the server answers with error 1.
        Assert.Contains("Login failed! | Error(1): ", output.ToString());
        Assert.IsType<login>(top(app));
    }

    [Fact]
    public void login_with_no_server_says_try_again()
    {
        App.api_url = $"http://127.0.0.1:{Server.free_port()}/";
        var app = login("offline@x.com");
        Assert.Equal("Login issue: try again...", control<Label>(top(app), "login_status").Text);
        Assert.IsType<login>(top(app));
    }

    [Fact]
    public void review_counts_chars_then_state()
    {
        var page = top(login("review@x.com"));
        control<Entry>(page, "main_enter_lp").Text = "abc 123"; // plate 1 is ABC123 from CA
        tap(page, "main_submit");
        // The open review is plate 1's characters. "abc 123" matches ABC123 once spaces are
        // dropped and case is raised, which gives 1 char, 1 right and 100*1/1 = 100%.
        Assert.Equal(new[] { "1", "0", "100%" }, stats(page));
        Assert.True(control<Picker>(page, "main_enter_lps").IsVisible);
        Assert.False(control<Entry>(page, "main_enter_lp").IsVisible);
        var picker = control<Picker>(page, "main_enter_lps");
        picker.SelectedIndex = picker.Items.IndexOf("TX");
        tap(page, "main_submit");
        // TX is wrong for CA, which gives 1 state, still 1 right and a score of 100*1/2 = 50%.
        Assert.Equal(new[] { "1", "1", "50%" }, stats(page));
        Assert.True(control<Entry>(page, "main_enter_lp").IsVisible);
    }

    [Fact]
    public void blank_answer_alerts_and_sends_nothing()
    {
        var page = top(login("blank@x.com"));
        tap(page, "main_submit");
        Assert.Contains("Invalid Entry", output.ToString());
        Assert.Equal(new[] { "0", "0", "0%" }, stats(page));
    }

    [Fact]
    public void new_moves_on_and_needs_a_known_token()
    {
        var page = top(login("new@x.com"));
        tap(page, "main_new");
        tap(page, "main_new");
        // The two New taps move from plate 1's characters through its state to plate 2's
        // characters.
        Assert.EndsWith("plates/2.png", control<Image>(page, "main_plate").Source.ToString());
        App.jwt_token = "unknown";
        // The server finds no user for an unknown token and answers with error 2.
        tap(page, "main_new");
        Assert.Contains("Login failed! | Error(2): ", output.ToString());
    }
}
