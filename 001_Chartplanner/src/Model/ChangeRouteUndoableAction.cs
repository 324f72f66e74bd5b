/*
 * Implements an undoable route replacement by swapping the model's route with the stored one, so
 * repeating Do undoes it.
 */
namespace Chartplanner.Model
{
    public class ChangeRouteUndoableAction : UndoableAction
    {
        private IRoute _route;

        public override string Description
        {
            get { return "change route"; }
        }

        public ChangeRouteUndoableAction()
        {
            // Without an argument, the action swaps in a newly created route.
            _route = Route.Create();
        }

        public ChangeRouteUndoableAction(IRoute route)
        {
            _route = route;
        }

        public override void Do(IMainModel model)
        {
            IRoute previousRoute = model.Route;
            model.Route = _route;
            _route = previousRoute;
        }
    }
}
