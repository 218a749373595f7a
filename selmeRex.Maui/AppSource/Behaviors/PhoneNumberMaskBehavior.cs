/*
 * Formats a "+7" phone number as it is typed into an Entry, giving text such as "+7 (999)
 * 123-4567". Focusing an empty entry seeds "+7" and opens the keyboard. When the text grows to
 * length 2, 7 or 12, " (", ") " or "-" is appended. When it shrinks to length 12 or 8, the
 * neighbouring character is removed as well. Every Text assignment raises TextChanged again, so
 * the handler also runs on its own edits.
 */
using CommunityToolkit.Maui.Core.Platform;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Maui.Controls;

namespace selmeRex.Maui.AppSource.Behaviors
{
    public class PhoneNumberMaskBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            entry.Focused += OnEntryTextFocused;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            entry.Focused -= OnEntryTextFocused;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextFocused(object? sender, FocusEventArgs args)
        {
            if (string.IsNullOrWhiteSpace(((Entry)sender).Text))
            {
                ((Entry)sender).Text = $"{((Entry)sender).Text}+7";
                ((Entry)sender).ShowKeyboardAsync(CancellationToken.None);
            }
        }
        void OnEntryTextChanged(object? sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            // Keeps the caret after any separator just appended.
            entry.CursorPosition = entry.Text.Length;
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Backspace example: "+7 (999) " (9) becomes "+7 (999)" (8), two more characters
                // are cut to give "+7 (99", and shrinking to "+7 " (3) clears the field and closes
                // the keyboard.
                if (args.OldTextValue != null && args.NewTextValue.Length < args.OldTextValue!.Length)
                {
                    if (args.NewTextValue.Length == 12)
                    {
                        entry.Text = entry.Text.Remove(entry.Text.Length - 1);
                    }
                    if (args.NewTextValue.Length == 8)
                    {
                        entry.Text = entry.Text.Remove(entry.Text.Length - 2, 2);
                    }
                    if (args.NewTextValue.Length == 3)
                    {
                        entry.Text = "";
                        entry.Unfocus();
                        entry.HideKeyboardAsync(CancellationToken.None);
                    }
                    return;
                }

                string text = args.NewTextValue;

                // Separators are added only when the length lands exactly on 2, 7 or 12, so a
                // paste that jumps past those lengths gets none.
                if (text.Length == 2)
                {
                    entry.Text += " (";
                    return;
                }
                if(text.Length == 7)
                {
                    entry.Text += ") ";
                    return;
                }
                if (text.Length == 12)
                {
                    entry.Text += "-";
                    return;
                }
                entry.Text = args.NewTextValue;
            }
        }
    }
}
