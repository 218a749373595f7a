/*
 * Limits an Entry's text length and colours the text red while it is shorter than MinLength, then
 * restores the app resource colour stored under "Black" once it is long enough. Subscribing in
 * OnAttachedTo and unsubscribing in OnDetachingFrom ties the handler to the attached entry.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace selmeRex.Maui.AppSource.Behaviors
{
    public class PhoneNumberLengthBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }
        public int MinLength { get; set; } = 17;

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            base.OnDetachingFrom(entry);
            entry.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object? sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            // Only one character is dropped per pass, but assigning Text raises TextChanged again,
            // so the handler re-enters until the length is at most MaxLength.
            if (entry.Text.Length > MaxLength)
            {
                string txt = entry.Text;
                txt = txt.Remove(txt.Length - 1);
                entry.Text = txt;
            }
            if (MinLength > 0)
            {
                if (entry.Text.Length < MinLength)
                {
                    entry.TextColor = Colors.Red;
                }
                else
                {
                    Application.Current.Resources.TryGetValue("Black", out object? mColor);
                    entry.TextColor = (Color)mColor;
                }
            }
        }
    }
}
