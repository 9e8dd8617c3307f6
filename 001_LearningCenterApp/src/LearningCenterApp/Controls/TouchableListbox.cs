/*
 * A ListBox that selects an item as soon as a finger touches it. On PreviewTouchDown it hit-tests
 * the touch point, climbs the visual tree from the element that was hit to the ListBoxItem that
 * holds it, and marks that item selected.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;

namespace LearningCenterApp.Controls
{
    public class TouchableListbox : ListBox
    {
        // Methods
        public TouchableListbox()
        {
            this.PreviewTouchDown += new EventHandler<TouchEventArgs>(this.TouchableListbox_PreviewTouchDown);
        }

        /// <summary>
        /// Walks up one visual parent at a time and returns the nearest ancestor of type T. If it
        /// reaches the root without a match, it returns null.
        /// </summary>
        private static T FindParent<T>(DependencyObject from) where T : class
        {
            T parent;
            parent = default(T);
            DependencyObject visualParent = VisualTreeHelper.GetParent(from);
            if (visualParent is T)
            {
                parent = visualParent as T;
            }
            else if (visualParent != null)
            {
                parent = FindParent<T>(visualParent);
            }
            return parent;
        }

        private ListBoxItem GetTouchedItem(Point p)
        {
            return FindParent<ListBoxItem>(VisualTreeHelper.HitTest(this, p).VisualHit);
        }

        private void TouchableListbox_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(this);
            ListBoxItem touchedItem = this.GetTouchedItem(point.Position);
            // A touch outside every item finds no ListBoxItem, and the current selection stays
            // unchanged.
            if (touchedItem != null)
            {
                touchedItem.IsSelected = true;
            }
        }
    }
}
