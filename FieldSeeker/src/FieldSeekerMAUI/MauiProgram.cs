using Esri.ArcGISRuntime.Maui;

namespace FieldSeekerMAUI
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseArcGISRuntime()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("Poppins-Regular.ttf", "PoppinsRegular");
                    fonts.AddFont("Poppins-Medium.ttf", "PoppinsMedium");
                    fonts.AddFont("Poppins-SemiBold.ttf", "PoppinsSemiBold");
                })
#if ANDROID
                .ConfigureMauiHandlers(handlers => handlers.AddHandler(typeof(Switch), typeof(FieldSeeker.Platforms.Android.CustomSwitchHandler)))
#endif
                ;
            return builder.Build();
        }
    }
}
