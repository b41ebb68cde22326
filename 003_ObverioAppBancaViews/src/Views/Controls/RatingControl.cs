/*
 * Draws a horizontal row of tappable icon labels that shows a rating, with the first whole-number
 * part of CurrentValue labels given the filled glyph and the rest the empty one. Every bindable
 * property sends its change to UpdateLayout. UpdateLayout first makes the label count match
 * Amount, then restyles each label from CurrentValue, AccentColor and StarSize. Tapping a label
 * writes its 1-based position into CurrentValue, which triggers the same redraw. Labels are added
 * to and removed from _starLabels and the StackLayout together, so index i holds the label whose
 * ClassId is i+1.
 */
using Obverio.App.Banca.Models.Entities;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Obverio.App.Banca.Views.Views.Controls;
public class RatingControl : ContentView
{
    /// <summary>
    /// All four properties share OnRefreshControl, so any change, even one that only affects colour
    /// or size, re-syncs the count and restyles every label.
    /// </summary>
    public static readonly BindableProperty CurrentValueProperty = BindableProperty.Create(nameof(CurrentValue),
                                                                                            typeof(double),
                                                                                            typeof(RatingControl),
                                                                                            default(double),
                                                                                            BindingMode.TwoWay,
                                                                                            propertyChanged: OnRefreshControl);
    public static readonly BindableProperty AmountProperty = BindableProperty.Create(nameof(Amount),
                                                                                     typeof(int),
                                                                                     typeof(RatingControl),
                                                                                     5,
                                                                                     BindingMode.TwoWay,
                                                                                     propertyChanged: OnRefreshControl);
    public static readonly BindableProperty StarSizeProperty = BindableProperty.Create(nameof(StarSize),
                                                                                       typeof(double),
                                                                                       typeof(RatingControl),
                                                                                       24d,
                                                                                       BindingMode.TwoWay,
                                                                                       propertyChanged: OnRefreshControl);
    public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(nameof(AccentColor),
                                                                                          typeof(Color),
                                                                                          typeof(RatingControl),
                                                                                          Colors.Red,
                                                                                          BindingMode.TwoWay,
                                                                                          propertyChanged: OnRefreshControl);

    public double CurrentValue
    {
        get => (double)GetValue(CurrentValueProperty);
        set => SetValue(CurrentValueProperty, value);
    }
    public int Amount
    {
        get => (int)GetValue(AmountProperty);
        set => SetValue(AmountProperty, value);
    }
    public double StarSize
    {
        get => (double)GetValue(StarSizeProperty);
        set => SetValue(StarSizeProperty, value);
    }
    public Color AccentColor
    {
        get => (Color)GetValue(AccentColorProperty);
        set => SetValue(AccentColorProperty, value);
    }

    /// <summary>
    /// Labels in display order, kept in step with the StackLayout's children. Its count is what
    /// SyncStarCount compares with Amount.
    /// </summary>
    private List<Label> _starLabels = new();

    public RatingControl()
	{
        StackLayout stackLayout = new() { Orientation=StackOrientation.Horizontal, Spacing=1 };

        // Content has to be set before UpdateLayout, because SyncStarCount adds labels only when
        // Content is a StackLayout.
        Content = stackLayout;

        UpdateLayout();
    }

    private static void OnRefreshControl(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is RatingControl ratingControl)
        {
            ratingControl.UpdateLayout();
        }
    }

    /// <summary>
    /// Adds or removes star labels so that there are Amount of them. UpdateLayout runs it first,
    /// so the labels follow Amount at construction (5 by default) and on every change.
    /// </summary>
    private void SyncStarCount()
    {
        // If Content has been replaced by something else, no labels are added or removed, but
        // UpdateLayout still restyles those already in _starLabels.
        if (Content is not StackLayout stackLayout)
        {
            return;
        }
        for (int i = _starLabels.Count; i < Amount; i++)
        {
            Label starLabel = CreateStarLabel(StarState.Empty);
            // The 1-based position is stored in ClassId so the tap handler can tell which star was
            // hit. For example, the third label gets 3.
            starLabel.ClassId = (i+1).ToString();

            TapGestureRecognizer tapGestureRecognizer = new();
            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                if (sender is Label sentLabel)
                {
                    // Setting CurrentValue fires OnRefreshControl, so tapping the third of five
                    // stars redraws three filled and two empty. With TwoWay binding, the value
                    // also flows back to the bound source.
                    CurrentValue = int.Parse(sentLabel.ClassId);
                }
            };

            starLabel.GestureRecognizers.Add(tapGestureRecognizer);

            _starLabels.Add(starLabel);
            stackLayout.Children.Add(starLabel);

        }
        // Removing from the end keeps each surviving label's ClassId equal to its position. Going
        // from 5 to 3 drops the labels numbered 5 and 4.
        while (_starLabels.Count > Amount)
        {
            Label lastLabel = _starLabels[_starLabels.Count - 1];
            _starLabels.RemoveAt(_starLabels.Count - 1);
            stackLayout.Children.Remove(lastLabel);
        }
    }

    private void UpdateLayout()
    {
        SyncStarCount();

        // The value is clamped to 0..Amount, then truncated. CurrentValue 3.7 with Amount 5 gives
        // 3, so labels 0 to 2 get the filled glyph. A value of -2 gives none filled, and 8 gives
        // all 5.
        int integerValue = (int)ClampValue(CurrentValue);
        
        for (int i = 0; i < _starLabels.Count; i++)
        {
            //Assigns coloured or faded star if within user range
            if (integerValue > i)
            {
                _starLabels[i].Text = "\uE981";
            }
            else
            {
                _starLabels[i].Text = "\uE96C";
            }
            // Colour and size are reapplied on each pass because CreateStarLabel sets them only
            // once, at creation.
            _starLabels[i].TextColor = AccentColor;
            _starLabels[i].FontSize = StarSize;
        }
    }

    /// <summary>
    /// Any state other than Star falls back to the empty glyph. SyncStarCount passes Empty, and
    /// UpdateLayout then sets the real glyph.
    /// </summary>
    private Label CreateStarLabel(StarState state)
    {
        Label infoLabel = new()
        {
            FontFamily = "CustomIcon",
            TextColor = AccentColor,
            FontSize = StarSize,
        };

        string labelText = state switch
        {
            StarState.Empty => "\uE96C",
            StarState.Star => "\uE981",
            _ => "\uE96C",
        };

        infoLabel.Text = labelText;

        return infoLabel;
    }

    /// <summary>
    /// Values already inside 0..Amount are returned unchanged, fractions included, and the caller
    /// truncates them.
    /// </summary>
    private double ClampValue(double value)
    {
        if (value < 0)
        {
            return 0;
        }
        if (value > Amount)
        {
            return Amount;
        }
        return value;
    }
}
