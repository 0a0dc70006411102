// Stand-in for Telerik UI for WPF (Telerik.Windows.DragDrop): DragDropManager over WPF's own drag and drop.
namespace Telerik.Windows.DragDrop
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Adds and removes drag and drop handlers on elements. A drag starts when the left mouse
    /// button is pressed on an element with a DragInitialize handler and the mouse then moves
    /// beyond the system's drag distance; the handlers fill in the data, and WPF's drag and drop
    /// carries it to the elements with Drop and DragOver handlers (which need AllowDrop).
    /// </summary>
    public static class DragDropManager
    {
        private static readonly ConditionalWeakTable<UIElement, DragSource> DragSources = new ConditionalWeakTable<UIElement, DragSource>();
        private static readonly ConditionalWeakTable<UIElement, List<Tuple<RoutedEvent, Delegate, Delegate>>> Wrappers =
            new ConditionalWeakTable<UIElement, List<Tuple<RoutedEvent, Delegate, Delegate>>>();

        public static void AddDragInitializeHandler(UIElement element, EventHandler<DragInitializeEventArgs> handler)
        {
            // Telerik raises DragInitialize only on elements with DragDropManager.AllowDrag set to
            // true. This stub never reads AllowDrag and will start a drag from any element that
            // has a handler.
            DragSources.GetValue(element, e => new DragSource(e)).Handlers.Add(handler);
        }

        public static void RemoveDragInitializeHandler(UIElement element, EventHandler<DragInitializeEventArgs> handler)
        {
            if (DragSources.TryGetValue(element, out DragSource source))
            {
                source.Handlers.Remove(handler);
            }
        }

        public static void AddGiveFeedbackHandler(UIElement element, EventHandler<GiveFeedbackEventArgs> handler)
        {
            AddWrapped(element, UIElement.GiveFeedbackEvent, handler,
                new GiveFeedbackEventHandler((s, e) => handler(s, new GiveFeedbackEventArgs(e))));
        }

        public static void RemoveGiveFeedbackHandler(UIElement element, EventHandler<GiveFeedbackEventArgs> handler)
        {
            RemoveWrapped(element, UIElement.GiveFeedbackEvent, handler);
        }

        public static void AddDropHandler(UIElement element, EventHandler<DragEventArgs> handler)
        {
            AddWrapped(element, UIElement.DropEvent, handler,
                new System.Windows.DragEventHandler((s, e) => handler(s, new DragEventArgs(e))));
        }

        public static void RemoveDropHandler(UIElement element, EventHandler<DragEventArgs> handler)
        {
            RemoveWrapped(element, UIElement.DropEvent, handler);
        }

        public static void AddDragOverHandler(UIElement element, EventHandler<DragEventArgs> handler)
        {
            AddWrapped(element, UIElement.DragOverEvent, handler,
                new System.Windows.DragEventHandler((s, e) => handler(s, new DragEventArgs(e))));
        }

        public static void RemoveDragOverHandler(UIElement element, EventHandler<DragEventArgs> handler)
        {
            RemoveWrapped(element, UIElement.DragOverEvent, handler);
        }

        private static void AddWrapped(UIElement element, RoutedEvent routedEvent, Delegate handler, Delegate wrapper)
        {
            Wrappers.GetOrCreateValue(element).Add(Tuple.Create(routedEvent, handler, wrapper));
            element.AddHandler(routedEvent, wrapper);
        }

        private static void RemoveWrapped(UIElement element, RoutedEvent routedEvent, Delegate handler)
        {
            if (Wrappers.TryGetValue(element, out var wrappers))
            {
                var entry = wrappers.LastOrDefault(w => w.Item1 == routedEvent && w.Item2.Equals(handler));
                if (entry != null)
                {
                    wrappers.Remove(entry);
                    element.RemoveHandler(routedEvent, entry.Item3);
                }
            }
        }

        /// <summary>
        /// Watches the mouse on one element and starts a drag from it.
        /// </summary>
        private sealed class DragSource
        {
            private readonly UIElement _element;
            private Point? _startPoint;

            public DragSource(UIElement element)
            {
                _element = element;
                element.PreviewMouseLeftButtonDown += (s, e) => _startPoint = e.GetPosition(_element);
                element.PreviewMouseLeftButtonUp += (s, e) => _startPoint = null;
                element.PreviewMouseMove += Element_PreviewMouseMove;
            }

            public List<EventHandler<DragInitializeEventArgs>> Handlers { get; } = new List<EventHandler<DragInitializeEventArgs>>();

            private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
            {
                if (_startPoint == null || e.LeftButton != MouseButtonState.Pressed || Handlers.Count == 0)
                {
                    return;
                }

                Vector moved = e.GetPosition(_element) - _startPoint.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                var args = new DragInitializeEventArgs(_startPoint.Value);
                _startPoint = null;
                foreach (EventHandler<DragInitializeEventArgs> handler in Handlers.ToList())
                {
                    handler(_element, args);
                }

                // A handler that leaves Data empty starts no drag.
                if (args.Data != null)
                {
                    object data = args.Data is DragDropPayloadManager.DragPayload payload ? payload.Data : args.Data;
                    System.Windows.DragDrop.DoDragDrop(_element, data, args.AllowedEffects);
                }
            }
        }
    }
}
