/*
 * Renders the ratings for one object as a view component. It reads the application id from
 * configuration and fetches every rating detail for the object, then fetches the summary list for
 * it; each service call is awaited before the next starts. The details are copied into response
 * models and passed to a view together with the summary.
 */
using LinqKit;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using GALREVAN.Communication.Business;
using GALREVAN.MvcModules.Communication.Rating.Models;
using GALREVAN.RatingService.Business;
using GALREVAN.RatingService.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.MvcModules.Communication.Rating.Components
{
    public class RatesDetailComponent : ViewComponent
    {
        private readonly IConfiguration _configuration;
        private readonly IRatingService _rateDetailsService;
        public RatesDetailComponent(IConfiguration configuration, IRatingService rateDetailsService)
        {
            _configuration = configuration;
            _rateDetailsService = rateDetailsService;
        }
        public async Task<IViewComponentResult> InvokeAsync(string returnUrl, Guid id)
        {
            // Guid.Parse throws if the ApiSettings:ApplicationId setting is missing or not a valid
            // GUID, so the component fails before any service call.
            var appId = Guid.Parse(_configuration["ApiSettings:ApplicationId"]);
            var rateModel = new RateDetailQueryModel();
            rateModel.ObjectId = id;
            var listObjectIds = new List<Guid>() { id };
            var rateDetail = await _rateDetailsService.GetAllRatingDetailAsync(appId, rateModel);
            // The match on ObjectId picks this object's summary; if none matches, rate is null and
            // the view receives a null summary.
            var rate = (await _rateDetailsService.ListAsync(appId, listObjectIds)).FirstOrDefault(m => m.ObjectId == id);
            var ratingDetailResponseModels = new List<RatingDetailResponseModel>();
            // The null-conditional calls leave the list empty when the service returns no result
            // or no content, so the view never gets a null detail collection.
            rateDetail?.Content?.ForEach(item =>
            {
                ratingDetailResponseModels.Add(new RatingDetailResponseModel
                {
                    ObjectId = item.ObjectId,
                    ObjectType = item.ObjectType,
                    RatePoint = item.RatePoint,
                    RateContent = item.RateContent,
                    CreatedByUserId = item.CreatedByUserId,
                    LastModifiedByUserId = item.LastModifiedByUserId,
                    LastModifiedOnDate = item.LastModifiedOnDate,
                    CreatedOnDate = item.CreatedOnDate
                });
            });

            var ratingViewModel = new RateViewModel()
            {
                rateDetail = ratingDetailResponseModels,
                rateSummary = rate
            };

            // A null or empty returnUrl falls back to the product review view; any other value is
            // used as the view path as given.
            if (string.IsNullOrEmpty(returnUrl))
            {
                returnUrl = "~/Views/PortalModules/ProductDetail/SubProductDetail/ProductDetailTab/ProductReview.cshtml";
            }

            return View(returnUrl, ratingViewModel);
        }
    }
}
