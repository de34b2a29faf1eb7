/*
 * Renders the rating form for a product, taking the view from the query's ModulePath or from
 * DefaultView and passing only ProductId as the view's model.
 */
using Microsoft.AspNetCore.Mvc;
using GALREVAN.MvcModules.Communication.Rating.Models;
using System;
using System.Threading.Tasks;

namespace GALREVAN.MvcModules.Communication.Rating.Components
{
    public class RatesFormComponent : ViewComponent
    {
        public string ModuleName
        {
            get { return "PostRating"; }
        }

        public string DefaultView
        {
            get { return "~/Views/PortalModules/Rates/RatesForm.cshtml"; }
        }

        /// <summary>
        /// ProcessInvokeAsync contains no await, so the task it returns is already complete when it
        /// is awaited here.
        /// </summary>
        public async Task<IViewComponentResult> InvokeAsync(RateQueryModel rateQueryModel)
        {
            return await ProcessInvokeAsync(rateQueryModel);
        }

        public async Task<IViewComponentResult> ProcessInvokeAsync(RateQueryModel rateQueryModel)
        {
            var viewPath = DefaultView;

            // A null or empty ModulePath keeps DefaultView; otherwise ModulePath replaces it
            // unchanged.
            if (!string.IsNullOrEmpty(rateQueryModel.ModulePath))
            {
                viewPath = rateQueryModel.ModulePath;
            }
            return View(viewPath, rateQueryModel.ProductId);
        }
    }
}
