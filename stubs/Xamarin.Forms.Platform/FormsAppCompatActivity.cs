// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that holds the
// app and shows its pages, giving them Appearing and Disappearing as Android's renderer does, and
// takes the back key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity
    {
        readonly HashSet<NavigationPage> watched = new HashSet<NavigationPage>();
        Page shownTop;
        Page shownLeaf;

        public Application Application { get; private set; }

        // True once the activity has finished: the app is closed.
        public bool IsFinishing { get; private set; }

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

        // Android calls this when the back key is pressed. As Forms' platform does, the page shown
        // is sent the press first (a NavigationPage pops its current page); if nothing took it, an
        // open modal page is popped; else the activity finishes, as Android closes the app.
        public void OnBackPressed()
        {
            // A modal page pops itself through the thread's synchronization context, which
            // Android's UI thread always has.
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext.Current ?? new SynchronizationContext());
            if (Top()?.SendBackButtonPressed() == true)
            {
                return;
            }
            if (Application?.NavigationProxy.ModalStack.Count > 0)
            {
                Application.NavigationProxy.PopModalAsync();
                return;
            }
            IsFinishing = true;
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
