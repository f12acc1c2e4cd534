/*
 * Stores one integration call as a persisted record: module, direction, method, URL, request and
 * response text, outcome and UTC time. LogSuccess and LogFailure each build and save a record in
 * one call and differ only in the Status they set, while Clear deletes stored records. GetStatus
 * and GetIconName turn Status and Direction into a display status and an icon name from the
 * library that IntegrationModule registers. ToString shows the method and URL.
 */
using System;
using CALRIBEX.LANVARO.Model;
using CALRIBEX.LANVARO.Model.Attribute;


namespace CALRIBEX.LANVARO.Integration.Logging
{
    [PersistedEntity, ModuleItem("Channels", "Log"), Artwork("log")]
    public class IntegrationLog : Entity, IStatusContainer, IIconProvider
    {
        [ModelMethod(ConfirmMessage = "Are you sure you wish to clear all the logs? This action cannot be undone.")]
        public static void Clear()
        {
            // Each IntegrationLog returned by the query is deleted separately through
            // EntityHelper, not in one bulk call.
            foreach (var log in EntityStore.Query<IntegrationLog>())
                EntityHelper.Delete(log);
        }

        /// <summary>
        /// The caller's values are stored unchecked, so null or empty strings are kept as given,
        /// and ProcessedDate is the UTC time at which the record is built.
        /// </summary>
        public static void LogSuccess(string module, CallDirection direction, string method, string url, string request, string response)
        {
            EntityStore.SaveEager(new IntegrationLog
            {
                Module = module,
                Direction = direction,
                Method = method,
                Url = url,
                Request = request,
                Response = response,
                Status = ResultStatus.Success,
                ProcessedDate = DateTime.UtcNow
            });
        }
        /// <summary>
        /// Matches LogSuccess except that Status is Failure, which GetStatus reports with error
        /// severity.
        /// </summary>
        public static void LogFailure(string module, CallDirection direction, string method, string url, string request, string response)
        {
            EntityStore.SaveEager(new IntegrationLog
            {
                Module = module,
                Direction = direction,
                Method = method,
                Url = url,
                Request = request,
                Response = response,
                Status = ResultStatus.Failure,
                ProcessedDate = DateTime.UtcNow
            });
        }


        [PersistedState, Availability(Availability.Always)]
        public virtual string Module { get; set; }

        [PersistedState, Availability(Availability.Query)]
        public virtual CallDirection Direction { get; set; }

        [PersistedState, Availability(Availability.Query)]
        public virtual ResultStatus Status { get; set; }

        /// <summary>
        /// The default sort is descending on this timestamp, so the newest records come first; the
        /// format shows it to the minute, without seconds.
        /// </summary>
        [PersistedState, Availability(Availability.Always), DefaultOutput, DefaultSortValue(Mode = OrderByMode.Descending),
         FormatString("{0:yyyy-MM-dd HH:mm}"), PropertyContext("datetime")]
        public virtual DateTime ProcessedDate { get; set; }

        [PersistedState, Availability(Availability.Always)]
        public virtual string Method { get; set; }

        [PersistedState, Availability(Availability.Always)]
        public virtual string Url { get; set; }
        
        /// <summary>
        /// Request and Response use the same length of 8000 and the same multiline context.
        /// </summary>
        [PersistedState, Availability(Availability.Always), PersistedProperty(Length = 8000), PropertyContext("multiline")]
        public virtual string Request { get; set; }

        [PersistedState, Availability(Availability.Always), PersistedProperty(Length = 8000), PropertyContext("multiline")]
        public virtual string Response { get; set; }
        public virtual EntityStatus GetStatus()
        {
            // A Status value other than Success or Failure falls through to a disabled "unknown"
            // status instead of throwing.
            switch (Status)
            {
                case ResultStatus.Success: return new EntityStatus(EntityStatus.StatusSeverity.Success, "success");
                case ResultStatus.Failure: return new EntityStatus(EntityStatus.StatusSeverity.Error, "failure");
                default: return new EntityStatus(EntityStatus.StatusSeverity.Disabled, "unknown");
            }

        }
        public override string ToString() => $"{Method} - {Url}";
        public virtual string GetIconName() {
            // Each icon name is prefixed with the library key from IntegrationModule, so an
            // incoming call gives "integration:call-in"; any other direction returns null and
            // shows no icon.
            switch (Direction)
            {
                case CallDirection.Incoming: return $"{Meta.Module.IntegrationModule.ICON_LIBRARY}:call-in";
                case CallDirection.Outgoing: return $"{Meta.Module.IntegrationModule.ICON_LIBRARY}:call-out";
                default: return null;
            }
        }
    }
}
