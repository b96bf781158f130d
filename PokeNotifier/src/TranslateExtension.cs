/*
 * XAML markup extension that turns the resource key in Text into a localized string from the
 * AppResources resource set in this assembly. On iOS and Android the culture comes from the
 * platform ILocalize service. On other platforms ci stays null, and ResourceManager then uses the
 * current UI culture.
 */
using System;
using System.Globalization;
using System.Reflection;
using PokeNotifier.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PokeNotifier
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "PokeNotifier.AppResources.AppResources";

        public TranslateExtension()
        {
            if (Device.OS == TargetPlatform.iOS || Device.OS == TargetPlatform.Android)
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();


        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            // A new ResourceManager is created on every call rather than being kept between calls.
            var resmgr = new global::System.Resources.ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            // If no resource has this key, the key itself is shown instead.
            var translation = resmgr.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which gets displayed to the user
            }
            return translation;
        }
    }
}
