/*
 * Carries the posted rating form fields plus the filter and view options read by the rating
 * actions and the form component.
 */
using GALREVAN.Framework.MvcModules;
using System;
using System.ComponentModel.DataAnnotations;

namespace GALREVAN.MvcModules.Communication.Rating.Models
{
    public class RateQueryModel : ModuleViewModel
    {
        /// <summary>
        /// MaxLength adds a validation rule, so a LinkUrl longer than 200 characters makes
        /// ModelState invalid and Rates saves nothing.
        /// </summary>
        [MaxLength(200)]
        public virtual string LinkUrl { get; set; }
        public virtual string ViewPath { get; set; }
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public string CustomerName { get; set; }
        public string RatingContent { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public int Point { get; set; }
        /// <summary>
        /// Kept as text; FilterRateContent parses it and ignores any value that is not a positive
        /// integer.
        /// </summary>
        public string PointFilter { get; set; }
        public string ReturnPartialView { get; set; }
        public bool IsReloadPage { get; set; } = false;
    }
}
