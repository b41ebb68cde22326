/*
 * Shows a PIN as up to six single-character entry boxes and keeps them in sync with one Text
 * string. Typing in a box keeps only its last character and moves focus forward; clearing a box
 * moves focus back. Each Pin change rebuilds Text from Pin1..Pin6. A Text set from outside is
 * split back into the Pin properties. Two flags stop these two directions from feeding into each
 * other.
 */
using System.ComponentModel;
using Obverio.App.Banca.Views.Controls;

namespace Obverio.App.Banca.Views.Views.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PinView : ContentView
    {
        #region BindableProperty

        /// <summary>
        /// Default colour is black (0, 0, 0) and the binding is two-way.
        /// </summary>
        public static BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(PinView), Color.FromRgb(0, 0, 0), BindingMode.TwoWay);

        /// <summary>
        /// The property-changed callback and the Pin1 setter both call ChangeText. A code-side set
        /// therefore rebuilds Text twice, and a binding-side set rebuilds it once through the
        /// callback.
        /// </summary>
        public static BindableProperty Pin1Property =
            BindableProperty.Create(nameof(Pin1), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PinView)b).ChangeText());

        public static BindableProperty Pin2Property =
            BindableProperty.Create(nameof(Pin2), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PinView)b).ChangeText());

        public static BindableProperty Pin3Property =
            BindableProperty.Create(nameof(Pin3), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PinView)b).ChangeText());

        public static BindableProperty Pin4Property =
            BindableProperty.Create(nameof(Pin4), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PinView)b).ChangeText());

        public static BindableProperty Pin5Property =
            BindableProperty.Create(nameof(Pin5), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PinView)b).ChangeText());

        public static BindableProperty Pin6Property =
            BindableProperty.Create(nameof(Pin6), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay, propertyChanged: (b, o, n) => ((PinView)b).ChangeText());

        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PinView), "",
                BindingMode.TwoWay);

        public static BindableProperty ReadOnlyProperty =
            BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(PinView), false,
                BindingMode.OneWay);

        /// <summary>
        /// The default of 3 raises no PropertyChanged; the constructor applies it.
        /// </summary>
        public static BindableProperty CharNumberProperty =
            BindableProperty.Create(nameof(CharNumber), typeof(int), typeof(PinView), 3,
                BindingMode.TwoWay);

        public static BindableProperty InputCornerRadiusProperty =
            BindableProperty.Create(nameof(InputCornerRadius), typeof(CornerRadius), typeof(PinView),
                new CornerRadius(5),
                BindingMode.TwoWay);

        #endregion
        /// <summary>
        /// Holds the count of visible boxes, set from CharNumber. CharOnTextChanged compares a
        /// box's ClassId with it to stop advancing focus at the last box.
        /// </summary>
        private int _characterNumber;
        /// <summary>
        /// Box width; it stays 50 unless resizeText narrows the boxes.
        /// </summary>
        private int widthText = 50;
        public PinView()
        {
            InitializeComponent();
            PropertyChanged += OnPropertyChanged;
            // Calls the handler directly so box visibility matches CharNumber before any binding
            // changes it.
            OnPropertyChanged(this, new PropertyChangedEventArgs(nameof(CharNumber)));
            // All six boxes share one TextChanged handler, which tells them apart by ClassId.
            Char1.TextChanged += CharOnTextChanged;
            Char2.TextChanged += CharOnTextChanged;
            Char3.TextChanged += CharOnTextChanged;
            Char4.TextChanged += CharOnTextChanged;
            Char5.TextChanged += CharOnTextChanged;
            Char6.TextChanged += CharOnTextChanged;
            // Char1 gets no Focused handler, and CharOnFocused also skips ClassId "1", so the
            // first box never gets a placeholder space.
            Char2.Focused += CharOnFocused;
            Char3.Focused += CharOnFocused;
            Char4.Focused += CharOnFocused;
            Char5.Focused += CharOnFocused;
            Char6.Focused += CharOnFocused;
            resizeText();
        }

        /// <summary>
        /// Narrows every box to 30 when the main display is at most 800 pixels wide; otherwise the
        /// XAML widths stay.
        /// </summary>
        private void resizeText()
        {
            if (DeviceDisplay.MainDisplayInfo.Width <= 800)
            {
                widthText = 30;
                Char1.WidthRequest = widthText;
                Char2.WidthRequest = widthText;
                Char3.WidthRequest = widthText;
                Char4.WidthRequest = widthText;
                Char5.WidthRequest = widthText;
                Char6.WidthRequest = widthText;
            }
        }

        /// <summary>
        /// Handles this view's own property changes, covering CharNumber visibility and splitting
        /// Text into the boxes.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CharNumber")
            {
                // For a value outside 1–6, such as 8, _characterNumber becomes 8 while box
                // visibility stays as it was.
                _characterNumber = CharNumber switch
                {
                    1 =>
                        SetVisibleAndCont(1),
                    2 => SetVisibleAndCont(2),
                    3 => SetVisibleAndCont(3),
                    4 => SetVisibleAndCont(4),
                    5 => SetVisibleAndCont(5),
                    6 => SetVisibleAndCont(6),
                    _ => CharNumber
                };

                // Shows boxes 1..val and hides the rest; for val 4, Char1–Char4 are visible and
                // Char5–Char6 hidden.
                int SetVisibleAndCont(int val)
                {
                    Char1.IsVisible = val >= 1;
                    Char2.IsVisible = val >= 2;
                    Char3.IsVisible = val >= 3;
                    Char4.IsVisible = val >= 4;
                    Char5.IsVisible = val >= 5;
                    Char6.IsVisible = val == 6;
                    return val;
                }
            }

            if (e.PropertyName == "Text")
            {
                // False only while ChangeText is writing Text, so Text built from the boxes is not
                // split back into them.
                if (!handleTextPropertyChanged)
                    return;

                // While the boxes take the text, their changes do not rebuild it (a partial text
                // would go back to the view model and come back split).
                splitting = true;
                try { SplitText(); } finally { splitting = false; }
            }
        }

        bool splitting;

        private void SplitText()
        {
            {
                // A Text shorter than CharNumber, such as "12" with CharNumber 4, leaves the
                // boxes past its end empty.
                string At(int i) => i < Text.Length ? Text[i].ToString() : string.Empty;
                // A null or empty Text skips the switch and clears all six Pin values. A
                // CharNumber outside 1–6 returns without touching them.
                if (!string.IsNullOrEmpty(Text))
                    switch (CharNumber)
                    {
                        // Only the first CharNumber Pin values are written; for CharNumber 2,
                        // Pin3..Pin6 keep whatever they held.
                        case 1:
                            Pin1 = At(0);
                            return;
                        case 2:
                            Pin1 = At(0);
                            Pin2 = At(1);
                            return;
                        case 3:
                            Pin1 = At(0);
                            Pin2 = At(1);
                            Pin3 = At(2);
                            return;
                        case 4:
                            Pin1 = At(0);
                            Pin2 = At(1);
                            Pin3 = At(2);
                            Pin4 = At(3);
                            return;
                        case 5:
                            Pin1 = At(0);
                            Pin2 = At(1);
                            Pin3 = At(2);
                            Pin4 = At(3);
                            Pin5 = At(4);
                            return;
                        case 6:
                            Pin1 = At(0);
                            Pin2 = At(1);
                            Pin3 = At(2);
                            Pin4 = At(3);
                            Pin5 = At(4);
                            Pin6 = At(5);
                            return;
                        default:
                            return;
                    }
                Pin1 = string.Empty;
                Pin2 = string.Empty;
                Pin3 = string.Empty;
                Pin4 = string.Empty;
                Pin5 = string.Empty;
                Pin6 = string.Empty;
            }
        }

        /// <summary>
        /// For boxes other than the first, an empty box gets a space with the cursor after it. A
        /// backspace then has a character to delete, which produces the empty-text change that
        /// moves focus back.
        /// </summary>
        private void CharOnFocused(object sender, FocusEventArgs e)
        {
            var dd = sender as OutlinedEntry;
            if (dd != null && dd.ClassId != "1")
            {
                if (string.IsNullOrEmpty(dd.Text))
                {
                    dd.Text = " ";
                    dd.CursorPosition = 1;
                }
            }
        }


        /// <summary>
        /// Keeps each box to one non-space character and moves focus forward on input or backward
        /// when the box is emptied.
        /// </summary>
        private void CharOnTextChanged(object sender, EventArgs e)
        {
            var dd = sender as OutlinedEntry;

            if (dd != null)
            {
                var text = dd.Text;

                if (text.Length > 0)
                {
                    // Any text containing "." is replaced with the placeholder space, which the
                    // whitespace check below then leaves alone.
                    if (text.Contains("."))
                    {
                        dd.Text = " ";
                        return;
                    }

                    // Whitespace-only text, such as the placeholder space, neither trims nor moves
                    // focus.
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        // Trims, then keeps the last character. For example, " 7" becomes "7", and
                        // "37" typed over an existing "3" becomes "7".
                        dd.Text = text.Trim();
                        dd.Text = dd.Text.Substring(dd.Text.Length - 1);
                        // Focus does not advance past the last visible box.
                        if (dd.ClassId != _characterNumber.ToString())
                        {
                            // Box "6" has no case, so focus never moves past the sixth box.
                            switch (dd.ClassId)
                            {
                            case "1":
                                Char2.Focus();
                                break;
                            case "2":
                                Char3.Focus();
                                break;
                            case "3":
                                Char4.Focus();
                                break;
                            case "4":
                                Char5.Focus();
                                break;
                            case "5":
                                Char6.Focus();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // An empty first box stays focused. Any other box sends focus to the previous
                    // box with the cursor after its character.
                    if (dd.ClassId != "1")
                        switch (dd.ClassId)
                        {
                            case "6":
                                Char5.Focus();
                                Char5.CursorPosition = 1;
                                break;
                            case "5":
                                Char4.Focus();
                                Char4.CursorPosition = 1;
                                break;
                            case "4":
                                Char3.Focus();
                                Char3.CursorPosition = 1;
                                break;
                            case "3":
                                Char2.Focus();
                                Char2.CursorPosition = 1;
                                break;
                            case "2":
                                Char1.Focus();

                                Char1.CursorPosition = 1;
                                break;
                        }
                }
            }
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        /// <summary>
        /// Each Pin change recomputes Text, also one that arrives through the two-way box binding.
        /// </summary>
        public string Pin1
        {
            get => (string)GetValue(Pin1Property);
            set
            {
                SetValue(Pin1Property, value);
                ChangeText();
            }
        }

        public string Pin2
        {
            get => (string)GetValue(Pin2Property);
            set
            {
                SetValue(Pin2Property, value);
                ChangeText();
            }
        }

        public string Pin3
        {
            get => (string)GetValue(Pin3Property);
            set
            {
                SetValue(Pin3Property, value);
                ChangeText();
            }
        }

        public string Pin4
        {
            get => (string)GetValue(Pin4Property);
            set
            {
                SetValue(Pin4Property, value);
                ChangeText();
            }
        }

        public string Pin5
        {
            get => (string)GetValue(Pin5Property);
            set
            {
                SetValue(Pin5Property, value);
                ChangeText();
            }
        }

        public string Pin6
        {
            get => (string)GetValue(Pin6Property);
            set
            {
                SetValue(Pin6Property, value);
                ChangeText();
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }

        public int CharNumber
        {
            get => (int)GetValue(CharNumberProperty);
            set => SetValue(CharNumberProperty, value);
        }

        public CornerRadius InputCornerRadius
        {
            get => (CornerRadius)GetValue(InputCornerRadiusProperty);
            set => SetValue(InputCornerRadiusProperty, value);
        }

        bool handleTextPropertyChanged = true;

        /// <summary>
        /// Joins the six Pin values in order. For example, Pin1 "1", Pin2 "2" and the rest empty
        /// give Text "12". Does nothing when ReadOnly is set or while SplitText is writing the
        /// boxes.
        /// </summary>
        private void ChangeText()
        {
            if (!ReadOnly && !splitting)
            {
                // Lowered around the write so OnPropertyChanged returns early for this Text change
                // instead of splitting it again.
                handleTextPropertyChanged = false;
                Text = $"{Pin1}{Pin2}{Pin3}{Pin4}{Pin5}{Pin6}";
                handleTextPropertyChanged = true;
            }
        }
    }
