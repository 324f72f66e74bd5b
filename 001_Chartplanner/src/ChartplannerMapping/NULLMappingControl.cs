/*
 * A do-nothing IMappingControl: every method returns at once, PublicationHitList starts empty and
 * RouteChangesAreSuspended starts false, so code holding the shared Instance can call any member
 * without effect.
 */
using Chartplanner.Model;
using System;
using System.Collections.Generic;
using System.Windows.Media.Animation;

namespace ChartplannerMapping
{
    internal class NULLMappingControl : IMappingControl
    {
        public static NULLMappingControl Instance = new NULLMappingControl();
        public NULLMappingControl() { }
        public HashSet<Publication> PublicationHitList { get; } = new HashSet<Publication>();
        public bool RouteChangesAreSuspended { get; set; } = false;
        public void InvokeUnLoadKml(Uri uri) { }
        public void RemoveAttention() { }
        public void InvokeSelectFromRoute() { }
        public void AddAttention(Publication publication) { }
        public void InvokeLoadKml(Uri uri) { }
    }
}
