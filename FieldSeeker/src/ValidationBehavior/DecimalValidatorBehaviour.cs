/*
 * Keeps an Entry's text a parseable number no longer than MaxLength by trimming the last character
 * whenever a change breaks either rule. OnAttachedTo and OnDetachingFrom add and remove the
 * TextChanged handler. The handler's own writes to Text raise TextChanged again, so one keystroke
 * can be trimmed more than once.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;

namespace FieldSeeker.ValidationBehavior
{

    internal class DecimalValidatorBehaviour : Behavior<Entry>
    {
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create("MaxLength", typeof(int), typeof(NumberValidationBehavior), 0);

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

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            try
            {
                double parsedValue;
                var textValue = (sender as Entry).Text;

                // Unparseable, non-empty text loses its last character, e.g. "12a" becomes "12". A
                // lone "." is kept so that a decimal such as ".5" can be started.
                if ((!double.TryParse(args.NewTextValue, out parsedValue)) && textValue.Length > 0)
                {
                    if (!(textValue == "." && textValue.Length == 1))
                    {
                        (sender as Entry).Text = textValue.Remove(textValue.Length - 1);
                    }
                }
                else
                {
                    if (textValue != null)
                    {
                        // Parseable text over the limit is trimmed by one, e.g. MaxLength 5 turns
                        // "123456" into "12345". With the default MaxLength of 0, any parseable
                        // text is trimmed again on each re-raised change until it is empty.
                        if (textValue.Length > MaxLength)
                        {
                            (sender as Entry).Text = textValue.Remove(textValue.Length - 1);
                        }
                        if (parsedValue == 0 && (textValue.Length - 1) == MaxLength)
                        {
                            (sender as Entry).Text = textValue.Remove(textValue.Length - 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(" Exception occurred  in  OnEntryTextChanged " + ex.Message);
            }
        }
    }
}
