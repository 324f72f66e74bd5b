/*
 * Describes where an update request starts and which publications it covers. The Range and
 * Required attributes only take effect where DataAnnotations validation is run.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Chartplanner.Model;

namespace Chartplanner.Services.EncUpdateService
{
    public class GetUpdateRequest
    {
        [Range(1, 53)]
        public int FromWeek { get; set; }

        [Range(2019, 2100)]
        public int FromYear { get; set; }

        [Required]
        public List<Publication> Publications { get; set; }
    }
}
