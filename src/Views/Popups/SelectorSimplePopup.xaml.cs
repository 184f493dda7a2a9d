/*
 * Shows a titled popup listing the given strings and closes it with the tapped string as its
 * result, or with null when the button is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;

namespace PELRAFEN.Views.Popups
{
    public partial class SelectorSimplePopup : Popup
    {
        private TaskCompletionSource<string> _taskCompletionSource;

        public SelectorSimplePopup(List<string> items, string titulo)
        {
            InitializeComponent();

            LblTitulo.Text = titulo;

            CvOpciones.ItemsSource = items;
        }

        private void CvOpciones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection, or an item that is not a string, yields null, so the popup
            // closes as if cancelled.
            var seleccionado = e.CurrentSelection.FirstOrDefault() as string;
            // Retornamos el string directo
            Close(seleccionado);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Close(null);
        }
    }
}
