// Stands in for the CommunityToolkit.Maui package, which the registry does not serve: the members
// the app calls, doing their work on MAUI's own controls. A popup or a toast has no native surface
// off a phone, so the host draws them: it finds the open popup in Popup.Open and hears each toast
// through Toast.Shown.
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Core")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged and registers none of the handlers and services that the
        /// real package adds.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle { Default, LightContent, DarkContent }

    public enum ToastDuration { Short, Long }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        TaskCompletionSource<object?>? _result;

        /// <summary>The popups shown and not yet closed, the newest last.</summary>
        public static IReadOnlyList<Popup> Open => _open;
        static readonly List<Popup> _open = new();

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        internal Task<object?> Show()
        {
            _result = new TaskCompletionSource<object?>();
            lock (_open) _open.Add(this);
            return _result.Task;
        }

        public void Close(object? result = null)
        {
            lock (_open)
            {
                if (!_open.Remove(this)) return;
            }
            _result?.TrySetResult(result);
        }

        /// <summary>What a tap outside the popup does: closes it with no result, where allowed.</summary>
        public bool TapOutside()
        {
            if (!CanBeDismissedByTappingOutsideOfPopup) return false;
            Close(null);
            return true;
        }
    }

    public static class PopupExtensions
    {
        public static Task<object?> ShowPopupAsync(this Page page, Popup popup)
        {
            popup.Parent ??= page;
            return popup.Show();
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Only stores the colour and style. Unlike the real behavior, attaching it never changes the
    /// status bar.
    /// </summary>
    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

        public static readonly BindableProperty StatusBarStyleProperty =
            BindableProperty.Create(nameof(StatusBarStyle), typeof(Core.StatusBarStyle), typeof(StatusBarBehavior), Core.StatusBarStyle.Default);

        public Color StatusBarColor
        {
            get => (Color)GetValue(StatusBarColorProperty);
            set => SetValue(StatusBarColorProperty, value);
        }

        public Core.StatusBarStyle StatusBarStyle
        {
            get => (Core.StatusBarStyle)GetValue(StatusBarStyleProperty);
            set => SetValue(StatusBarStyleProperty, value);
        }
    }

    /// <summary>
    /// Only stores TintColor. Unlike the real behavior, it never tints the icon of the view it is
    /// attached to.
    /// </summary>
    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

        public Color? TintColor
        {
            get => (Color?)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class InvertedBoolConverter : IValueConverter, IMarkupExtension<IValueConverter>
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is bool b ? !b : value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is bool b ? !b : value;

        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public interface IToast
    {
        string Text { get; }
        Task Show(CancellationToken token = default);
    }

    public sealed class Toast : IToast
    {
        /// <summary>Raised for each toast shown; the host prints it.</summary>
        public static event Action<IToast>? Shown;

        public string Text { get; private init; } = string.Empty;

        /// <summary>
        /// Duration and text size are ignored here, unlike the real Toast, which uses both.
        /// </summary>
        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message };

        /// <summary>
        /// Raises Shown and completes at once instead of showing a native toast, and the token is
        /// ignored.
        /// </summary>
        public Task Show(CancellationToken token = default)
        {
            Shown?.Invoke(this);
            return Task.CompletedTask;
        }
    }
}
