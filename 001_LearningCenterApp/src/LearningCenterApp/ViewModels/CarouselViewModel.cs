namespace LearningCenterApp.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Torritix.Client.Framework;
    using Torritix.Client.LearningCenter.UI.Common;
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
    using Torritix.Tribbles.Plugins.ContentManager.Contracts;
    using global::LearningCenterApp.Utils.Log;

    /// <summary>
    /// The home page carousel: the candidate articles of the content's known category
    /// "Featured Articles", one shown at a time; the timer moves to the next one.
    /// </summary>
    public class CarouselViewModel : ViewModelBase
    {
        private const string FeaturedArticles = "Featured Articles";
        private readonly DispatcherTimer carouselTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
        private int carouselIndex;
        private Visibility buttonsVisibility = Visibility.Collapsed;

        public CarouselViewModel()
        {
            this.CandidateArticles = new List<ActionArticle>();
            Tryblock.Run(
                () =>
                {
                    ActionCategory featured = new AlbedexContentManagerUtility().GetKnownCategory(FeaturedArticles);
                    if (featured != null && featured.CandidateArticles != null)
                    {
                        this.CandidateArticles = featured.CandidateArticles;
                    }
                },
                LogManager.Logger);
            this.carouselTimer.Tick += (sender, e) => this.RunAnimation(true);
        }

        public IList<ActionArticle> CandidateArticles { get; private set; }

        public DispatcherTimer CarouselTimer
        {
            get { return this.carouselTimer; }
        }

        public ICommand PressImageCmd { get; set; }

        public int CarouselIndex
        {
            get { return this.carouselIndex; }
            private set
            {
                this.carouselIndex = value;
                this.OnPropertyChanged("CarouselIndex");
                this.OnPropertyChanged("CurrentArticle");
            }
        }

        /// <summary>
        /// Gets the article the carousel shows now (its image buttons show it).
        /// </summary>
        public ActionArticle CurrentArticle
        {
            get { return this.CandidateArticles.Count > 0 ? this.CandidateArticles[this.carouselIndex] : null; }
        }

        /// <summary>
        /// Gets whether the previous/next buttons show: only with more than one article.
        /// </summary>
        public Visibility ButtonsVisibility
        {
            get { return this.buttonsVisibility; }
        }

        public void SetButtonsVisibility(int count)
        {
            this.buttonsVisibility = count > 1 ? Visibility.Visible : Visibility.Collapsed;
            this.OnPropertyChanged("ButtonsVisibility");
        }

        /// <summary>
        /// Moves to the next article (forward) or the previous one, wrapping around.
        /// </summary>
        public void RunAnimation(bool forward)
        {
            int count = this.CandidateArticles.Count;
            if (count > 0)
            {
                this.CarouselIndex = (this.CarouselIndex + (forward ? 1 : count - 1)) % count;
            }
        }

        protected override void FreeManagedResources()
        {
            this.carouselTimer.Stop();
        }
    }
}
