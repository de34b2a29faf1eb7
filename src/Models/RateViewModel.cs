/*
 * Pairs one rating summary with a list of rating details; each controller action fills only the
 * part its partial view uses.
 */
using GALREVAN.RatingService.Models;
using System.Collections.Generic;

namespace GALREVAN.MvcModules.Communication.Rating.Models
{
    public class RateViewModel
    {
        public RatingSummaryResponseModel rateSummary { get; set; }
        public IEnumerable<RatingDetailResponseModel> rateDetail { get; set; }
    }
}
