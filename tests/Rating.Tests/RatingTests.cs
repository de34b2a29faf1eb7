/*
 * Integration tests that start the whole app in memory, post form fields to the rating actions and
 * check the HTML or redirect they get back. The class fixture shares one factory, and with it one
 * singleton rating service, across every test in the class. xUnit builds a new class instance for
 * each test, so each test gets its own product id, and reviews saved by other tests don't show up
 * in its results.
 */
using GALREVAN.Communication.Business;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Entities;
using GALREVAN.RatingService.Business;
using GALREVAN.RatingService.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Rating.Tests
{
    public class RatingTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;
        private readonly HttpClient _client;
        /// <summary>
        /// A fresh id per test instance keeps each test's reviews apart in the shared service.
        /// </summary>
        private readonly Guid _productId = Guid.NewGuid();

        public RatingTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            // Redirects are not followed, so tests can read the 302 status and the Location header
            // themselves.
            _client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        /// <summary>
        /// ProductId is set first; a field with the same key given later overwrites it through the
        /// dictionary indexer.
        /// </summary>
        private Task<HttpResponseMessage> Post(string action, params (string Key, string Value)[] fields)
        {
            var form = new Dictionary<string, string> { ["ProductId"] = _productId.ToString() };
            foreach (var field in fields)
            {
                form[field.Key] = field.Value;
            }
            return _client.PostAsync("/Rating/" + action, new FormUrlEncodedContent(form));
        }

        /// <summary>
        /// The status code is not checked; only the body is returned.
        /// </summary>
        private async Task<string> Text(string action, params (string, string)[] fields)
        {
            return await (await Post(action, fields)).Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Each review's content is "&lt;name&gt; wrote", so assertions can find a given review's
        /// text in the HTML.
        /// </summary>
        private Task<string> Rate(string name, int point)
        {
            return Text("Rates", ("CustomerName", name), ("Point", point.ToString()), ("RatingContent", name + " wrote"));
        }

        [Fact]
        public async Task Rates_AnswersAllReviewsOfTheProductNewestFirst()
        {
            // Ann is saved first and Bob second, so newest-first order puts Bob's text before
            // Ann's in the second response.
            await Rate("Ann", 4);
            var html = await Rate("Bob", 2);
            Assert.Contains("Ann wrote", html);
            Assert.True(html.IndexOf("Bob wrote") < html.IndexOf("Ann wrote"));
        }

        [Fact]
        public async Task RatesAndProductPage_WhenTheServiceAnswersNoDetails_ShowNoReviews()
        {
            // The derived factory's test services are registered after the app's own, so this
            // client resolves NoDetailsRatingService. Other tests keep the original service.
            var client = _factory.WithWebHostBuilder(builder => builder.ConfigureTestServices(services => services.AddSingleton<IRatingService, NoDetailsRatingService>())).CreateClient();
            var form = new Dictionary<string, string> { ["ProductId"] = _productId.ToString(), ["Point"] = "3" };
            var response = await client.PostAsync("/Rating/Rates", new FormUrlEncodedContent(form));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Reviews are expected to render as list items, so no "<li>" means no review was
            // listed.
            Assert.DoesNotContain("<li>", await response.Content.ReadAsStringAsync());
            var page = await client.GetStringAsync("/Product/Details/" + _productId);
            Assert.Contains("0 reviews", page);
            Assert.DoesNotContain("<li>", page);
        }

        /// <summary>
        /// The save succeeds, the details call answers null instead of a list, and every summary
        /// has zero count and average. Pages must cope with a missing list.
        /// </summary>
        private class NoDetailsRatingService : IRatingService
        {
            public Task<RateDetailEntity> SaveAsync(Guid appId, RateDetailRequestModel model, RequestUser user)
            {
                return Task.FromResult(new RateDetailEntity());
            }

            public Task<ListResult<RateDetailEntity>> GetAllRatingDetailAsync(Guid appId, RateDetailQueryModel query)
            {
                return Task.FromResult<ListResult<RateDetailEntity>>(null);
            }

            public Task<List<RatingSummaryResponseModel>> ListAsync(Guid appId, List<Guid> objectIds)
            {
                return Task.FromResult(objectIds.Select(id => new RatingSummaryResponseModel { ObjectId = id }).ToList());
            }
        }

        [Fact]
        public async Task FilterRateContent_KeepsTheChosenPointOrAllWhenEmpty()
        {
            await Rate("Ann", 4);
            await Rate("Bob", 2);
            // With PointFilter 2, only Bob's 2-point review is expected, not Ann's 4-point one.
            var filtered = await Text("FilterRateContent", ("PointFilter", "2"));
            Assert.Contains("Bob wrote", filtered);
            Assert.DoesNotContain("Ann wrote", filtered);
            // An empty filter means no filter, so both reviews come back.
            var all = await Text("FilterRateContent", ("PointFilter", ""));
            Assert.Contains("Ann wrote", all);
            Assert.Contains("Bob wrote", all);
        }

        [Fact]
        public async Task RefreshRateSummary_AnswersCountAndAverage()
        {
            Assert.Contains("0 reviews", await Text("RefreshRateSummary"));
            await Rate("Ann", 4);
            await Rate("Bob", 1);
            // Count 2 and average (4 + 1) / 2 = 2.5.
            Assert.Contains("2 reviews, average point 2.5", await Text("RefreshRateSummary"));
        }

        [Fact]
        public async Task ProductPage_ShowsSummaryReviewsAndForm()
        {
            await Rate("Ann", 5);
            var html = await _client.GetStringAsync("/Product/Details/" + _productId);
            // A single 5-point review gives count 1 and an average shown with one decimal, 5.0.
            Assert.Contains("1 reviews, average point 5.0", html);
            Assert.Contains("Ann wrote", html);
            Assert.Contains("action=\"/Rating/Rates\"", html);
        }

        [Fact]
        public async Task Rates_WithReloadPage_RedirectsToTheProductPageThatThanksTheUser()
        {
            // IsReloadPage true asks for a redirect to the product page instead of a rendered
            // list.
            var response = await Post("Rates", ("CustomerName", "Ann"), ("Point", "3"), ("IsReloadPage", "true"));
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/Product/Details/" + _productId, response.Headers.Location.ToString());
            Assert.Contains("Thank you for your review.", await _client.GetStringAsync(response.Headers.Location));
        }

        [Fact]
        public async Task Rates_WithNoPoint_RedirectsToTheProductIndex()
        {
            // The in-memory service returns null for points outside 1 to 5, and the request is
            // then redirected to the site root.
            var response = await Post("Rates", ("CustomerName", "Ann"), ("Point", "0"), ("IsReloadPage", "true"));
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/", response.Headers.Location.ToString());
            // No PointFilter lists every review of the product, so a missing "Ann" shows the
            // rejected review was never stored.
            Assert.DoesNotContain("Ann", await Text("FilterRateContent"));
        }
    }
}
