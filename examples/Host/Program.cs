// Starts the app as the phone would and prints what its root page shows.
using FieldSeekerHost;

var window = PhoneHost.CreateWindow();
var root = window.Page is NavigationPage navigation ? navigation.CurrentPage : window.Page;
Console.WriteLine($"Root page: {root.GetType().FullName}");
foreach (var label in root.GetVisualTreeDescendants().OfType<Label>().Where(l => !string.IsNullOrWhiteSpace(l.Text)))
{
    Console.WriteLine($"  {label.Text}");
}
foreach (var button in root.GetVisualTreeDescendants().OfType<Button>().Where(b => b.IsVisible && !string.IsNullOrWhiteSpace(b.Text)))
{
    Console.WriteLine($"  [{button.Text}]");
}
