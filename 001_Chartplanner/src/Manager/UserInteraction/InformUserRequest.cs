/*
 * Data for an informational message. Only Message carries the Required validation attribute, while
 * Title and Details are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Chartplanner.Manager.UserInteraction
{
    public class InformUserRequest
    {
        [Required] public string Message { get; set; }

        public string Title { get; set; }

        public string Details { get; set; }
    }
}
