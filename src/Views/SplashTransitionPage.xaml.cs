namespace PELRAFEN.Views;

public partial class SplashTransitionPage : ContentPage
{
    public SplashTransitionPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The Shell replaces the splash once it shows, and it opens on the LandingPage.
        Application.Current.MainPage = new AppShell();
    }
}
