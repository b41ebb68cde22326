// Stand-in for CommunityToolkit.Maui (Behaviors.StatusBarBehavior, Behaviors.IconTintColorBehavior,
// Core.StatusBarStyle). They only hold their values: there is no status bar and no native image to tint.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle
    {
        Default,
        DarkContent
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class StatusBarBehavior : Behavior<Page>
    {
        public Color StatusBarColor { get; set; }

        public StatusBarStyle StatusBarStyle { get; set; }
    }

    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
