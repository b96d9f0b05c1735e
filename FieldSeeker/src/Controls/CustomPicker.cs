/*
 * Makes a drop-down style picker: focusing its Entry child toggles a list container open or
 * closed, and picking an item in its CollectionView child closes the list, shows the item as a
 * Label and updates Text. The isClicked flag is shared by the focus and unfocus handlers and
 * records whether the list is open. SelectionChanged is raised with the CollectionView's own
 * arguments before the control updates itself. When SelectedItem changes, Text is kept in step
 * with it.
 */
using System.Net.Http.Json;
using System.Text.Json;
using FieldSeekerMAUI.Models;
using System;
using FieldSeeker.Converter;
using FieldSeeker;

namespace FieldSeeker.Controls;

public partial class CustomPicker 
{
    private bool isUsed = false;
    public delegate void Selection_ChangedEventHandler(object sender, EventArgs e);
	public event EventHandler<object?> SelectionChanged;
    public CustomPicker()
	{
        // The control is its own binding context, so bindings in its markup resolve against its
        // own properties.
        this.BindingContext = this;
        InitializeComponent();
        // Starting false means the first focus opens the list.
        isClicked = false;
    }
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // A null item or a negative index clears Text to an empty string, so Text only mirrors a
        // real selection.
        if (propertyName == nameof(SelectedItem))
        {
            // Check if SelectedItem is an object (non-null) and SelectedIndex is valid
            if (this.SelectedItem != null && this.SelectedIndex >= 0)
            {
                this.Text = this.SelectedItem.ToString();
                // Use the Text property
            }
            else
            {
                // Handle invalid cases (empty item, invalid index, or unset value)
                this.Text = ""; // Set empty text
            }
        }
    }
    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);

        // Handlers are attached as children arrive: a CollectionView child drives selection and
        // loses its gesture recognizers, while an Entry child drives opening and closing.
        if (child is CollectionView eLabelView)
        {
            eLabelView.SelectionChanged += ELabelView_SelectionChanged;
            eLabelView.GestureRecognizers.Clear();
        }
        else if (child is Entry eEntry)
        {
            eEntry.Focused += EEntry_Focused;
            eEntry.Unfocused += EEntry_Unfocused;
            eEntry.HandlerChanged += EEntry_HandlerChanged;
        }
    }

    /// <summary>
    /// Gives the entry focus as soon as its platform handler is attached.
    /// </summary>
    private void EEntry_HandlerChanged(object? sender, EventArgs e)
    {
        if(sender is Entry entry)
        {
            entry.Focus();
        }
    }

    /// <summary>
    /// After a focus has opened the list (isClicked true), losing focus closes it and resets the
    /// flag; otherwise it only sets the flag.
    /// </summary>
    private void EEntry_Unfocused(object? sender, FocusEventArgs e)
    {
        if (this.isClicked == true)
        {
            this.evMainContainer.IsVisible = false;
            this.isClicked = false;
        }
        else
        {
            this.isClicked = true;
        }
    }

    /// <summary>
    /// While enabled, each focus flips the list: closed and false opens it and sets true, true
    /// closes it and sets false; when disabled nothing changes.
    /// </summary>
    private void EEntry_Focused(object? sender, FocusEventArgs e)
    {
        if(isEnabled == true)
        {
            if(isClicked == false)
            {
                this.evMainContainer.IsVisible = true;
                this.isClicked = true;
            }
            else
            {
                this.evMainContainer.IsVisible = false;
                this.isClicked = false;
            }
        }
    }

    private void ELabelView_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {

        SelectionChanged?.Invoke(sender, e);
        if (SelectedItem != null)
        {
            Label selectedLabel = null;
            bool labelExists = false;
            // Reuses an existing label whose text matches the selected item, leaving
            // evSelectedItems untouched.
            foreach (Label selectedValue in evSelectedItems) {
                if (selectedValue.Text == SelectedItem.ToString() && selectedValue != null) {
                    selectedLabel = selectedValue;
                    labelExists = true;
                    break;
                } else {
                    continue;
                }
            }
            // Otherwise evSelectedItems is cleared first, so it holds one label, sized from
            // EntryFontSize truncated to an int (14.7 gives 14).
            if(!labelExists)
            {
                evSelectedItems.Clear();
                selectedLabel = new Label();
                selectedLabel.Text = SelectedItem.ToString();
                selectedLabel.FontSize = (int)EntryFontSize;
                evSelectedItems.Add(selectedLabel);
            }
            this.evMainContainer.IsVisible = false;
            OnPropertyChanged(nameof(Text));
            OnPropertyChanged(nameof(Label));
            // This notification passes through the override above, which sets Text from
            // SelectedItem when SelectedIndex is 0 or more.
            OnPropertyChanged(nameof(SelectedItem));
            OnPropertyChanged(nameof(SelectedIndex));
            OnPropertyChanged(nameof(isUsed));
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Placeholder));
            // The label is either the reused or the new one here, so Text takes its text and the
            // list stays closed.
            if (selectedLabel != null)
            {
                this.Text = selectedLabel.Text;
                this.evMainContainer.IsVisible = false;
            }
            else
            {
                this.evMainContainer.IsVisible = true;
            }
        }
        else
        {
            // A null selection reopens the list and clears the shown label and Text.
            this.evMainContainer.IsVisible = true;
            this.evSelectedItems.Clear();
            this.Text = null;
        }
    }
}
