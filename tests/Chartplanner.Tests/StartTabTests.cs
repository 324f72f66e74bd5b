using System.Collections.Generic;
using Chartplanner.Modules.VoyagePlanning;
using Chartplanner.UserControls.Cards;
using Xunit;

namespace Chartplanner.Tests
{
    public class StartTabTests
    {
        // Unlicensed, voyage planning is not enabled, so its card shows among the available
        // services; a module refresh tells the card to re-read its state.
        [Fact]
        public void UnlicensedVoyagePlanningCardIsAnAvailableServiceAndFollowsItsModule()
        {
            var module = new VoyagePlanningModule();
            var card = new CardViewModel(module);
            var raised = new List<string>();
            card.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            Assert.False(card.IsEnabled);
            Assert.True(card.IsVisible);
            Assert.Empty(card.Buttons);

            module.InvokeRefresh();

            Assert.Contains(nameof(CardViewModel.IsVisible), raised);
            Assert.Contains(nameof(CardViewModel.StatusText), raised);
        }
    }
}
