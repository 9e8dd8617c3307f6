/*
 * A search box user control that sends each text change to the data context's search command. Each
 * time the result popup opens, it copies the inline text of the "see more results" link into that
 * link's tooltip. Errors in that step are caught by Tryblock.Run, and its error callback logs the
 * message. The control also offers focus helpers and a method that shifts the popup sideways to
 * line up with the box.
 */
using Torritix.Client.Framework;
using LearningCenterApp.Utils;
using LearningCenterApp.Utils.Log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        public SearchControl()
        {
            InitializeComponent();
            this.popupContent.Opened += this.PopupContent_Opened;
        }

        public void SetFocus()
        {
            this.textSearch.Focus();
        }

        public void MoveSearchBoxFocus()
        {
            // Moves keyboard focus away from the search box to the previous element in upward
            // traversal order.
            this.textSearch.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
        }

        /// <summary>
        /// Searches as the user types (SearchViewModel.SearchCommand wants the text).
        /// </summary>
        private void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((LearningCenterApp.ViewModels.SearchViewModel)this.DataContext).SearchCommand.Execute(this.textSearch.Text);
        }

        private void PopupContent_Opened(object sender, EventArgs e)
        {
            Tryblock.Run(() =>
            {
                SeeMoreResultsOnTorritix.ToolTip = Utils.Utils.GetInlinesText(SeeMoreResultsOnTorritix.Inlines);
            },
            LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Error("PopupContent_Opened:" + ex.Message);
            },
            null);
        }

        private void AlignPopupWithSearchbox()
        {
            // Assumes the main window is a MainwindowReplacement and reads its ScaleXRatio from
            // there.
            double ratio = (Application.Current.MainWindow as MainwindowReplacement).ScaleXRatio;
            Point pointPopup = border.PointToScreen(new Point(0, 0));
            Point pointbox = leftGrid.PointToScreen(new Point(0, 0));
            double margin = 2.0;
            // PointToScreen gives screen pixels, so the gap is divided by the ratio before it is
            // added to the offset; for example, box X 100, popup X 106 and ratio 1.5 give delta
            // -4. Gaps of 2 or less are ignored.
            if (Math.Abs(pointPopup.X - pointbox.X) > margin)
            {
                double delta = (pointbox.X - pointPopup.X) / ratio;
                this.popupContent.HorizontalOffset += delta;
            }
        }
    }
}
