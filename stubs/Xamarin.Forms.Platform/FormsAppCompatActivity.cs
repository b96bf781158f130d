// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that holds the
// app and shows its pages, giving them Appearing and Disappearing as Android's renderer does.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity
    {
        readonly HashSet<NavigationPage> watched = new HashSet<NavigationPage>();
        Page shownTop;
        Page shownLeaf;

        public Application Application { get; private set; }

        // The top modal page if any, else MainPage; of a NavigationPage, its current page.
        public Page VisiblePage => Leaf(Top());

        protected void LoadApplication(Application application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.ModalPushed += (s, e) => Show();
            application.ModalPopped += (s, e) => Show();
            application.PropertyChanged += OnAppPropertyChanged;
            application.SendStart();
            Show();
        }

        void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Show();
            }
        }

        Page Top()
        {
            IReadOnlyList<Page> modals = Application?.NavigationProxy.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : Application?.MainPage;
        }

        static Page Leaf(Page page) => (page as NavigationPage)?.CurrentPage ?? page;

        // Brings the screen up to date: what is no longer shown disappears, what now is appears.
        void Show()
        {
            lock (watched)
            {
                Page top = Top();
                Page leaf = Leaf(top);
                if (top != shownTop)
                {
                    shownTop?.SendDisappearing();
                }
                else if (leaf != shownLeaf)
                {
                    shownLeaf?.SendDisappearing();
                }
                if (top is NavigationPage nav && watched.Add(nav))
                {
                    nav.Pushed += (s, e) => Show();
                    nav.Popped += (s, e) => Show();
                    nav.PoppedToRoot += (s, e) => Show();
                }
                shownTop = top;
                shownLeaf = leaf;
                if (top != null)
                {
                    // The renderer takes the pages on: alerts they asked for can now be shown.
                    ((IVisualElementController)top).IsPlatformEnabled = true;
                    ((IVisualElementController)leaf).IsPlatformEnabled = true;
                    // A page already shown is not sent Appearing again; a NavigationPage passes
                    // it on to its current page.
                    top.SendAppearing();
                    leaf.SendAppearing();
                }
            }
        }
    }
}
