/*
 * Runs a drawer page whose view model receives a command that toggles the drawer, gives the detail
 * page a shadow elevation of 16 when it appears, and calls the running App's OnInitialized on
 * first appearance.
 */
using System;
using BelbeLor.Core.UI.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.UI;
using MelriZo.UX;

namespace MelriZo.UI.Main
{
	public partial class MainPage : MasterDetailPage
	{
		private bool appeared;

		public MainPage()
		{
			this.InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (this.BindingContext is MainPageViewModel model)
			{
				model.OpenDrawerCommand = new Command(OnOpenDrawer);
			}
		}

		private void OnOpenDrawer()
		{
			this.IsPresented = !this.IsPresented;
		}

		private void OnDetailAppearing(object sender, EventArgs e)
		{
			Shadow.SetElevation(this.detailPage, 16);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// OnAppearing can fire again when the page reappears, so this flag limits the App
			// callback to a single call.
			if (!this.appeared)
			{
				this.appeared = true;
				if (Application.Current is App app)
				{
					app.OnInitialized();
				}
			}
		}
	}
}
