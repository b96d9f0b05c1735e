/*
 * Reusable MAUI header view that exposes bindable properties for title text, action text, an
 * action command and two visibility flags, so pages can set or bind them in markup. The
 * constructor loads the view's markup, and the back-button click handler re-raises the click
 * through the public BackButtonClicked event.
 */
using Microsoft.Maui.Controls;

namespace FieldSeeker.Controls;

public partial class CustomAppBar : ContentView
{
	/// <summary>
	/// Raised by OnBackButtonClicked with this control as sender, not the original sender.
	/// </summary>
	public event EventHandler? BackButtonClicked;

	/// <summary>
	/// Default value is null until a page sets or binds the title.
	/// </summary>
	public static readonly BindableProperty TitleLableContentProperty =
		BindableProperty.Create(nameof(TitleLableContent), typeof(string), typeof(CustomAppBar), default(string));

	public string TitleLableContent
	{
		get => (string)GetValue(TitleLableContentProperty);
		set => SetValue(TitleLableContentProperty, value);
	}

	public static readonly BindableProperty ActionLableContentProperty =
		BindableProperty.Create(nameof(ActionLableContent), typeof(string), typeof(CustomAppBar), default(string));

	public string ActionLableContent
	{
		get => (string)GetValue(ActionLableContentProperty);
		set => SetValue(ActionLableContentProperty, value);
	}

	/// <summary>
	/// default(string) evaluates to null, so ActionCommand stays null until assigned.
	/// </summary>
	public static readonly BindableProperty ActionCommandProperty =
		BindableProperty.Create(nameof(ActionCommand), typeof(Command), typeof(CustomAppBar), default(string));

	public Command ActionCommand
	{
		get => (Command)GetValue(ActionCommandProperty);
		set => SetValue(ActionCommandProperty, value);
	}

	/// <summary>
	/// Both visibility properties default to false.
	/// </summary>
	public static readonly BindableProperty IsIconVisibleProperty =
		BindableProperty.Create(nameof(IsIconVisible), typeof(bool), typeof(CustomAppBar), false);

	public bool IsIconVisible
	{
		get => (bool)GetValue(IsIconVisibleProperty);
		set => SetValue(IsIconVisibleProperty, value);
	}

	public static readonly BindableProperty IsActionButtonVisibleProperty =
		BindableProperty.Create(nameof(IsActionButtonVisible), typeof(bool), typeof(CustomAppBar), false);

	public bool IsActionButtonVisible
	{
		get => (bool)GetValue(IsActionButtonVisibleProperty);
		set => SetValue(IsActionButtonVisibleProperty, value);
	}

	public CustomAppBar()
	{
		// Builds the view from its markup, so it must run before anything uses the named elements.
		InitializeComponent();
	}

	private void OnBackButtonClicked(object? sender, EventArgs e)
	{
		// Null-conditional invoke ignores clicks that have no subscribers and passes the original
		// EventArgs through.
		BackButtonClicked?.Invoke(this, e);
	}
}
