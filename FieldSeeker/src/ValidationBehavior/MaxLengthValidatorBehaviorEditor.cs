/*
 * Truncates an Editor's text to MaxLength characters on every text change, subscribing in
 * OnAttachedTo and unsubscribing in OnDetachingFrom.
 */
using Microsoft.Maui.Controls;
namespace FieldSeeker.ValidationBehavior
{
    class MaxLengthValidatorBehaviorEditor : Behavior<Editor>
    {
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create("MaxLength", typeof(int), typeof(MaxLengthValidatorBehaviorEditor), 0);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        protected override void OnAttachedTo(Editor bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Because of >=, text of exactly MaxLength is reassigned unchanged. With MaxLength 3,
            // "hello" becomes "hel", and with the default of 0 any non-null text is emptied.
            if (e.NewTextValue != null && e.NewTextValue.Length >= MaxLength)
            {
                ((Editor)sender).Text = e.NewTextValue.Substring(0, this.MaxLength);
            }
        }
        protected override void OnDetachingFrom(Editor bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }

    }
}
