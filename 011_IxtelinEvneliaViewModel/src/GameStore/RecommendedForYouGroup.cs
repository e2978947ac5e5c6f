/*
 * Turns a latest-games group into a recommendations group by giving it a recommendations games
 * source and making its more action always available, where it opens the full recommended view.
 */
using Ixtelin.GameStore.Models;
using Ixtelin.Evnelia.Toolkit;
using Ixtelin.Evnelia.Toolkit.Controls;

namespace Ixtelin.Evnelia.ViewModel.GameStore
{
    public class RecommendedForYouGroup : VMLatestGameGroup
    {
        public RecommendedForYouGroup(VMLatest parent, Category category)
            : base(parent, category)
        {
        }

        protected override IncrementalLoadingSource<GameThumbnailViewModel> CreateGamesSource(Category category)
        {
            // Each call builds a new source from the given category alone, without using any state
            // of this group.
            return new RecommendedForYouGroupSource(category);
        }

        public override void More()
        {
            GameStoreController.NavigateToView(ViewModelLocator.GameStoreRecommendedVM, false);
        }

        public override bool CanMore()
        {
            // This does not depend on what the group has loaded, so more stays enabled even when
            // the group holds no games.
            return true;
        }
    }
}
