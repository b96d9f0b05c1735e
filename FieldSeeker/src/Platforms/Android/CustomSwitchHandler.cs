#if ANDROID
using AndroidX.AppCompat.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;

namespace FieldSeeker.Platforms.Android
{
    /// <summary>
    /// Backs a MAUI Switch with SwitchCompat. The track is tinted red when checked and gray when
    /// unchecked, and the thumb follows the light or dark theme.
    /// </summary>
    public class CustomSwitchHandler : ViewHandler<Switch, SwitchCompat>
    {
        /// <summary>
        /// Built from the base ViewMapper, adding only the IsToggled mapping to the native checked state.
        /// </summary>
        public static IPropertyMapper<Switch, CustomSwitchHandler> SwitchMapper =
            new PropertyMapper<Switch, CustomSwitchHandler>(ViewHandler.ViewMapper)
            {
                [nameof(Switch.IsToggled)] = (view, handler) => handler.PlatformView.Checked = view.IsToggled
            };

        public static CommandMapper<Switch, CustomSwitchHandler> CommandMapper =
            new(ViewHandler.ViewCommandMapper);

        public CustomSwitchHandler() : base(SwitchMapper, CommandMapper)
        {
        }

        protected override SwitchCompat CreatePlatformView()
        {
            return new SwitchCompat(MauiContext?.Context);
        }

        protected override void ConnectHandler(SwitchCompat platformView)
        {
            base.ConnectHandler(platformView);
            platformView.CheckedChange += OnCheckedChange;
            // Colours are applied once on connect so the initial state is tinted before any toggle
            // happens.
            UpdateColors(platformView, platformView.Checked);
        }

        protected override void DisconnectHandler(SwitchCompat platformView)
        {
            // The event is removed before the base disconnect so the platform view stops calling
            // into this handler.
            platformView.CheckedChange -= OnCheckedChange;
            base.DisconnectHandler(platformView);
        }

        private void OnCheckedChange(object? sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            if (VirtualView != null)
                VirtualView.IsToggled = e.IsChecked;
            if (sender is SwitchCompat switchCompat)
            {
                UpdateColors(switchCompat, e.IsChecked);
            }
        }

        private void UpdateColors(SwitchCompat switchCompat, bool isChecked)
        {
            // Any exception leaves the drawables with their current tint.
            try
            {
                // Masking with NightMask isolates the night-mode bits of UiMode, so the comparison
                // ignores the other UI-mode flags.
                var currentMode = switchCompat.Context.Resources.Configuration.UiMode & global::Android.Content.Res.UiMode.NightMask;
                // The thumb is black in dark mode and white in light mode, the opposite of the
                // background.
                global::Android.Graphics.Color borderColor = currentMode == global::Android.Content.Res.UiMode.NightYes ? global::Android.Graphics.Color.Black : global::Android.Graphics.Color.White;

                // Both branches tint the thumb the same way; only the track colour depends on the
                // checked state.
                if (isChecked)
                {
                    // Red track when checked
                    switchCompat.TrackDrawable?.SetTint(global::Android.Graphics.Color.Red);
                    switchCompat.ThumbDrawable?.SetTint(borderColor);
                    // SrcAtop paints the tint only over the drawable's opaque pixels, which keeps
                    // its shape.
                    switchCompat.TrackDrawable?.SetTintMode(global::Android.Graphics.PorterDuff.Mode.SrcAtop);
                    switchCompat.ThumbDrawable?.SetTintMode(global::Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    // Gray track when unchecked
                    switchCompat.TrackDrawable?.SetTint(global::Android.Graphics.Color.Gray);
                    switchCompat.ThumbDrawable?.SetTint(borderColor);
                    switchCompat.TrackDrawable?.SetTintMode(global::Android.Graphics.PorterDuff.Mode.SrcAtop);
                    switchCompat.ThumbDrawable?.SetTintMode(global::Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
#endif
