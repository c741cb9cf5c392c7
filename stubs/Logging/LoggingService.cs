// Stand-in for the shared framework's event tracking: each event is written to the log.
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Logging.Models.Enums;
using System;

namespace GALREVAN.Framework.Logging
{
    public interface ILoggingService
    {
        void TrackEvent(Guid applicationId, RequestUser actor, string module, ActionEvent action, string objectType, string objectId, string description);
    }

    public class LoggingService : ILoggingService
    {
        private readonly ILogger<LoggingService> _logger;

        public LoggingService(ILogger<LoggingService> logger)
        {
            _logger = logger;
        }

        public void TrackEvent(Guid applicationId, RequestUser actor, string module, ActionEvent action, string objectType, string objectId, string description)
        {
            _logger.LogInformation("{ApplicationId} {UserId} {Module} {Action} {ObjectType} {ObjectId} {Description}", applicationId, actor.Id, module, action, objectType, objectId, description);
        }
    }
}
