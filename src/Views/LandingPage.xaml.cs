/*
 * Builds a landing page in code and gives it a LandingViewModel resolved through ServiceHelper as
 * its binding context. Sections are stacked in rows of one grid inside a scroll view, wrapped in a
 * pull-to-refresh view, and each section binds to a view-model property. Collections draw their
 * items from the Load…Template methods. Inside those templates, tap commands are reached through
 * the page's BindingContext, and the tapped item is passed as the parameter. Theme colors come
 * from application resources through GetColor.
 */
using Microsoft.Maui.Controls.Shapes;

namespace PELRAFEN.Views;

public partial class LandingPage : ContentPage
{
	private CarouselView BannerCarousel;
	private IndicatorView indicatorView;

	public LandingPage()
	{
		InitializeComponent();
		// The view tree is built before the context is assigned, and bindings made without a
		// source resolve once BindingContext is set here.
		BindingContext = ServiceHelper.GetService<PELRAFEN.ViewsModels.LandingViewModel>();
	}

	/// <summary>
	/// The title bar goes into the Shell title view, not into Content. Each section's Grid.SetRow
	/// index must match one of the seven Auto rows of contentGrid.
	/// </summary>
	private void InitializeComponent()
	{
		Title = "PELRAFEN";
		Shell.SetNavBarIsVisible(this, true);

		// Title bar
		var titleLabel = new Label
		{
			FontSize = 18,
			HorizontalOptions = LayoutOptions.Start,
			Text = "PelraFen",
			VerticalOptions = LayoutOptions.Center
		};
		titleLabel.SetAppThemeColor(Label.TextColorProperty, GetColor("Gray600"), GetColor("Black"));
		Grid.SetColumn(titleLabel, 0);

		var loginButton = new Button
		{
			BackgroundColor = Colors.Transparent,
			FontAttributes = FontAttributes.Bold,
			FontSize = 14,
			HeightRequest = 36,
			Text = "Ingresar",
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(loginButton, 1);
		loginButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ExecuteLoginCommand", source: this));
		loginButton.SetAppThemeColor(Button.TextColorProperty, GetColor("Gray600"), GetColor("Black"));

		var registerButton = new Button
		{
			Margin = new Thickness(5, 0, 0, 0),
			CornerRadius = 8,
			FontSize = 14,
			HeightRequest = 36,
			Text = "Crear cuenta",
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(registerButton, 2);
		registerButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetColor("PrimaryLight"), GetColor("Primary"));
		registerButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ExecuteRegisterCommand", source: this));
		registerButton.SetAppThemeColor(Button.TextColorProperty, GetColor("Gray600"), GetColor("Black"));

		var titleGrid = new Grid
		{
			Padding = new Thickness(0, 0, 10, 0),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Auto)
			},
			HorizontalOptions = LayoutOptions.Fill
		};
		titleGrid.Children.Add(titleLabel);
		titleGrid.Children.Add(loginButton);
		titleGrid.Children.Add(registerButton);
		Shell.SetTitleView(this, titleGrid);

