// Stand-in for the Xamarin.Forms framework, which no registry here serves: only the
// types and members that PelnoTro calls, under the framework's names. No renderer,
// layout or bindings: the host program (stubs/PelnoTro.Host) shows pages as text.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public struct Color
    {
        public double A, R, G, B;

        public static Color FromHex(string hex)
        {
            // Reads every digit as aarrggbb, so a six-digit "#rrggbb" gets alpha 0 in this stub,
            // where Xamarin.Forms gives alpha 1.
            uint v = Convert.ToUInt32(hex.TrimStart('#'), 16); // "aarrggbb"
            return new Color { A = (v >> 24) / 255.0, R = (v >> 16 & 255) / 255.0, G = (v >> 8 & 255) / 255.0, B = (v & 255) / 255.0 };
        }
    }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public class ImageSource
    {
        string source;
        public static implicit operator ImageSource(string source) => new ImageSource { source = source };
        public override string ToString() => source;
    }

    public class VisualElement
    {
        public bool IsVisible { get; set; } = true;
        public Color BackgroundColor { get; set; }
    }

    public class View : VisualElement { }

    public class Label : View { public string Text { get; set; } }

    public class Entry : View { public string Text { get; set; } }

    public class Switch : View { public bool IsToggled { get; set; } }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class Picker : View
    {
        public IList<string> Items { get; } = new List<string>();
        public int SelectedIndex { get; set; } = -1;
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class StackLayout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
    }

    public class Page : VisualElement
    {
        public INavigation Navigation { get; internal set; }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            // Prints a line and completes at once, where Xamarin.Forms shows a dialog whose task
            // completes only when it is dismissed.
            Console.WriteLine($"ALERT {title} | {message} | [{cancel}]");
            return Task.CompletedTask;
        }
    }

    public class ContentPage : Page { public View Content { get; set; } }

    public class NavigationPage : Page, INavigation
    {
        public Page CurrentPage { get; private set; }

        public NavigationPage(Page root) { PushAsync(root); }

        public Task PushAsync(Page page)
        {
            page.Navigation = this;
            // Replaces the current page and keeps no back stack, unlike Xamarin.Forms, whose
            // navigation stack allows popping back.
            CurrentPage = page;
            return Task.CompletedTask;
        }

        public static void SetHasNavigationBar(Page page, bool value) { }
    }

    public class Application
    {
        public Page MainPage { get; set; }
        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}
