// Stand-in for the maker's web framework, which can't be had here: only the members that this module calls.
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;

namespace GALREVAN.Framework.MvcModules
{
    public class ModuleViewModel
    {
        public string ModulePath { get; set; }
    }
}

namespace GALREVAN.Framework.MvcModules.Controllers
{
    public class BaseMvcController : Controller
    {
        public BaseMvcController(GALREVAN.Framework.Common.TenantSettings tenantSettings)
        {
        }
    }
}

namespace GALREVAN.Framework.Common
{
    public class TenantSettings
    {
    }
}

namespace GALREVAN.Framework.Entities
{
    public class RequestUser
    {
        public Guid UserId { get; set; }
    }
}

namespace GALREVAN.Framework.Business
{
    public class ListResult<T>
    {
        public IEnumerable<T> Content { get; set; }
    }
}
