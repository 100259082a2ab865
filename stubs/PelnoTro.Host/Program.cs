// Stand-in for the phone's platform: creates App, shows its top page as numbered text lines, and
// hands each typed line to a control ('N text' types into entry N or picks item text in picker N,
// 'N' taps button N or flips switch N), on one UI thread: Nito's AsyncContext, which returns once
// every async void handler it started is done. Usage: PelnoTro.Host <server address>
using System;
using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;
using PelnoTro;
using Xamarin.Forms;

App.api_url = args[0];
App app = null;
AsyncContext.Run(() => { app = new App(); });

Page top() => ((NavigationPage)app.MainPage).CurrentPage;
List<View> views() => ((StackLayout)((ContentPage)top()).Content).Children.Where(v => v.IsVisible).ToList();
void show()
{
    Console.WriteLine("--- " + top().GetType().Name);
    int i = 0;
    foreach (var view in views())
        Console.WriteLine($"{++i}. " + view switch
        {
            Label label => label.Text,
            Entry entry => $"[{entry.Text}]",
            Switch toggle => toggle.IsToggled ? "(on)" : "(off)",
            Picker picker => $"<{(picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex])}>",
            Image image => $"image {image.Source}",
            Button button => $"({button.Text})",
            _ => ""
        });
}

show();
for (string line; (line = Console.ReadLine()) != null;)
{
    var parts = line.Trim().Split(' ', 2);
    var text = parts.Length > 1 ? parts[1] : null;
    var all = views();
    if (!int.TryParse(parts[0], out int n) || n < 1 || n > all.Count)
    {
        Console.WriteLine("Type N to tap or flip view N, or N text to type or pick text in it");
        continue;
    }
    AsyncContext.Run(() =>
    {
        switch (all[n - 1])
        {
            case Entry entry when text != null: entry.Text = text; break;
            case Picker picker when picker.Items.Contains(text): picker.SelectedIndex = picker.Items.IndexOf(text); break;
            case Button button when text == null: button.SendClicked(); break;
            case Switch toggle when text == null: toggle.IsToggled = !toggle.IsToggled; break;
        }
    });
    show();
}
