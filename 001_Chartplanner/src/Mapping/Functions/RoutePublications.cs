/*
 * Refills the cart with the publications that lie along the route, keeping only those without a
 * permit that runs more than a month. If the cart has selections, the user is asked first.
 * Holdings are then requested for three publication types, the cart is emptied, and the ENC, ADP
 * and eNP types are enabled along with every layer. The mapping control is then asked to select
 * publications from the route, long-running permits are deselected, and the saved enable flags are
 * restored. Both phases run with visual actions suspended.
 */
using System.Collections.Generic;
using System.Linq;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.Manager;
using Chartplanner.Manager.DatasetDownloaderManager;
using Chartplanner.Manager.UserInteraction;
using Chartplanner.Model;
using Chartplanner.Services.HoldingsService;
using ChartplannerMapping;
using PublicationType = Chartplanner.GetHoldingsServiceReference.PublicationType;

namespace Chartplanner.Mapping.Functions
{
	internal class RoutePublications
	{
		private readonly IMainModel _model;
		private readonly MappingControl _mappingControl;

		/// <summary>
		/// Filled by SetLayers and read back by RestoreLayers. Keys are type names for types and
		/// "type-layer" for layers. Dictionary.Add throws on a duplicate key, and nothing clears
		/// these dictionaries, so SetLayers can succeed only once per instance.
		/// </summary>
		private readonly Dictionary<string, bool> _oldPublicationTypeSettings = new Dictionary<string, bool>();
		private readonly Dictionary<string, bool> _oldPublicationLayerSettings = new Dictionary<string, bool>();

		/// <summary>
		/// Compared exactly, including case, against the publication type names.
		/// </summary>
		private readonly string[] _typesToCheck = { "ENC", "ADP", "eNP" };

		public RoutePublications(IMainModel model, MappingControl mappingControl)
		{
			_model = model;
			_mappingControl = mappingControl;
		}

		public void AddPublicationsOnRouteToCart()
		{
			using (new VisualActionsSuspender())
			{
				// If the user declines, returning here disposes the suspender, and nothing has
				// been changed.
				if (!AskToContinueIfItemsInCart())
					return;
				// The first type comes from the current ENC subscription; the other two are fixed.
				var publicationTypes = new List<PublicationType> {
					EncFactory.EncMonitor.SubscriptionType.AssociatedPublicationType()
					, PublicationType.Adp, PublicationType.eNP
				};
				LoadPermits(publicationTypes);
				EmptyCart();
				SetLayers();
			}
			// The try/finally disposes the suspender even if the selection from the route throws.
			var suspender = new VisualActionsSuspender();
			try
			{
				_mappingControl.InvokeSelectPublicationsFromRoute();
				RemoveNonExpiringItemsFromCart();
				RestoreLayers();
			}
			finally { suspender.Dispose(); }
		}

		private bool AskToContinueIfItemsInCart()
		{
			var selectedPublicationCount = _model.WorkingSet.Where(p => p.IsSelected).Count();
			// The question is asked only when at least one publication is selected.
			if (selectedPublicationCount > 0)
			{
				var result = new UserInteractionFactory().AskUser.Question(
					"Empty shopping cart",
					$"Your shopping cart currently contains some publications. If you continue these publications will be removed from your cart.\r\nDo you want to continue?",
					false);
				// Only an explicit No aborts; any other answer continues.
				if (result == DialogResultEnum.No)
					return false;
			}
			return true;
		}

		private void LoadPermits(IEnumerable<PublicationType> publicationTypes)
		{
			var getHoldingsManager = new HoldingsFactory().GetHoldingsManager;
			var iterator = 0;
			foreach (var publicationType in publicationTypes)
			{
				iterator++;
				// True only for the last type, so three types give false, false, true. Count()
				// re-enumerates the sequence on every iteration.
				var lastItem = iterator >= publicationTypes.Count();
				getHoldingsManager.Get(publicationType, false, lastItem);
			}
		}

		private void EmptyCart()
		{
			// RemovePublications receives a fixed array copy rather than the live WorkingSet.
			var items = new Publication[_model.WorkingSet.Count];
			_model.WorkingSet.CopyTo(items, 0);
			_model.RemovePublications(items);
		}

		private void SetLayers()
		{
			foreach (var publicationType in _model.PublicationTypes)
			{
				_oldPublicationTypeSettings.Add(publicationType.Name, publicationType.IsEnabled);
				// Types outside the three checked names are disabled. Every layer of every type is
				// enabled, including the layers of disabled types.
				publicationType.IsEnabled = _typesToCheck.Contains(publicationType.Name);
				foreach (var layer in publicationType.Layers)
				{
					_oldPublicationLayerSettings.Add(publicationType.Name + "-" + layer.Name, layer.IsEnabled);
					layer.IsEnabled = true;
				}
			}
		}

		private void RemoveNonExpiringItemsFromCart()
		{
			// When there is no permit, the lifted comparison is false, so permitless publications
			// stay selected. A permit expiring in six weeks is deselected, while one expiring in
			// two weeks stays selected. Deselected items remain in WorkingSet; only IsSelected
			// changes.
			var remove = _model.WorkingSet.Where(p => p.Permit?.ExpireDate > new System.DateTime(System.DateTime.Now.Ticks).AddMonths(1)).ToList();
			foreach (var p in remove)
				p.IsSelected = false;
		}

		private void RestoreLayers()
		{
			foreach (var publicationType in _model.PublicationTypes)
			{
				// The indexer throws KeyNotFoundException for any type or layer that was not
				// present when SetLayers ran.
				publicationType.IsEnabled = _oldPublicationTypeSettings[publicationType.Name];
				foreach (var layer in publicationType.Layers)
					layer.IsEnabled = _oldPublicationLayerSettings[publicationType.Name + "-" + layer.Name];
			}
		}
	}
}
