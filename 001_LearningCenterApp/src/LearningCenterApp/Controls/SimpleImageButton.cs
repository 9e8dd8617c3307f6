/*
 * A Button subclass that adds two dependency properties, an image source string and a Stretch
 * mode, for its template to use. Both are registered with AffectsRender, so changing either one
 * re-renders the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LearningCenterApp.Utils.Log;
using Torritix.Client.Framework;

namespace LearningCenterApp.Controls
{
    /// <summary>
    ///     Defines a button with an image brush
    /// </summary>
    public class SimpleImageButton : Button
    {
        /// <summary>
        ///     Source of the image.
        /// </summary>
        public string ImageSource
        {
            // XAML and bindings set the dependency property directly without calling these
            // wrappers, so logic added here would not always run.
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        ///     Stretch of the image.
        /// </summary>
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        #region DependencyProperties

        /// <summary>
        /// Defaults to an empty string until a source is given.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(string),
                typeof(SimpleImageButton),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to Uniform when no stretch is set.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch),
                typeof(SimpleImageButton),
                new FrameworkPropertyMetadata(Stretch.Uniform, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion
    }
}
