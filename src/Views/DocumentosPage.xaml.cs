/*
 * Page bound to the injected DocumentosViewModel; the page adds no behaviour beyond setting that
 * binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class DocumentosPage : ContentPage
{
    private readonly DocumentosViewModel _viewModel;

    public DocumentosPage(DocumentosViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
