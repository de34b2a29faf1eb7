// Stand-in for the shop's product pages, which are not part of this module: the pages that RatingController redirects to.
using GALREVAN.MvcModules.Communication.Rating.Models;
using Microsoft.AspNetCore.Mvc;
using System;

namespace Stubs.Controllers
{
    public class ProductController : Controller
    {
        public IActionResult Index()
        {
            return View("~/stubs/Views/Product/Index.cshtml");
        }

        public IActionResult Details(Guid id)
        {
            return View("~/stubs/Views/Product/Details.cshtml", new RateQueryModel { ProductId = id });
        }
    }
}
