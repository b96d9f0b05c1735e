/*
 * A behavior for an Entry that lets it hold only decimal-number text. Its MaxLength defaults to 0.
 * Attaching subscribes to TextChanged and detaching unsubscribes. On each change that breaks a
 * rule, the handler removes the last character; exceptions, such as those from null text, are
 * caught and ignored.
 */
using Microsoft.Maui.Controls;
namespace FieldSeeker.ValidationBehavior
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MaxLengthProperty =
           BindableProperty.Create("MaxLength", typeof(int), typeof(NumberValidationBehavior), 0);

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
                double inVal;
                string checkText = ((Entry)sender).Text;
                // double.TryParse reads the text with the current culture's number format.
                if (!double.TryParse(args.NewTextValue, out inVal) && checkText.Length > 0)
                {
                    // A lone "." is kept so that a value can begin with the decimal point, while
                    // "1.2x" is cut to "1.2".
                    if (!(checkText == "." && checkText.Length == 1))
                    {
                        ((Entry)sender).Text = checkText.Remove(checkText.Length - 1);
                    }
                }
                else if (checkText != null)
                {
                    // Only text that parses is length-checked. With MaxLength 3, "1234" becomes
                    // "123".
                    if (checkText.Length > MaxLength)
                    {
                        ((Entry)sender).Text = checkText.Remove(checkText.Length - 1);
                    }
                    // A zero value exactly one character over MaxLength is trimmed here too. With
                    // MaxLength 3, "0.00" has length 4, and both checks set the text to "0.0".
                    if (inVal == 0 && (checkText.Length - 1) == MaxLength)
                    {
                        ((Entry)sender).Text = checkText.Remove(checkText.Length - 1);
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
