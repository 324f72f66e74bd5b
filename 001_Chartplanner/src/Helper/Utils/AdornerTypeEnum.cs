namespace Chartplanner.Helper.Utils
{
    public enum AdornerTypeEnum
    {
        //Shows a badge, with a number, in the topright corner 
        Badge,

        /// <summary>
        /// Shows a traffic-light style status colour.
        /// </summary>
        TrafficColor
    }
}
