/*
 * A behavior for an Entry that lets it hold only whole-number text up to MaxLength characters,
 * which defaults to 20. Attaching subscribes to TextChanged and detaching unsubscribes. On each
 * change that breaks a rule, the handler cuts the last character from the Entry's text.
 */
using Microsoft.Maui.Controls;

namespace FieldSeeker.ValidationBehavior
{
    class NumberValidationBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MaxLengthProperty =
           BindableProperty.Create("MaxLength", typeof(int), typeof(NumberValidationBehavior), 20);

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            try
            {
                long inVal;
                // If Text is null, the Length check below throws, and the empty catch ignores the
                // exception.
                string checkText=((Entry)sender).Text;
                // The new text must parse as a long, so "12a" is cut back to "12". The length
                // check runs only when parsing succeeds.
                if (!long.TryParse(args.NewTextValue, out inVal) && checkText.Length > 0)
                {
                    ((Entry)sender).Text = checkText.Remove(checkText.Length - 1);
                }
                else if (checkText.Length > MaxLength)
                {
                    ((Entry)sender).Text = checkText.Remove(checkText.Length - 1);
                }
                // A failed TryParse also leaves inVal at 0, so this check can run after the branch
                // above. For example, "00" parses to 0 with length 2 and is cut to "0".
                if (inVal == 0 && checkText.Length > 1)
                {
                    ((Entry)sender).Text = checkText.Remove(checkText.Length - 1);
                }
            }
            catch (Exception)
            { }
        }
    }
}
