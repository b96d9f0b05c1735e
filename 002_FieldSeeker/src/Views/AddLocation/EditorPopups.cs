using FieldSeeker.Helpers;

namespace FieldSeeker.Views.AddLocation
{
    /// <summary>
    /// Popup showing the editor sheet placed on the shared page; Cancel closes it without a saved feature.
    /// </summary>
    public class EditorPartPopup : CommunityToolkit.Maui.Views.Popup
    {
        protected EditorPartPopup(CurrentPage page)
        {
            View sheet = page.Content;
            page.Content = null;
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (s, e) => Close(null);
            var layout = new VerticalStackLayout { Spacing = 10, Padding = 10 };
            if (sheet != null)
            {
                layout.Children.Add(sheet);
            }
            layout.Children.Add(cancel);
            Content = layout;
        }
    }

    public class single_part_popup : EditorPartPopup
    {
        public single_part_popup(CurrentPage page) : base(page)
        {
        }
    }

    public class two_part_popup : EditorPartPopup
    {
        public two_part_popup(CurrentPage page) : base(page)
        {
        }
    }

    public class tree_part_popup : EditorPartPopup
    {
        public tree_part_popup(CurrentPage page) : base(page)
        {
        }
    }
}
