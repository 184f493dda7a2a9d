// Stands in for the FFImageLoading.Maui package, which the registry does not serve: the app only
// registers it, and images are drawn by MAUI's own Image here.
using Microsoft.Maui.Hosting;

namespace FFImageLoading.Maui;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder) => builder;
}
