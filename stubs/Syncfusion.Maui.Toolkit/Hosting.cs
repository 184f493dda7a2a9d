// Stands in for the Syncfusion.Maui.Toolkit package, which the registry does not serve: the app
// only registers it and uses none of its controls.
using Microsoft.Maui.Hosting;

namespace Syncfusion.Maui.Toolkit.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureSyncfusionToolkit(this MauiAppBuilder builder) => builder;
}
