/*
 * Maps view-model types to page types and performs navigation on the main thread. Register fills a
 * dictionary keyed by view-model type. Navigate looks up the entry, creates the page, resolves its
 * view model from a fresh Autofac lifetime scope, sets any parameter, binds it and pushes the
 * page, clearing the rest of the stack when registered to. Registration must come first, because
 * unregistered view models are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Contracts;
using Autofac;
using MelriZo.Services.Interfaces;
using BelbeLor.Core;
using BelbeLor.Core.UI.Services;
using Xamarin.Forms;

namespace MelriZo.Services
{
    public class NavigationService : NavigationServiceCore, INavigationService
    {
        /// <summary>
        /// Holds the scope of the page navigated to most recently; each successful lookup disposes
        /// it and replaces it, so at most one page scope stays alive.
        /// </summary>
        private ILifetimeScope currentIocScope;

        private readonly Dictionary<Type, NavigationRegistration> pagesDictionary;

        public Command BackCommand { get; }
        public Command HomeCommand { get; }

        public NavigationService(IPopupNavigation popupNavigation)
            : base(popupNavigation)
        {
            pagesDictionary = new Dictionary<Type, NavigationRegistration>();

            BackCommand = new Command(Back);

            // The home page clears earlier pages only if MainPageViewModel was registered with
            // clearStack.
            HomeCommand = new Command(() => Navigate<UI.Main.MainPageViewModel>(true));
        }

        public void Navigate<TModel>(bool animate = true) where TModel : IPageViewModel
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => NavigateToRegisteredPage<TModel, object>(null, animate));
        }

        public void Navigate<TModel, TParam>(TParam param, bool animate = true)
            where TModel : IPageViewModel<TParam>
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => NavigateToRegisteredPage<TModel, TParam>(param, animate));
        }

        /// <summary>
        /// Does nothing when TModel was never registered.
        /// </summary>
        private void NavigateToRegisteredPage<TModel, TParam>(TParam param, bool animate)
            where TModel : IPageViewModel
        {
            if (pagesDictionary.TryGetValue(typeof(TModel), out var reg))
            {
                // ensure we clean up from any previous uses of the IOC scope
                currentIocScope?.Dispose();

                // create an IOC Scope for our Page
                currentIocScope = AppIocSetup.Container.BeginLifetimeScope();

                // The registered page type needs a public parameterless constructor, or Activator
                // throws.
                var page = Activator.CreateInstance(reg.PageType) as Page;

                // resolve an instance of this type
                var model = currentIocScope.Resolve<TModel>();

                // check if parameterised page
                if (model is IPageViewModel<TParam> modelWithParameter)
                {
                    // set parameter
                    modelWithParameter.Parameter = param;
                }

                if (page != null)
                {
                    page.BindingContext = model;

                    // add this Page to our current navigation stack, or to a new NavPage
                    if (!(Application.Current.MainPage is NavigationPage))
                    {
                        // create new NavigationPage and push our page
                        Application.Current.MainPage = new NavigationPage(page) { BackgroundColor = Color.Transparent };
                    }
                    else
                    {
                        // push our page onto current navigation stack
                        Application.Current.MainPage
                            .Navigation
                            .PushAsync(page, animate);
                    }

                    // check if we have to empty our existing navigation stack.
                    if (reg.ClearStack)
                    {
                        // The stack is copied first because removing pages from the live stack
                        // while enumerating it would modify it; every page except the new one is
                        // removed.
                        foreach (var existingPage in Application.Current.MainPage.Navigation.NavigationStack.ToList())
                        {
                            if (existingPage != page)
                            {
                                Application.Current.MainPage.Navigation.RemovePage(existingPage);
                            }
                        }
                    }
                }
            }
        }

        public void Register<TModel, TPage>(bool clearStack = false)
            where TModel : IPageViewModel
            where TPage : Page
        {
            // Dictionary.Add throws if the same view-model type is registered twice.
            pagesDictionary.Add(typeof(TModel), new NavigationRegistration(typeof(TPage), clearStack));
        }

        public void Register<TModel, TParam, TPage>(bool clearStack = false)
            where TModel : IPageViewModel<TParam>
            where TPage : Page
        {
            pagesDictionary.Add(typeof(TModel), new NavigationRegistration(typeof(TPage), clearStack, typeof(TParam)));
        }

        public void Back()
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PopAsync());
        }

        private class NavigationRegistration
        {
            public Type PageType { get; }

            private Type ParamType { get; }

            public bool ClearStack { get; }

            public NavigationRegistration(Type pageType, bool clearStack, Type paramType = null)
            {
                PageType = pageType;
                ParamType = paramType;
                ClearStack = clearStack;
            }
        }
    }
}