		// Offline notice
		var offlineBorder = new Border
		{
			Margin = new Thickness(15, 10, 15, 0),
			BackgroundColor = Color.FromArgb("#FFF3CD"),
			Stroke = new SolidColorBrush(Color.FromArgb("#FFEEBA")),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) },
			StrokeThickness = 1
		};
		Grid.SetRow(offlineBorder, 0);
		offlineBorder.SetBinding(VisualElement.IsVisibleProperty, "IsOffline");

		var offlineStack = new HorizontalStackLayout
		{
			Padding = new Thickness(15, 10),
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 10
		};
		offlineStack.Children.Add(new Label
		{
			Text = "⚠\uFE0F",
			VerticalOptions = LayoutOptions.Center
		});
		offlineStack.Children.Add(new Label
		{
			FontSize = 12,
			Text = "Al parecer no tienes conexión a internet. Mostrando datos guardados.",
			TextColor = Color.FromArgb("#856404"),
			VerticalOptions = LayoutOptions.Center
		});
		offlineBorder.Content = offlineStack;

		// Banners
		var bannerStack = new VerticalStackLayout
		{
			Margin = new Thickness(0, 15, 0, 0),
			Spacing = 0
		};
		Grid.SetRow(bannerStack, 1);

		indicatorView = new IndicatorView
		{
			StyleId = "indicatorView",
			Margin = new Thickness(0, -20, 0, 10),
			HorizontalOptions = LayoutOptions.Center,
			IndicatorColor = Color.FromArgb("#80FFFFFF"),
			SelectedIndicatorColor = GetColor("Primary")
		};

		BannerCarousel = new CarouselView
		{
			StyleId = "BannerCarousel",
			HeightRequest = 240,
			IndicatorView = indicatorView,
			Loop = true,
			ItemTemplate = new DataTemplate(LoadBannerTemplate)
		};
		BannerCarousel.SetBinding(ItemsView.ItemsSourceProperty, "Banners");
		BannerCarousel.SetBinding(CarouselView.PositionProperty, "Position");

		bannerStack.Children.Add(BannerCarousel);
		bannerStack.Children.Add(indicatorView);

		// Categories
		var categoryStack = new VerticalStackLayout
		{
			Margin = new Thickness(15, 20, 15, 10),
			Spacing = 10
		};
		Grid.SetRow(categoryStack, 2);

		var categoryCollection = new CollectionView
		{
			HeightRequest = 45,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
			SelectionMode = SelectionMode.None,
			ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 10 },
			ItemTemplate = new DataTemplate(LoadCategoryTemplate)
		};
		categoryCollection.SetBinding(ItemsView.ItemsSourceProperty, "Categorias");
		categoryStack.Children.Add(categoryCollection);

		// Featured catalog
		var catalogStack = new VerticalStackLayout
		{
			Margin = new Thickness(15, 20, 15, 10),
			Spacing = 10
		};
		Grid.SetRow(catalogStack, 3);

		var catalogHeader = new VerticalStackLayout { Spacing = 2 };
		var catalogTitle = new Label
		{
			FontSize = 18,
			Text = "Catálogo Destacado"
		};
		catalogTitle.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		catalogHeader.Children.Add(catalogTitle);
		catalogHeader.Children.Add(new Label
		{
			FontSize = 12,
			Text = "Financiamiento a tu medida",
			TextColor = Colors.Gray
		});
		catalogStack.Children.Add(catalogHeader);

		var catalogCollection = new CollectionView
		{
			HeightRequest = 310,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
			SelectionMode = SelectionMode.None,
			ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 15 },
			ItemTemplate = new DataTemplate(LoadCatalogTemplate)
		};
		catalogCollection.SetBinding(ItemsView.ItemsSourceProperty, "Catalogo");
		catalogStack.Children.Add(catalogCollection);

		// Top requested plans
		var topStack = new VerticalStackLayout
		{
			Margin = new Thickness(15, 10, 15, 10),
			Spacing = 10
		};
		Grid.SetRow(topStack, 4);

		var topTitle = new Label
		{
			FontSize = 18,
			Text = "Top 10 Más Solicitados 🔥"
		};
		topTitle.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		topStack.Children.Add(topTitle);

		var topCollection = new CollectionView
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
			SelectionMode = SelectionMode.None,
			ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
			{
				HorizontalItemSpacing = 15,
				Span = 2,
				VerticalItemSpacing = 15
			},
			ItemTemplate = new DataTemplate(LoadTopPlanTemplate)
		};
		topCollection.SetBinding(ItemsView.ItemsSourceProperty, "TopPlanes");
		topStack.Children.Add(topCollection);

		// Testimonials
		var commentStack = new VerticalStackLayout
		{
			Margin = new Thickness(15, 10, 15, 20),
			Spacing = 15
		};
		Grid.SetRow(commentStack, 5);

		var commentTitle = new Label
		{
			FontFamily = "NexaHeavy",
			FontSize = 18,
			Text = "Lo que dicen nuestros clientes"
		};
		commentTitle.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		commentStack.Children.Add(commentTitle);

		var commentCollection = new CollectionView
		{
			HeightRequest = 160,
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
			SelectionMode = SelectionMode.None,
			ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 15 },
			ItemTemplate = new DataTemplate(LoadCommentTemplate)
		};
		commentCollection.SetBinding(ItemsView.ItemsSourceProperty, "Comentarios");
		commentStack.Children.Add(commentCollection);

		// Footer
		var footerStack = new VerticalStackLayout
		{
			Padding = new Thickness(20),
			Spacing = 5
		};
		Grid.SetRow(footerStack, 6);
		footerStack.Children.Add(new BoxView
		{
			Margin = new Thickness(0, 0, 0, 20),
			HeightRequest = 1,
			Opacity = 0.2,
			Color = Colors.Gray
		});
		footerStack.Children.Add(new Label
		{
			FontSize = 16,
			HorizontalOptions = LayoutOptions.Center,
			Text = "PelraFen",
			TextColor = GetColor("Primary")
		});
		footerStack.Children.Add(new Label
		{
			FontSize = 12,
			HorizontalOptions = LayoutOptions.Center,
			Text = "© 2026 Todos los derechos reservados.",
			TextColor = Colors.Gray
		});

		var contentGrid = new Grid
		{
			Padding = new Thickness(0, 0, 0, 30),
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			}
		};
		contentGrid.Children.Add(offlineBorder);
		contentGrid.Children.Add(bannerStack);
		contentGrid.Children.Add(categoryStack);
		contentGrid.Children.Add(catalogStack);
		contentGrid.Children.Add(topStack);
		contentGrid.Children.Add(commentStack);
		contentGrid.Children.Add(footerStack);

		var refreshView = new RefreshView
		{
			Content = new ScrollView { Content = contentGrid }
		};
		refreshView.SetBinding(RefreshView.CommandProperty, "RefreshingCommand");
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

		Content = refreshView;
	}

	private View LoadBannerTemplate()
	{
		var grid = new Grid();
		var tap = new TapGestureRecognizer();
		// Inside a template the BindingContext is the banner item, so the command path starts from
		// the page (source: this). The "." parameter then hands the tapped item itself to the
		// command.
		tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.BannerSeleccionadoCommand", source: this));
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
		grid.GestureRecognizers.Add(tap);

		var image = new Image { Aspect = Aspect.AspectFill };
		image.SetBinding(Image.SourceProperty, "ImagenUrl");
		grid.Children.Add(image);

		// Semi-transparent dark gradient along the bottom edge so the white description stays
		// readable on top of any image.
		grid.Children.Add(new BoxView
		{
			HeightRequest = 100,
			VerticalOptions = LayoutOptions.End,
			Background = new LinearGradientBrush
			{
				StartPoint = new Point(0, 0),
				EndPoint = new Point(0, 1),
				GradientStops =
				{
					new GradientStop(Colors.Transparent, 0.0f),
					new GradientStop(Color.FromArgb("#99000000"), 1.0f)
				}
			}
		});

		// Anchored to the bottom over the gradient, and cut with an ellipsis after two lines.
		var description = new Label
		{
			TextColor = Colors.White,
			FontFamily = "NexaHeavy",
			FontSize = 20,
			LineBreakMode = LineBreakMode.TailTruncation,
			MaxLines = 2,
			VerticalOptions = LayoutOptions.End,
			Margin = new Thickness(20, 0, 20, 15)
		};
		description.SetBinding(Label.TextProperty, "Descripcion");
		grid.Children.Add(description);
		return grid;
	}

	private View LoadCategoryTemplate()
	{
		var chip = new Border
		{
			Padding = new Thickness(15, 8),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(20) },
			Stroke = new SolidColorBrush(GetColor("Primary"))
		};
		var tap = new TapGestureRecognizer();
		// Same page-sourced command pattern as the banners, so the view model gets the tapped
		// category object.
		tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SeleccionarCategoriaCommand", source: this));
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
		chip.GestureRecognizers.Add(tap);

		var name = new Label { FontSize = 14, VerticalOptions = LayoutOptions.Center };
		name.SetBinding(Label.TextProperty, "Nombre");
		name.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		chip.Content = name;
		return chip;
	}

	private View LoadCatalogTemplate()
	{
		var card = new VerticalStackLayout { WidthRequest = 200, Spacing = 5 };
		var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 200 };
		image.SetBinding(Image.SourceProperty, "ImagenUrl");
		var title = new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
		title.SetBinding(Label.TextProperty, "Titulo");
		title.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		var price = new Label { FontSize = 14, TextColor = GetColor("Primary") };
		// N2 formats with two decimals and culture grouping, e.g. Precio 1234.5 shows as "$
		// 1,234.50" under a culture that uses commas.
		price.SetBinding(Label.TextProperty, new Binding("Precio", stringFormat: "$ {0:N2}"));
		card.Children.Add(image);
		card.Children.Add(title);
		card.Children.Add(price);
		return card;
	}

	private View LoadTopPlanTemplate()
	{
		var card = new VerticalStackLayout { Spacing = 5 };
		var tap = new TapGestureRecognizer();
		tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.VerPlanCommand", source: this));
		tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
		card.GestureRecognizers.Add(tap);

		var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 120 };
		image.SetBinding(Image.SourceProperty, "ImagenPortada");
		var title = new Label { FontSize = 14, FontAttributes = FontAttributes.Bold };
		title.SetBinding(Label.TextProperty, "Titulo");
		title.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		var instalment = new Label { FontSize = 12, TextColor = GetColor("Primary") };
		// Monto_Cuotas 250 shows as "Cuota $ 250.00".
		instalment.SetBinding(Label.TextProperty, new Binding("Monto_Cuotas", stringFormat: "Cuota $ {0:N2}"));
		var frequency = new Label { FontSize = 12, TextColor = Colors.Gray };
		frequency.SetBinding(Label.TextProperty, "FrecuenciaDes");
		card.Children.Add(image);
		card.Children.Add(title);
		card.Children.Add(instalment);
		card.Children.Add(frequency);
		return card;
	}

	private View LoadCommentTemplate()
	{
		var card = new Border
		{
			WidthRequest = 260,
			Padding = new Thickness(15),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) },
			StrokeThickness = 0
		};
		card.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetColor("White"), GetColor("BackgroundCardDashboardDarck"));

		var stack = new VerticalStackLayout { Spacing = 8 };
		var user = new Label { FontSize = 14, FontAttributes = FontAttributes.Bold };
		// Nested path; while Usuario is null the label shows no name.
		user.SetBinding(Label.TextProperty, "Usuario.NombreCorto");
		user.SetAppThemeColor(Label.TextColorProperty, GetColor("Black"), GetColor("White"));
		var text = new Label { FontSize = 12, TextColor = Colors.Gray, MaxLines = 4, LineBreakMode = LineBreakMode.TailTruncation };
		text.SetBinding(Label.TextProperty, "Descripcion");
		var stars = new Label { FontSize = 12, TextColor = GetColor("Primary") };
		// Valoracion 4 renders as "★ 4/5"; the value is shown as given, with no clamp to five.
		stars.SetBinding(Label.TextProperty, new Binding("Valoracion", stringFormat: "★ {0}/5"));
		stack.Children.Add(user);
		stack.Children.Add(text);
		stack.Children.Add(stars);
		card.Content = stack;
		return card;
	}

	/// <summary>
	/// Looks up a named color in the application's resources and returns null when there is no
	/// current application, the key is absent, or the entry is not a Color.
	/// </summary>
	private static Color GetColor(string key)
	{
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is Color color)
			return color;
		return null;
	}
}
