namespace Chartplanner.GetHoldingsServiceReference {
}
