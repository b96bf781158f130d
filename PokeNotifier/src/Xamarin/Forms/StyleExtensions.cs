using Xamarin.Forms;

namespace Xamarin.Forms
{
   public static class StyleExtensions
  {
     // Creates a new Style based on the given one
     public static Style Clone (this Style _style)
     {
        Style style = new Style(_style.TargetType) {
           BasedOn = _style
        };
        return style;
     }

     // A generic helper allowing you to set any prop on a Style
     // (rather than requiring a separate method for each prop)
     public static Style Set <T> (this Style _style, BindableProperty property, T value)
     {
        _style.Setters.Add (new Setter() { Property = property, Value = value });
        return _style;
     }
  }
}
