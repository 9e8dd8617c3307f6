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

        private static T FindParent<T>(DependencyObject from) where T : class
        {
            T local;
            local = default(T);
            DependencyObject obj = VisualTreeHelper.GetParent(from);
            if (obj is T)
            {
                local = obj as T;
            }
            else if (obj != null)
            {
                local = FindParent<T>(obj);
            }
            return local;
        }

        private ListBoxItem GetTouchedItem(Point p)
        {
            return FindParent<ListBoxItem>(VisualTreeHelper.HitTest(this, p).VisualHit);
        }

        private void TouchableListbox_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(this);
            ListBoxItem touchedItem = this.GetTouchedItem(point.Position);
            if (touchedItem != null)
            {
                touchedItem.IsSelected = true;
            }
        }
    }
}
