/*
 * Event data holding the MappingVisual hit most recently; any MappingVisual subtype may be passed.
 */
using ChartplannerMapping.Visuals;
using System;

namespace Chartplanner.Mapping.EventArguments
{
    public class UpdateToolTipEventArgs : EventArgs
    {
        public UpdateToolTipEventArgs(MappingVisual lastHitMappingVisual)
        {
            LastHitMappingVisual = lastHitMappingVisual;
        }

        public MappingVisual LastHitMappingVisual { get; }
    }
}
