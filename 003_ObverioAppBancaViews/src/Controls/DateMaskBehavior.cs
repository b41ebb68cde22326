/*
 * Formats an Entry's text against a mask while typing: attaching subscribes to TextChanged,
 * detaching unsubscribes, and each change inserts mask literals (characters other than 'X') before
 * the newly typed character, then moves the cursor to the end.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Obverio.App.Banca.Views.Controls
{
    public class DateMaskBehavior : Behavior<Entry>
    {
        private string _mask = "";
        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
            }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            if (string.IsNullOrEmpty(entry?.Text))
            {
                return;
            }

            string formattedText = entry?.Text ?? string.Empty;
            
            // Once the text reaches the mask's length, MaxLength is set to that length so nothing
            // more fits.
            if(!string.IsNullOrWhiteSpace(Mask) && formattedText.Length == _mask.Length)
            {
                entry.MaxLength = _mask.Length ;
            }
            
            // Literals are added only when the text grows, so deleting does not reinsert them.
            if (e.OldTextValue == null || e.OldTextValue.Length <= (e.NewTextValue?.Length ?? 0))
            {
                // With mask "XX/XX" and text "123", Mask[2] is '/', giving "12/3"; then Mask[3] is
                // 'X' and the loop ends.
                for (var i = Mask.Length; i >= formattedText.Length; i--)
                {
                    if (Mask[formattedText.Length - 1] != 'X')
                    {
                        formattedText = formattedText.Insert(formattedText.Length - 1, Mask[formattedText.Length - 1].ToString());
                    }
                }
            }
            entry.Text = formattedText;
            // Places the cursor after any inserted literals.
            entry.CursorPosition = entry?.Text?.Length ?? 0;
        }
    }
}
