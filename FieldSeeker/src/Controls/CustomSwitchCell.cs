namespace FieldSeeker.Controls
{
    /// <summary>
    /// A form row with a title and an on/off switch; ClassId is the field name.
    /// </summary>
    public class CustomSwitchCell : Grid
    {
        private readonly Label titleLabel = new Label { VerticalOptions = LayoutOptions.Center };

        public Switch Switch { get; } = new Switch { HorizontalOptions = LayoutOptions.End };

        public string Title
        {
            get => titleLabel.Text;
            set => titleLabel.Text = value;
        }

        public CustomSwitchCell()
        {
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            this.Add(titleLabel, 0);
            this.Add(Switch, 1);
        }
    }
}
