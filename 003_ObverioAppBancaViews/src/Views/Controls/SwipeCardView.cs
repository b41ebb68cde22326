/*
 * Keeps a stack of at most two card views in one grid. ShowCards rebuilds the stack whenever the
 * items, template, top item or back scale change. TopItem is the shared state: collection changes
 * pick it, Swipe advances it, and its change callback redraws the stack. A pan moves the top card
 * with the finger and reports progress through Dragging. Releasing past the threshold runs Swipe.
 * Only lists that implement INotifyCollectionChanged report later adds and removes.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Obverio.App.Banca.Views.Views.Controls;

/// <summary>
/// The values are powers of two so that several directions combine into one supported set with |.
/// None is zero, and HasFlag of zero is true for any set.
/// </summary>
[Flags]
public enum SwipeCardDirection
{
    None = 0,
    Right = 1,
    Left = 2,
    Up = 4,
    Down = 8
}

/// <summary>
/// Start when a pan begins, Under or OverThreshold while it runs, and a Finished value when it ends
/// or is cancelled.
/// </summary>
public enum DraggingCardPosition
{
    Start,
    UnderThreshold,
    OverThreshold,
    FinishedUnderThreshold,
    FinishedOverThreshold
}

public class SwipedCardEventArgs : EventArgs
{
    public SwipedCardEventArgs(object item, SwipeCardDirection direction)
    {
        Item = item;
        Direction = direction;
    }

    public object Item { get; }
    public SwipeCardDirection Direction { get; }
}

public class DraggingCardEventArgs : EventArgs
{
    public DraggingCardEventArgs(SwipeCardDirection direction, DraggingCardPosition position)
    {
        Direction = direction;
        Position = position;
    }

    public SwipeCardDirection Direction { get; }
    public DraggingCardPosition Position { get; }
}

/// <summary>
/// A stack of cards, one per item of ItemsSource, drawn with ItemTemplate. The top card is dragged
/// with a pan; let go past a third of the width in a supported direction, or swiped through
/// InvokeSwipe, it leaves the stack: Swiped is raised with its item and TopItem moves to the next
/// item (back to the first with LoopCards, else null after the last). Dragging is raised with the
/// top card's view as sender.
/// </summary>
public class SwipeCardView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(SwipeCardView),
        propertyChanged: (bindable, oldValue, newValue) => ((SwipeCardView)bindable).OnItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));
    public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SwipeCardView),
        propertyChanged: (bindable, oldValue, newValue) => ((SwipeCardView)bindable).ShowCards());
    public static readonly BindableProperty TopItemProperty = BindableProperty.Create(nameof(TopItem), typeof(object), typeof(SwipeCardView), null, BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) => ((SwipeCardView)bindable).ShowCards());
    public static readonly BindableProperty SupportedSwipeDirectionsProperty = BindableProperty.Create(nameof(SupportedSwipeDirections), typeof(SwipeCardDirection), typeof(SwipeCardView),
        SwipeCardDirection.Left | SwipeCardDirection.Right | SwipeCardDirection.Up | SwipeCardDirection.Down);
    public static readonly BindableProperty SupportedDraggingDirectionsProperty = BindableProperty.Create(nameof(SupportedDraggingDirections), typeof(SwipeCardDirection), typeof(SwipeCardView),
        SwipeCardDirection.Left | SwipeCardDirection.Right | SwipeCardDirection.Up | SwipeCardDirection.Down);
    public static readonly BindableProperty LoopCardsProperty = BindableProperty.Create(nameof(LoopCards), typeof(bool), typeof(SwipeCardView), false);
    public static readonly BindableProperty BackCardScaleProperty = BindableProperty.Create(nameof(BackCardScale), typeof(float), typeof(SwipeCardView), 0.8f,
        propertyChanged: (bindable, oldValue, newValue) => ((SwipeCardView)bindable).ShowCards());

    public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object TopItem { get => GetValue(TopItemProperty); set => SetValue(TopItemProperty, value); }
    public SwipeCardDirection SupportedSwipeDirections { get => (SwipeCardDirection)GetValue(SupportedSwipeDirectionsProperty); set => SetValue(SupportedSwipeDirectionsProperty, value); }
    public SwipeCardDirection SupportedDraggingDirections { get => (SwipeCardDirection)GetValue(SupportedDraggingDirectionsProperty); set => SetValue(SupportedDraggingDirectionsProperty, value); }
    public bool LoopCards { get => (bool)GetValue(LoopCardsProperty); set => SetValue(LoopCardsProperty, value); }
    public float BackCardScale { get => (float)GetValue(BackCardScaleProperty); set => SetValue(BackCardScaleProperty, value); }

    public event EventHandler<SwipedCardEventArgs> Swiped;
    public event EventHandler<DraggingCardEventArgs> Dragging;

    private readonly Grid _stack = new();
    private double _dragX;
    private double _dragY;

    public SwipeCardView()
    {
        Content = _stack;
    }

    public void InvokeSwipe(SwipeCardDirection direction)
    {
        // Nothing happens when there is no top item. Otherwise the swipe ignores
        // SupportedSwipeDirections and the drag threshold.
        if (TopItem != null)
        {
            Swipe(direction);
        }
    }

    private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
    {
        if (oldItems != null)
        {
            oldItems.CollectionChanged -= OnCollectionChanged;
        }
        if (newItems != null)
        {
            newItems.CollectionChanged += OnCollectionChanged;
        }
        // Called with null args so that the new list, observable or not, gets a top item and a
        // fresh drawing at once.
        OnCollectionChanged(this, null);
    }

    /// <summary>
    /// The top item stays on top while it is still in the list; otherwise the first item takes it.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var items = ItemsSource;
        if (items == null || items.Count == 0)
        {
            TopItem = null;
        }
        else if (TopItem == null || !items.Contains(TopItem))
        {
            TopItem = items[0];
        }
        // Called even when TopItem is unchanged, because setting a bindable property to an equal
        // value runs no callback, and the back card may still have changed.
        ShowCards();
    }

    private void Swipe(SwipeCardDirection direction)
    {
        var item = TopItem;
        var items = ItemsSource;
        // Counts from the top item's position. IndexOf uses equality, so with equal items it finds
        // the first. With three items and the top at index 2, next is 3, which becomes 0 with
        // LoopCards or -1 without, leaving TopItem null.
        var next = items.IndexOf(item) + 1;
        if (next >= items.Count)
        {
            next = LoopCards ? 0 : -1;
        }
        TopItem = next >= 0 ? items[next] : null;
        // TopItem already holds the next item when handlers run, and its callback has already
        // redrawn the stack.
        Swiped?.Invoke(this, new SwipedCardEventArgs(item, direction));
    }

    /// <summary>
    /// Draws the top card over the one after it, which is scaled by BackCardScale.
    /// </summary>
    private void ShowCards()
    {
        _stack.Clear();
        var items = ItemsSource;
        if (TopItem == null || items == null || ItemTemplate == null)
        {
            return;
        }

        var next = items.IndexOf(TopItem) + 1;
        // A back card needs an item after the top one, or LoopCards with at least two items, so a
        // lone item is never drawn behind itself. With three items and the top at index 2, next %
        // 3 puts the first item behind.
        if (next < items.Count || (LoopCards && items.Count > 1))
        {
            var backCard = CreateCard(items[next % items.Count]);
            backCard.Scale = BackCardScale;
            // Added first, so the top card added after it in the same cell draws over it.
            _stack.Add(backCard);
        }

        var topCard = CreateCard(TopItem);
        // Each redraw builds a new top card, which gets its own pan recognizer. The back card has
        // none and cannot be dragged.
        var pan = new PanGestureRecognizer();
        pan.PanUpdated += OnPanUpdated;
        topCard.GestureRecognizers.Add(pan);
        _stack.Add(topCard);
    }

    private View CreateCard(object item)
    {
        var card = (View)ItemTemplate.CreateContent();
        card.BindingContext = item;
        return card;
    }

    private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
    {
        var card = (View)sender;
        switch (e.StatusType)
        {
            case GestureStatus.Started:
                _dragX = 0;
                _dragY = 0;
                Dragging?.Invoke(card, new DraggingCardEventArgs(SwipeCardDirection.None, DraggingCardPosition.Start));
                break;
            case GestureStatus.Running:
                var direction = DirectionOf(e.TotalX, e.TotalY);
                // A move toward an unsupported direction is ignored: the card stays put and the
                // stored offset keeps its last accepted value.
                if (!SupportedDraggingDirections.HasFlag(direction))
                {
                    return;
                }
                _dragX = e.TotalX;
                _dragY = e.TotalY;
                card.TranslationX = _dragX;
                card.TranslationY = _dragY;
                Dragging?.Invoke(card, new DraggingCardEventArgs(direction, DragAmount() > Threshold ? DraggingCardPosition.OverThreshold : DraggingCardPosition.UnderThreshold));
                break;
            case GestureStatus.Completed:
            case GestureStatus.Canceled:
                var finalDirection = DirectionOf(_dragX, _dragY);
                // A cancelled pan never swipes. A release with no offset has direction None, which
                // HasFlag always accepts, but its drag amount of 0 is under the threshold.
                var over = e.StatusType == GestureStatus.Completed && DragAmount() > Threshold && SupportedSwipeDirections.HasFlag(finalDirection);
                card.TranslationX = 0;
                card.TranslationY = 0;
                Dragging?.Invoke(card, new DraggingCardEventArgs(finalDirection, over ? DraggingCardPosition.FinishedOverThreshold : DraggingCardPosition.FinishedUnderThreshold));
                if (over)
                {
                    Swipe(finalDirection);
                }
                break;
        }
    }

    /// <summary>
    /// A third of the laid-out width, for example 120 for a width of 360. Until layout gives a
    /// positive width, it is 100.
    /// </summary>
    private double Threshold => Width > 0 ? Width / 3 : 100;

    /// <summary>
    /// Measured along the larger axis, so an offset of (-150, 40) counts as 150, which is over a
    /// threshold of 120.
    /// </summary>
    private double DragAmount() => Math.Max(Math.Abs(_dragX), Math.Abs(_dragY));

    private static SwipeCardDirection DirectionOf(double x, double y)
    {
        if (x == 0 && y == 0)
        {
            return SwipeCardDirection.None;
        }
        // A tie goes to the horizontal axis, so (50, -50) is Right. Y grows downward, so a
        // negative y is Up.
        if (Math.Abs(x) >= Math.Abs(y))
        {
            return x > 0 ? SwipeCardDirection.Right : SwipeCardDirection.Left;
        }
        return y > 0 ? SwipeCardDirection.Down : SwipeCardDirection.Up;
    }
}
