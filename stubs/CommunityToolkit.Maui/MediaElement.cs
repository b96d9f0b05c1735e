// Stand-in for CommunityToolkit.Maui: a MediaElement that holds its source and play state; nothing is played.
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Views
{
    public class MediaSource
    {
        public string Path { get; private set; }

        public static MediaSource FromResource(string path)
        {
            return new MediaSource { Path = path };
        }
    }

    public class MediaElement : View
    {
        public MediaSource Source { get; set; }

        public bool ShouldAutoPlay { get; set; }

        public MediaElementState CurrentState { get; private set; } = MediaElementState.None;

        public void Play()
        {
            // Only records the state; unlike the toolkit, nothing is played.
            CurrentState = MediaElementState.Playing;
        }

        public void Stop()
        {
            CurrentState = MediaElementState.Stopped;
        }
    }
}
