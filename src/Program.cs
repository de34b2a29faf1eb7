/*
 * Hosts the MVC app, registers the rating service and tenant settings, and routes to Product's
 * Index when no controller or action is given.
 */
using GALREVAN.Framework.Common;
using GALREVAN.RatingService.Apis;
using GALREVAN.RatingService.Business;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
// As a singleton, one service instance serves every request, so ratings kept in its memory last
// across requests.
builder.Services.AddSingleton<IRatingService, RatingApiService>();
builder.Services.AddSingleton<TenantSettings>();

var app = builder.Build();
app.MapControllerRoute("default", "{controller=Product}/{action=Index}/{id?}");
app.Run();
