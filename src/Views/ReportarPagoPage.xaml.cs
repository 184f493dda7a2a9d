/*
 * Page that receives its view model through the constructor and uses it as its markup's binding
 * source.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class ReportarPagoPage : ContentPage
{
	private readonly ReportarPagoViewModel _viewModel;
	public ReportarPagoPage(ReportarPagoViewModel viewModel)
	{
		// Builds the controls declared in the page's XAML.
		InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
