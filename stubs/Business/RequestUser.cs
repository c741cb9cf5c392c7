// Stand-in for the shared framework's signed-in user.
using System;

namespace GALREVAN.Framework.Business
{
    public class RequestUser
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
    }
}
