// Stand-in for the maker's rating service and its entities, which can't be had here:
// the members that this module calls, doing the service's work in memory, kept apart per application id.
using GALREVAN.Communication.Business;
using GALREVAN.Communication.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Entities;
using GALREVAN.RatingService.Business;
using GALREVAN.RatingService.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.Communication.Entities
{
    public class RateDetailEntity
    {
        public Guid ObjectId { get; set; }
        public string ObjectType { get; set; }
        public byte RatePoint { get; set; }
        public string RateContent { get; set; }
        public Guid CreatedByUserId { get; set; }
        public Guid LastModifiedByUserId { get; set; }
        public DateTime LastModifiedOnDate { get; set; }
        public DateTime CreatedOnDate { get; set; }
    }
}

namespace GALREVAN.Communication.Business
{
    public class RateDetailQueryModel
    {
        public Guid ObjectId { get; set; }
    }
}

namespace GALREVAN.RatingService.Models
{
    public record RelatedObj(string ObjectId, string ObjectType, string ObjectName, string UserName, string PhoneNumber);

    public class RateDetailRequestModel
    {
        public byte RatePoint { get; set; }
        public string RateContent { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectType { get; set; }
        public List<RelatedObj> RelatedObjs { get; set; }
    }

    public class RatingDetailResponseModel : RateDetailEntity
    {
    }

    public class RatingSummaryResponseModel
    {
        public Guid ObjectId { get; set; }
        public int RateCount { get; set; }
        public double AveragePoint { get; set; }
    }
}

namespace GALREVAN.RatingService.Business
{
    public interface IRatingService
    {
        Task<RateDetailEntity> SaveAsync(Guid appId, RateDetailRequestModel model, RequestUser user);
        Task<ListResult<RateDetailEntity>> GetAllRatingDetailAsync(Guid appId, RateDetailQueryModel query);
        Task<List<RatingSummaryResponseModel>> ListAsync(Guid appId, List<Guid> objectIds);
    }
}

namespace GALREVAN.RatingService.Apis
{
    public class RatingApiService : IRatingService
    {
        private readonly ConcurrentDictionary<Guid, ConcurrentQueue<RateDetailEntity>> _rates = new();

        private IEnumerable<RateDetailEntity> RatesOf(Guid appId, Guid objectId)
        {
            return _rates.GetOrAdd(appId, _ => new()).Where(r => r.ObjectId == objectId).ToList();
        }

        public Task<RateDetailEntity> SaveAsync(Guid appId, RateDetailRequestModel model, RequestUser user)
        {
            if (model.RatePoint < 1 || model.RatePoint > 5)
            {
                return Task.FromResult<RateDetailEntity>(null);
            }
            var now = DateTime.Now;
            var rate = new RateDetailEntity
            {
                ObjectId = model.ObjectId,
                ObjectType = model.ObjectType,
                RatePoint = model.RatePoint,
                RateContent = model.RateContent,
                CreatedByUserId = user.UserId,
                LastModifiedByUserId = user.UserId,
                LastModifiedOnDate = now,
                CreatedOnDate = now
            };
            _rates.GetOrAdd(appId, _ => new()).Enqueue(rate);
            return Task.FromResult(rate);
        }

        public Task<ListResult<RateDetailEntity>> GetAllRatingDetailAsync(Guid appId, RateDetailQueryModel query)
        {
            return Task.FromResult(new ListResult<RateDetailEntity> { Content = RatesOf(appId, query.ObjectId) });
        }

        public Task<List<RatingSummaryResponseModel>> ListAsync(Guid appId, List<Guid> objectIds)
        {
            return Task.FromResult(objectIds.Select(id =>
            {
                var points = RatesOf(appId, id).Select(r => (int)r.RatePoint).ToList();
                return new RatingSummaryResponseModel { ObjectId = id, RateCount = points.Count, AveragePoint = points.Count == 0 ? 0 : points.Average() };
            }).ToList());
        }
    }
}
