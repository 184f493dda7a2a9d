/*
 * MAUI content view whose constructor builds its layout from XAML markup.
 */
using PELRAFEN.ViewsModels;
using Microsoft.Maui.Controls;

namespace PELRAFEN.Views;

public partial class StreamingView : ContentView
{
    public StreamingView()
    {
        InitializeComponent();
    }
}
