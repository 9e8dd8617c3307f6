/*
 * Button that carries two strings, MainContent and SubContent, as dependency properties so
 * templates and bindings can show both. Both default to an empty string and are registered with
 * AffectsRender, so a change triggers a new render pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LearningCenterApp.Controls
{
    public class MultiContentButton : Button
    {
        public static readonly DependencyProperty MainContentProperty =
                DependencyProperty.Register("MainContent", typeof(String), typeof(MultiContentButton), new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SubContentProperty =
            DependencyProperty.Register("SubContent", typeof(String), typeof(MultiContentButton), new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Plain wrappers. Bindings and styles set these values through SetValue directly and skip
        /// the accessors.
        /// </summary>
        public String MainContent
        {
            get { return (String)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        public String SubContent
        {
            get { return (String)GetValue(SubContentProperty); }
            set { SetValue(SubContentProperty, value); }
        }
    }
}
