/*
 * Shows help, tooltip and popup-tooltip windows and measures text to size them. Show and
 * ShowDialog center a HelpMessageWindow on the main window, while the Point overload places it
 * beside a screen point instead. ShowToolTip and ShowPopupTooltip get the title and content
 * heights from GetTextHeight and add fixed padding. They then set the window's height fields and
 * screen position from that total. Both measuring methods use the OS-default substitute of the
 * given font and the current UI culture.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LearningCenterApp.Constants;
using LearningCenterApp.Controls;
using LearningCenterApp.Converter;
using LearningCenterApp.Properties;
using LearningCenterApp.Repositories;

namespace LearningCenterApp.Utils
{
    public class HelpMessage
    {
        /// <summary>
        /// Modeless: it returns once the window is shown, and CenterOwner centers it on the main
        /// window set as Owner.
        /// </summary>
        public static void Show(string content)
        {
            HelpMessageWindow msgWindow =
                new HelpMessageWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = System.Windows.Application.Current.MainWindow,
                
                    Message = content
                };
            msgWindow.Show(); 
        }

        /// <summary>
        /// Places the window 100 units right of lefttop, or 100 units left of it when the window
        /// would pass the work area's right edge.
        /// </summary>
        public static void Show(string content, Point lefttop)
        {
            HelpMessageWindow msgWindow =
                new HelpMessageWindow();            
            msgWindow.Message = content;
            
            double currentDesktopWidth = SystemParameters.WorkArea.Width;
            double currentDesktopHeight = SystemParameters.WorkArea.Height;

            // For example, with a work area 1920 wide, a window 300 wide and X at 1600, the sum is
            // 2000, which is more than 1920, so Left becomes 1200.
            if ((lefttop.X + 100 + msgWindow.Width) > currentDesktopWidth)
            {
                msgWindow.Left = lefttop.X - 100 - msgWindow.Width;
            }
            else
            {
                msgWindow.Left = lefttop.X + 100;
            }

            // Centers the window on lefttop.Y, clamped to the range from 0 to the work area height
            // minus the window height. For example, Y at 50 with a window height of 200 gives -50,
            // which is raised to 0.
            msgWindow.Top = Math.Max(0, Math.Min((currentDesktopHeight - msgWindow.Height), (lefttop.Y - msgWindow.Height / 2)));
            msgWindow.Show();
        }

        /// <summary>
        /// Blocks the caller until the window closes.
        /// </summary>
        public static void ShowDialog(string content)
        {
            HelpMessageWindow msgWindow =
                new HelpMessageWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = System.Windows.Application.Current.MainWindow,
                
                    Message = content 
                };
            msgWindow.ShowDialog(); 
        }

        /// <summary>
        /// Shows nothing unless the main window is a MainwindowReplacement, whose ScaleXRatio
        /// scales the horizontal offsets.
        /// </summary>
        public static void ShowPopupTooltip(string title, string content, FrameworkElement tipBtn)
        {
            PopupTooltipWindow popupTooltipWindow = new PopupTooltipWindow();
            popupTooltipWindow.TooltipTitle = title;
            popupTooltipWindow.TooltipContent = content;
          
            MainwindowReplacement mainWindow = Application.Current.MainWindow as MainwindowReplacement;
            if (mainWindow != null)
            {
                double scaleRatio = mainWindow.ScaleXRatio;
                // Scale is relative to a 768-unit height, so an ActualHeight of 1536 gives 2 and
                // doubles the 7-unit offset below.
                double scaleYRatio = mainWindow.ActualHeight / 768;
                double popUpHight = GetTextHeight(title, 14) + GetTextHeight(content, 12) + 42;

                System.Windows.Point relativePoint = tipBtn.PointToScreen(new System.Windows.Point(0, 0));

                // Centers the popup vertically on the button's top edge and nudges it down by that
                // offset; screen coordinates are multiplied by Utils.DpiFactor.
                popupTooltipWindow.Top = relativePoint.Y * Utils.DpiFactor - popUpHight / 2 + 7 * scaleYRatio;

                popupTooltipWindow.Left = relativePoint.X * Utils.DpiFactor + tipBtn.ActualWidth + 5 * scaleRatio;
                popupTooltipWindow.WindowHeight = popUpHight;
                popupTooltipWindow.TextFieldHeight = popupTooltipWindow.WindowHeight;
                popupTooltipWindow.BorderHeight = popupTooltipWindow.TextFieldHeight;

                // Together with the 5-unit step above, the popup ends up 15 scaled units right of
                // the button.
                popupTooltipWindow.Left += 10 * scaleRatio;
                popupTooltipWindow.Show();
            }
        }

        public static void ShowToolTip(string title, string content, Point point)
        {
            TooltipWindow toolTipWindow = new TooltipWindow();
            toolTipWindow.TooltipTitle = title;
            toolTipWindow.TooltipContent = content;

            double wHeight = GetTextHeight(title, 14) + GetTextHeight(content, 12) + 50;

            // For the register prompt title, the window's bottom edge lands 3 units above the
            // scaled point. Any other title is moved 10 units lower, so its bottom edge sits 7
            // units below the point.
            if (title.Equals(Resources.Lbl_RegisterPromptTitle))
            {
                toolTipWindow.Top = point.Y * Utils.DpiFactor - wHeight - 3;
            }
            else
            {
                toolTipWindow.Top = point.Y * Utils.DpiFactor - wHeight - 3 + 10;
            }
            
            toolTipWindow.Left = point.X * Utils.DpiFactor - 119;
            toolTipWindow.WindowHeight = wHeight;
            toolTipWindow.TextFieldHeight = toolTipWindow.WindowHeight - 10;
            toolTipWindow.BorderHeight = toolTipWindow.TextFieldHeight;
            toolTipWindow.Show();
        }

        /// <summary>
        /// Wraps the text at the given width (163 by default) with a fixed line height, so the
        /// result depends on how many lines the text wraps into. The callers in this class rely on
        /// these defaults.
        /// </summary>
        private static double GetTextHeight(string content, double fontsize, double width = 163, double lineHeight = 18, string fontfamily = "Museo Sans for Torritix")
        {
            FontFamily fontFamily = TorritixFontFamilyConverter.ConvertToOSDefaultFont(new FontFamily(fontfamily));

            string uiName = Thread.CurrentThread.CurrentUICulture.Name;
            string bcp47, countryCode;
            LocalizationUtil.ParseUICultureName(uiName, out bcp47, out countryCode, true);
            // CultureInfo.GetCultureInfo throws if the rebuilt name is not a known culture.
            uiName = bcp47 + "-" + countryCode;

            FormattedText ft = new FormattedText(content, CultureInfo.GetCultureInfo(uiName),
                                                    FlowDirection.LeftToRight, new Typeface(fontFamily.Source),
                                                    fontsize, Brushes.Black)
            {
                MaxTextWidth = width,
                LineHeight = lineHeight
            };

            return ft.Height;
        }

        /// <summary>
        /// No MaxTextWidth is set, so the text stays on one line unless it contains line breaks,
        /// and trailing spaces count toward the width.
        /// </summary>
        public static double GetTextWidth(string content, double fontsize, string fontfamily = "Museo Sans for Torritix")
        {
            FontFamily fontFamily = TorritixFontFamilyConverter.ConvertToOSDefaultFont(new FontFamily(fontfamily));

            string uiName = Thread.CurrentThread.CurrentUICulture.Name;
            string bcp47, countryCode;
            LocalizationUtil.ParseUICultureName(uiName, out bcp47, out countryCode, true);
            uiName = bcp47 + "-" + countryCode;

            FormattedText ft = new FormattedText(content, CultureInfo.GetCultureInfo(uiName),
                                                    FlowDirection.LeftToRight, new Typeface(fontFamily.Source),
                                                    fontsize, Brushes.Black);

            return ft.WidthIncludingTrailingWhitespace;
        }

    }
}
