/*
 * Two attached properties let XAML bind an ICommand to an element's MouseEnter or MouseLeave
 * event. Setting either property to a non-null command on a UIElement hooks a shared static
 * handler onto that element. When the event fires, the handler reads the element's current command
 * and runs it, passing the element as the parameter, if CanExecute allows. The two classes are
 * built the same way and differ only in the event they use.
 */
using System.Windows;
using System.Windows.Input;

namespace LearningCenterApp.Utils
{
    #region DockPanelBinding Class
    public class MouseEnterCommandBinder : DependencyObject
    {
        /// <summary>
        /// AffectsRender asks for a re-render when the command changes; the callback does the event
        /// wiring.
        /// </summary>
        public static readonly DependencyProperty MouseEnterCommandProperty =
            DependencyProperty.RegisterAttached("MouseEnterCommand", typeof(ICommand), typeof(MouseEnterCommandBinder), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PropertyChangedCallback));

        public static void SetMouseEnterCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseEnterCommandProperty, value);
        }

        public static ICommand GetMouseEnterCommand(UIElement element)
        {
            return element.GetValue(MouseEnterCommandProperty) as ICommand;
        }

        // One handler for each element, which runs the command that the element holds.
        private static void OnMouseEnter(object s, MouseEventArgs e)
        {
            UIElement el = s as UIElement;
            // The command is read when the event fires, so the latest bound command runs, not the
            // one that was set when the handler was hooked.
            ICommand command = GetMouseEnterCommand(el);

            if (command != null)
            {
                if (command.CanExecute(el))
                    command.Execute(el);
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription however often the
        /// command is set. Setting null leaves the handler attached, but it then finds no command
        /// and does nothing. An object that is not a UIElement is ignored.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && d != null && d is UIElement)
            {
                (d as UIElement).MouseEnter -= OnMouseEnter;
                (d as UIElement).MouseEnter += OnMouseEnter;
            }
        }
    }

    /// <summary>
    /// The same pattern as MouseEnterCommandBinder, applied to MouseLeave.
    /// </summary>
    public class MouseLeaveCommandBinder : DependencyObject
    {
        public static readonly DependencyProperty MouseLeaveCommandProperty =
            DependencyProperty.RegisterAttached("MouseLeaveCommand", typeof(ICommand), typeof(MouseLeaveCommandBinder), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PropertyChangedCallback));

        public static void SetMouseLeaveCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseLeaveCommandProperty, value);
        }

        public static ICommand GetMouseLeaveCommand(UIElement element)
        {
            return element.GetValue(MouseLeaveCommandProperty) as ICommand;
        }

        // One handler for each element, which runs the command that the element holds.
        private static void OnMouseLeave(object s, MouseEventArgs e)
        {
            UIElement el = s as UIElement;
            // A null command, or one whose CanExecute returns false for this element, leaves the
            // event without effect.
            ICommand command = GetMouseLeaveCommand(el);

            if (command != null)
            {
                if (command.CanExecute(el))
                    command.Execute(el);
            }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && d != null && d is UIElement)
            {
                (d as UIElement).MouseLeave -= OnMouseLeave;
                (d as UIElement).MouseLeave += OnMouseLeave;
            }
        }
    }
    #endregion
}
