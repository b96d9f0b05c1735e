// Stand-in for CommunityToolkit.Maui: the small types, options and extensions the app names.
using System.Collections.ObjectModel;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Core
{
    public enum ExpandDirection
    {
        Down,
        Up
    }

    public enum StatusBarStyle
    {
        Default,
        LightContent,
        DarkContent
    }

    public class ExpandedChangedEventArgs : EventArgs
    {
        public ExpandedChangedEventArgs(bool isExpanded)
        {
            IsExpanded = isExpanded;
        }

        public bool IsExpanded { get; }
    }

    public class PopupOptions
    {
        public static PopupOptions Empty { get; } = new PopupOptions();
    }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum MediaElementState
    {
        None,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Failed
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    using CommunityToolkit.Maui.Core;

    public class StatusBarBehavior : Behavior<Page>
    {
        /// <summary>
        /// Setting these has no effect here, whereas the toolkit's StatusBarBehavior applies the
        /// color and style to the device status bar.
        /// </summary>
        public Color StatusBarColor { get; set; }

        public StatusBarStyle StatusBarStyle { get; set; }
    }
}
