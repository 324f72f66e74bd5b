/*
 * Event data carrying the new IMainModel, which LegsManager reads to re-subscribe to route
 * changes.
 */
using Chartplanner.Model;
using System;

namespace Chartplanner.Mapping.EventArguments
{
    public class MainModelEventArgs : EventArgs
    {
        public MainModelEventArgs(IMainModel mainModel)
        {
            MainModel = mainModel;
        }

        public IMainModel MainModel { get; }
    }
}
