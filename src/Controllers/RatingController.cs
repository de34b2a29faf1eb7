/*
 * Handles the posts behind the rating UI: saving a new rating, listing an object's ratings with an
 * optional point filter, and refreshing an object's rating summary. Each action reads the
 * application id from configuration and calls the rating service. Saving and filtering map the
 * detail entities through ConvertToRateResponseModel, while the refresh passes the service's
 * summary on unchanged. Each action that renders returns a partial view whose path
 * ReturnPartialView overrides. Detail lists are ordered newest first by LastModifiedOnDate.
 */
using LinqKit;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using GALREVAN.Communication.Business;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.MvcModules;
using GALREVAN.Framework.MvcModules.Controllers;
using GALREVAN.MvcModules.Communication.Rating.Models;
using GALREVAN.RatingService.Apis;
using GALREVAN.RatingService.Business;
using GALREVAN.RatingService.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.MvcModules.Communication.Rating.Controllers
{
    public class RatingController : BaseMvcController
    {
        private readonly IConfiguration _configuration;
        private readonly IRatingService _ratingService;

        public RatingController(IConfiguration configuration, IRatingService ratingService, TenantSettings tenantSetting) : base(tenantSetting)
        {
            _configuration = configuration;
            _ratingService = ratingService;
        }

        /// <summary>
        /// Saves the posted rating, then reloads all details for the product so the partial
        /// includes the new one. On success it sets TempData statusCreateRate and either redirects
        /// to the product details page when IsReloadPage is set or returns the detail partial.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Rates(RateQueryModel ratesQuery)
        {
            var appId = GetAppID();
            if (ModelState.IsValid)
            {
                var rateModel = new RateDetailQueryModel();
                rateModel.ObjectId = ratesQuery.ProductId;

                // In the default unchecked context the (byte) cast keeps only the low eight bits
                // of Point, so 257 becomes 1. CustomerName is sent as ObjectType, and the product
                // id, product name, customer name and phone number go into a single related
                // object.
                var requestModel = new RateDetailRequestModel
                {
                    RatePoint = (byte)ratesQuery.Point,
                    RateContent = ratesQuery.RatingContent,
                    ObjectId = ratesQuery.ProductId,
                    ObjectType = ratesQuery.CustomerName,
                    RelatedObjs = new List<RelatedObj>()
                    {
                        new RelatedObj(ratesQuery.ProductId.ToString(), "", ratesQuery.ProductName, ratesQuery.CustomerName, ratesQuery.CustomerPhoneNumber)
                    }
                };
                // A new random user id is generated on every save.
                var requestUser = new RequestUser() { UserId = Guid.NewGuid() };


                // The save result is checked only after the details are reloaded and mapped, so
                // the reload runs even when the save returns null.
                var rateDetail = await _ratingService.SaveAsync(appId, requestModel, requestUser);

                var rateDetails = await _ratingService.GetAllRatingDetailAsync(appId, rateModel);
                
                var model = await ConvertToRateResponseModel(rateDetails?.Content);

                var result = new RateViewModel()
                {
                    rateDetail = model.OrderByDescending(m => m.LastModifiedOnDate)
                };

                // A null save result redirects to the product index without setting the status
                // flag.
                if (rateDetail == null)
                {
                    return RedirectToAction("Index", "Product");
                }

                

                TempData["statusCreateRate"] = "success";
                if (ratesQuery.IsReloadPage)
                {
                    return RedirectToAction("Details", "Product", new { id = ratesQuery.ProductId });
                }
                return PartialView(ratesQuery.ReturnPartialView ?? "~/Views/Components/RatingView/RateDetails/RateDetail.cshtml", result);
            }

            // With an invalid model state nothing is saved and the action returns null instead of
            // a result.
            return null;
        }

        /// <summary>
        /// Returns the product's rating details, filtered to one point value only when PointFilter
        /// parses as a positive integer. For example "4" keeps only ratings of 4, while "0", "abc"
        /// or null keeps them all.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> FilterRateContent(RateQueryModel ratesQuery)
        {
            var appId = GetAppID();

            var rateModel = new RateDetailQueryModel();
            rateModel.ObjectId = ratesQuery.ProductId;

            int pointFilter;
            bool parsePoint = int.TryParse(ratesQuery.PointFilter, out pointFilter);
            var rateDetails = await _ratingService.GetAllRatingDetailAsync(appId, rateModel);
            var ratingModel = await ConvertToRateResponseModel(rateDetails?.Content);
            if (parsePoint && pointFilter > 0)
            {
                ratingModel = ratingModel.Where(m => m.RatePoint == pointFilter).OrderByDescending(m => m.LastModifiedOnDate).ToList();
            }

            var result = new RateViewModel()
            {
                rateDetail = ratingModel.OrderByDescending(m => m.LastModifiedOnDate)
            };

            return PartialView(ratesQuery.ReturnPartialView ?? "~/Views/Components/RatingView/RateDetails/RateDetail.cshtml", result);
        }

        /// <summary>
        /// Returns the summary partial for ProductId using the first summary the service returns;
        /// First throws if that list is empty. A null query redirects to the product index instead.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> RefreshRateSummary(RateQueryModel ratesQuery)
        {
            var appId = GetAppID();

            if (ratesQuery != null)
            {
                var ratingObjects = new List<Guid>() { ratesQuery.ProductId };
                var rates = await _ratingService.ListAsync(appId, ratingObjects);

                var result = new RateViewModel()
                {
                    rateSummary = rates.First(),

                };

                return PartialView(ratesQuery.ReturnPartialView ?? "~/Views/Components/RatingView/RateDetails/RateSummary.cshtml", result);
            }
            return RedirectToAction("Index", "Product");
        }

        /// <summary>
        /// Copies each detail entity field by field into a new response model; a null sequence
        /// yields an empty list. It contains no await, so its task completes synchronously.
        /// </summary>
        private async Task<List<RatingDetailResponseModel>> ConvertToRateResponseModel(IEnumerable<RateDetailEntity> rateDetailEntities)
        {
            var ratingResponseModel = new List<RatingDetailResponseModel>();
            rateDetailEntities?.ForEach(item =>
            {
                ratingResponseModel.Add(new RatingDetailResponseModel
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
            return ratingResponseModel;
        }

        /// <summary>
        /// Parses the setting on every call; a missing or malformed value makes Guid.Parse throw
        /// before the service is reached.
        /// </summary>
        private Guid GetAppID()
        {
            return Guid.Parse(_configuration["ApiSettings:ApplicationId"]);
        }
    }
}
